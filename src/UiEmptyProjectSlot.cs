using UnityEngine;
using UnityEngine.UI;

public class UiEmptyProjectSlot : UiSideNotificationIcon {

	[SerializeField]
	Text textLabel;

	/// <summary>
	/// Text to be displayed on the button - first value being currently avaible project slots, second - maximim number of projects.
	/// </summary>
	[SerializeField]
	string slotFormat = "{0}/{1}";

	public override void UpdateMe()
	{
		base.UpdateMe();
		if(HumanPlayer != null) {
			var playerPrograms = HumanPlayer.Programs;

			int currNumberOfSlots = playerPrograms.AvailableSlots;
			int totalNumberOfSlots = playerPrograms.TotalProjectImplementationSlots;

			var string_currSlots = currNumberOfSlots.ToString();
			var string_totalSlots= totalNumberOfSlots.ToString();

			// Shows free slots over total, e.g. 2 free of 5 gives "2/5".
			var textToBeDisplayed = string.Format(slotFormat, string_currSlots, string_totalSlots);

			textLabel.text = textToBeDisplayed;

		}
	}


	/// <summary>
	/// When clicked, show the projects window
	/// </summary>
	public override void NotificationAction()
	{
		base.NotificationAction();
		UnityUiRoot.Instance.ProjectsWindow.Show();
	}
}
