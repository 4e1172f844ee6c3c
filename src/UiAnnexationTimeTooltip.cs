/*
 * A tooltip whose text comes from one of two inspector-set localization keys, chosen by whether
 * annexation is in progress, then split into lines.
 */
using UnityEngine;

public class UiAnnexationTimeTooltip : UiBasicTooltip
{
	#region Inspector

	[SerializeField]
	private string daysLeftToReadyAnnexationTimeLocKey;
	[SerializeField]
	private string annexationDurationTimeTooltipLocKey;

	#endregion


	#region Settings

	public void SetTooltip(bool isAnnecting)
	{
		tooltipKey = isAnnecting
			? daysLeftToReadyAnnexationTimeLocKey
			: annexationDurationTimeTooltipLocKey;

		// The text is localized and split immediately, so the tooltip reflects the chosen key
		// without further calls.
		TooltipBasicText = LanguageManager.Instance.GetValue(tooltipKey);
		SplitLines();
	}

	#endregion
}
