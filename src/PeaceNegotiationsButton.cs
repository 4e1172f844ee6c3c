/*
 * A circular-menu button shown only while the player and the selected player are at war. It is
 * disabled when the player leads the attacking or defending side and that side's peace negotiation
 * cannot propose yet. Its action tries to end the war and hides the menu. Its tooltip gives the
 * date on which proposing becomes available.
 */
using UnityEngine;

public class PeaceNegotiationsButton : CircleMenuButton {

	/// <summary>
	/// The war is looked up again on every access; nothing is cached.
	/// </summary>
	private War CurrentWar
	{
		get
		{
			return CurrentGlobalManager.war.CountriesIsInWar(Player, SelectedPlayer);
		}
	}

	public override void ButtonAction()
	{
		base.ButtonAction();
		War playersWar = CurrentWar;
		// A force-disabled button returns here, before the menu is hidden.
		if (IsForceDisabled) {
			return;
		}
		if (playersWar != null && IsEnabled)
		{
			CurrentGlobalManager.war.TryEndWar(playersWar, GlobalManager.Instance.Player);
		}
		// The menu is hidden whether or not an attempt to end the war was made.
		CurrentMenu.HideMenu();
	}

	protected override void UpdateButtonState(UIButton button)
	{
		War playersWar = CurrentWar;
		ShowInMenu = playersWar != null;

		if (playersWar != null) {
			// Enabled by default; only the leader of a side whose negotiation cannot propose yet
			// is disabled, so other war participants stay enabled.
			IsEnabled = true;
			if (Player == playersWar.AttackersLider && !playersWar.PeaceNegotiationAttacker.CanMakePropose()){
				IsEnabled = false;
			} else if (Player == playersWar.DefendersLider && !playersWar.PeaceNegotiationDefender.CanMakePropose()){
				IsEnabled = false;
			}
		}
	}
	protected override void UpdateButtonTooltip(TooltipsDescription tooltip) {
		War playersWar = CurrentWar;
		// The text is cleared first, so the tooltip stays empty in every case that adds nothing.
		tooltip.SetText(string.Empty);
		if (playersWar != null && ShowInMenu && !IsEnabled) {
			PeaceNegotiation peaceNegotiation = null;
			if (Player == playersWar.AttackersLider && !playersWar.PeaceNegotiationAttacker.CanMakePropose())
			{
				peaceNegotiation = playersWar.PeaceNegotiationAttacker;
				IsEnabled = false;
			} else if (Player == playersWar.DefendersLider && !playersWar.PeaceNegotiationDefender.CanMakePropose())
			{
				peaceNegotiation = playersWar.PeaceNegotiationDefender;
				IsEnabled = false;
			}
			if(peaceNegotiation != null && !peaceNegotiation.CanMakePropose()) {
				// Formats the day on which the chosen negotiation becomes ready to propose.
				string enabled = GlobalManager.Instance.timer.GetDateInSpecificDay(peaceNegotiation.DayWhenBeReadyToProposed);
				tooltip.AddText(string.Format("{0} {1}",LanguageManager.Instance.GetValue("WILL_BE_AVIABLE"),enabled),true);
			}
		}
	}
}
