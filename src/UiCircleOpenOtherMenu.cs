/*
 * Opens another circle menu at the current menu's position and hides the current one.
 */
using UnityEngine;

public class UiCircleOpenOtherMenu : UiCircleMenuButton {

	[SerializeField]
	protected UiCircleMenu menuToOpen;

	public override void ButtonAction() {
		if(menuToOpen != null) {
			menuToOpen.ShowMenu(CurrentMenu.Position);

			CurrentMenu.HideMenu();
		}
	}
}
