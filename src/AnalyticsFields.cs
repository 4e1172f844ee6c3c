using System;

/// <summary>
/// The game events reported to the analytics service.
/// </summary>
public static class AnalyticsFields
{
	public static void NotifyNewGameStart(GlobalManager manager)
	{
		throw new NotImplementedException();
	}

	public static void NotifyTutorialEnd(GlobalManager manager)
	{
		throw new NotImplementedException();
	}

	public static void OnCountryChange(string countryId)
	{
		throw new NotImplementedException();
	}

	public static void WinAgainstTerrorism()
	{
		throw new NotImplementedException();
	}

	public static void ApplicationQuitEvent()
	{
		throw new NotImplementedException();
	}
}
