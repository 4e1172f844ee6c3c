using UnityEngine;

/// <summary>
/// Button for ending wars - used in the Circular Menu
/// </summary>
public class UiCirclePeaceNegotiation : UiCircleMenuButton {

	/// <summary>
	/// Sprite used for displaying cooldown after ending a war
	/// </summary>
	[SerializeField]
	Sprite willBeAviableIcon;
	private string peaceCooldownText;

	/// <summary>
	/// Localisation key for the cooldown tooltip
	/// </summary>
	[SerializeField]
	string willBeAviableKey = "WILL_BE_AVIABLE";

	private War CurrentWar {
		get {
			return CurrentGlobalManager.war.CountriesIsInWar(Player, SelectedPlayer);
		}
	}

	/// <summary>
	/// When clicked, end the current war between the countries
	/// </summary>
	public override void ButtonAction() {
		base.ButtonAction();
		// The base click sound still plays for a force-disabled button; only the action is
		// skipped.
		if (IsForceDisabled)
		{
			return;
		}
		War currWar = CurrentWar;
		if( currWar != null && IsEnabled) {
			CurrentGlobalManager.war.TryEndWar(currWar, GlobalManager.Instance.Player);
		}

		CurrentMenu.HideMenu();
	}

	/// <summary>
	/// Find the war between countries, show this button only if one exists, 
	/// disable it when the player recently requested a peace
	/// </summary>
	protected override void UpdateButtonState() {
		War currWar = CurrentWar;
		// The button is offered only while the two countries are at war.
		ShowInMenu = currWar != null;
		if(peaceCooldownText == null) {
			peaceCooldownText = LanguageManager.Instance.GetValue("PEACE_TOOLTIP_COOLDOWN");
		}

		if(currWar != null) {
			// Enabled by default, then disabled only if the player's own side, attacker or
			// defender leader, is on proposal cooldown.
			IsEnabled = true;

			//if this player proposed peace too recently, disable this
			if (Player == currWar.AttackersLider && !currWar.PeaceNegotiationAttacker.CanMakePropose()) {
				
				IsEnabled = false;
			}else if(Player == currWar.DefendersLider && !currWar.PeaceNegotiationDefender.CanMakePropose()) {
				
				IsEnabled = false;

			}
		}

	}


	/// <summary>
	/// When disabled, show a tooltip with date of deactivation end
	/// </summary>
	protected override void UpdateButtonTooltip() {
		War currWar = CurrentWar;
		if(currWar != null && ShowInMenu && !IsEnabled) {
			PeaceNegotiation currNegotiation = null;
			if (Player == currWar.AttackersLider && !currWar.PeaceNegotiationAttacker.CanMakePropose()) {
				currNegotiation = currWar.PeaceNegotiationAttacker;
				// Repeats the cooldown check from UpdateButtonState to find which side's
				// negotiation supplies the remaining days.
				IsEnabled = false;
			}
			else if (Player == currWar.DefendersLider && !currWar.PeaceNegotiationDefender.CanMakePropose()) {
				currNegotiation = currWar.PeaceNegotiationDefender;
				IsEnabled = false;
			}

			if (currNegotiation != null)
			{
				if (!currNegotiation.CanMakePropose())
				{
					// peaceCooldownText is a format string whose first placeholder takes the days
					// until a new proposal is allowed.
					string value = string.Format(peaceCooldownText, currNegotiation.DayToBeReady.ToString());
					CurrTooltip.AddLine(value, willBeAviableIcon, true);
				}
			}
		}
	}
}
