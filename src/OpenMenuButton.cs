/*
 * A circular-menu button that, unless force-disabled, opens another circular menu at the current
 * menu's position and then hides the current menu.
 */
using UnityEngine;

public class OpenMenuButton : CircleMenuButton {



	[SerializeField]
	protected CircularMenu menuToOpen;

	public override void ButtonAction()
	{
		base.ButtonAction();
		if (IsForceDisabled)
		{
			return;
		}
		if (menuToOpen != null)
		{
			// Passing false uses the position as it is, with no 2c − 1 remapping.
			menuToOpen.ShowMenu(CurrentMenu.Position,false);
			this.CurrentMenu.HideMenu();
		}
	}
}
