/// <summary>
/// Hides this menu-opening button while the player and the selected player are at war and shows it
/// otherwise; with no player selected, ShowInMenu keeps its previous value.
/// </summary>
public class OpenDiplomacyCircleMenu : OpenMenuButton {


	protected override void UpdateButtonState(UIButton button)
	{
		if (IsPlayerSelected) {
			War playersWar = CurrentGlobalManager.war.CountriesIsInWar (Player, SelectedPlayer);
			if (playersWar != null) {
				this.ShowInMenu =  false;
			} else {
				this.ShowInMenu = true;
			}
		}
	}
}
