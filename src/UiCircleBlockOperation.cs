using UnityEngine;

/// <summary>
/// Circle menu button for blocs, on another country. By default it offers the one bloc operation
/// allowed between the player and that country (create, join, invite, leave or detach) and opens
/// the bloc window through BlockManager.ShowBlockWindow; with showBlockWindow it is offered on a
/// country of the player's own bloc and opens the bloc's integration window.
/// </summary>
public class UiCircleBlockOperation : UiCircleMenuButton {

	[SerializeField]
	bool showBlockWindow;

	BlockManager.BlockOperation Operation {
		get {
			return CurrentGlobalManager.blocks.GetBlockOperationFromPlayers(Player, SelectedPlayer);
		}
	}

	protected override void UpdateButtonState() {
		if(!IsPlayerSelected || SelectedPlayer == Player) {
			ShowInMenu = false;
		} else if(showBlockWindow) {
			ShowInMenu = Player.MemberOfBlock != null && SelectedPlayer.MemberOfBlock == Player.MemberOfBlock;
		} else {
			ShowInMenu = Operation != BlockManager.BlockOperation.Empty && Operation != BlockManager.BlockOperation.NoneAllowed;
		}
		IsEnabled = ShowInMenu;
	}

	public override void ButtonAction() {
		base.ButtonAction();
		UpdateButtonState();
		if(IsForceDisabled || !IsEnabled) {
			return;
		}
		if(showBlockWindow) {
			UiBlockIntegrationWindow window = UnityUiRoot.Instance.BlockWindow;
			window.CurrBlock = Player.MemberOfBlock;
			window.Show();
		} else {
			CurrentGlobalManager.blocks.ShowBlockWindow(Player, SelectedPlayer, Operation);
		}
		CurrentMenu.HideMenu();
	}
}
