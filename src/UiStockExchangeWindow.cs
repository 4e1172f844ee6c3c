using System;

/// <summary>
/// Window of the player's stock exchange and its members.
/// </summary>
public class UiStockExchangeWindow : UiBaseWindow
{
	public void UpdateViews()
	{
		throw new NotImplementedException();
	}
}
