/*
 * Loads the given funding into the funding window and then shows it; with no funding nothing
 * happens.
 */
using UnityEngine;

public class ShowFundingWindowAction : BaseAction
{
	public GlobalFunding CurrentFunding { get; private set; }

	public ShowFundingWindowAction (GlobalFunding funding) : base ()
	{
		CurrentFunding = funding;
	}

	public override void Execute ()
	{
		if (CurrentFunding != null) {
			UnityUiRoot.Instance.FundingWindow.LoadFunding(CurrentFunding);
			UnityUiRoot.Instance.FundingWindow.Show();
		}
	}
}
