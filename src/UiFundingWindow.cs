using System;

/// <summary>
/// Window of a running global funding, where the player pays into it.
/// </summary>
public class UiFundingWindow : UiBaseWindow
{
	public void LoadFunding(GlobalFunding funding)
	{
		throw new NotImplementedException();
	}
}
