/*
 * On spawn, hands its two serialized circular menus to the main menu and loads references for
 * every tutorial button beneath it.
 */
using UnityEngine;

public class SpawnCircularMenu : BaseGuiSpawnElement {

	#region Public Unity Fields

		public CircularMenu circularMenu;
		public CircularMenu humanPlayerCircularMenu;

	#endregion

	public override void OnSpawn(MainMenu mainMenu)
	{
		mainMenu.CircularMenu = circularMenu;
		mainMenu.HumanPlayercircularMenu = humanPlayerCircularMenu;
		LoadTutorialButtons();
	}

	// Forcibly loads all tutorial buttons references
	private void LoadTutorialButtons()
	{
		// Passing true includes inactive children.
		UiTutorialButton[] tutorialButtons = GetComponentsInChildren<UiTutorialButton>(true);

		for(int i = 0;i < tutorialButtons.Length; i++)
		{
			tutorialButtons[i].LoadReferences();
		}
	}
}
