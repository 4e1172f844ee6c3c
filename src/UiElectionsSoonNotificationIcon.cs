/*
 * Notification icon for upcoming elections. Its tooltip shows the date of the human player's
 * voting month, and clicking it opens the voting window for the global player.
 */
using UnityEngine;

public class UiElectionsSoonNotificationIcon : UiSideNotificationIcon {

	protected override bool SetupTooltip() {
		
		if (CurrentNotification != null) {
			CurrTooltip.Clear();
			var timer = GlobalManager.Instance.timer;
			var daysToElections = timer.GetDaysToGivenMonth(HumanPlayer.MonthWhenWillBeVoting);
			var currDay = timer.GetCurentTime();
			// The voting date is the current day plus the number of days until the voting month.
			var dateWhenVoting = timer.GetDateInSpecificDay(currDay + daysToElections);
			var text = string.Format(Localizer.GetValue(IconSettings.textKey), dateWhenVoting);
			tooltipLines = SplitLines(text);

			CurrTooltip.SetLine(string.Empty, null);
			SetTooltipsLines(tooltipLines);
		}
		return true;

	}

	public override void NotificationAction()
	{
		base.NotificationAction();
		UnityUiRoot.Instance.VotingWindow.Show(GlobalManager.Instance.Player);
	}
}
