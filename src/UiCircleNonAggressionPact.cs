/*
 * Circle menu button for a non-aggression pact with the selected player. The base program logic
 * skips its date and probability labels for this program type, so this class fills them with the
 * pact cooldown in days and a rounded success chance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCircleNonAggressionPact : UiCircleStartProgram {

	private string cooldownText;

	protected override void Awake()
	{
		base.Awake();
		cooldownText = LanguageManager.Instance.GetValue("DAYS_WHEN_BE_READY");
	}

	protected override void UpdateButtonState() {
		base.UpdateButtonState();
		if(IsPlayerSelected) {
			var peace = CurrentGlobalManager.war.peaceHandler.GetPeaceBetween(Player, SelectedPlayer, PeaceHandler.EPeaceType.NON_AGGRESSION_PACT);
			var war = CurrentGlobalManager.war.CountriesIsInWar(Player, SelectedPlayer);
			var selectedLeader = SelectedPlayer.MemberOfBlock;
			// The button is shown only when there is no pact or war and the game is not a
			// tutorial. The target must also have no block, or lead its block while NGO is not
			// disabled.
			ShowInMenu = peace == null && war == null && !GlobalManager.Instance.Scenario.isTutorial 
				&& (selectedLeader == null || 
					(selectedLeader.IsPlayerLeader(SelectedPlayer) && !DLC.NGO.NgoManager.IsNgoDisabled));
		}

		if(ShowInMenu) {
			RelationManager relationsManager = CurrentGlobalManager.relations;
			bool canPact = relationsManager.CanPact();
			dateLabel.gameObject.SetActive(!canPact);

			if(!canPact) {

				// The cooldown is shown in days: if the pact is available on day 120 and the
				// current time is day 100, the label reads "20" followed by the cooldown text.
				string dateOfPactEnd = string.Format("{0} {1}", relationsManager.DayWhenPactWillBeAvailable - CurrentGlobalManager.timer.CurrTime, cooldownText);
				dateLabel.text = dateOfPactEnd;
			}
			SetProbabilityLabel(relationsManager);
		}

	}

	public override void ButtonAction() {
		base.ButtonAction();
		CurrentMenu.HideMenu();
	}

	void SetProbabilityLabel(RelationManager relManager) {
		probabilityLabel.gameObject.SetActive(true);

		float currProbability = relManager.GetNonAggressionPactSuccessProbability(Player, SelectedPlayer);
		int intProbability = 0;
		// Any nonzero chance below 1 is shown as 1% so that it does not round down to 0. For
		// example, 0.4 shows 1% and 37.6 shows 38%.
		if(currProbability > 0f && currProbability < 1f) {
			intProbability = 1;
		}else {
			intProbability = Mathf.RoundToInt(currProbability);
		}

		probabilityLabel.text = string.Format("{0}%", intProbability.ToString());
		
	}
}
