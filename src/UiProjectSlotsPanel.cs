using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's used and available project slots in the projects window.
/// </summary>
public class UiProjectSlotsPanel : MonoBehaviour
{
	[SerializeField]
	private Text slotsLabel;

	/// <summary>
	/// Free slots over all slots, e.g. 2 free of 5 gives "2/5".
	/// </summary>
	[SerializeField]
	private string slotFormat = "{0}/{1}";

	public void RefreshPanel()
	{
		PlayerPrograms programs = GlobalManager.Instance.Player.Programs;
		slotsLabel.text = string.Format(slotFormat, programs.AvailableSlots, programs.TotalProjectImplementationSlots);
	}
}
