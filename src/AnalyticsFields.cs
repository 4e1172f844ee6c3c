/*
 * Reports game events to Unity Analytics as custom events. The new-game and tutorial-end events
 * share the fields built by GameFields: the scenario id and the player's country id. The
 * country-change event sends only the country id, and the win and quit events send no fields.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// The game events reported to the analytics service, with their field names.
/// </summary>
public static class AnalyticsFields
{
	private const string NEW_GAME_START = "NewGameStart";

	private const string TUTORIAL_END = "TutorialEnd";

	private const string COUNTRY_CHANGE = "CountryChange";

	private const string WIN_AGAINST_TERRORISM = "WinAgainstTerrorism";

	private const string APPLICATION_QUIT = "ApplicationQuit";

	private const string SCENARIO = "Scenario";

	/// <summary>
	/// The same field name is used by OnCountryChange and GameFields, so every event that reports a
	/// country uses one key.
	/// </summary>
	private const string COUNTRY = "Country";

	public static void NotifyNewGameStart(GlobalManager manager)
	{
		Analytics.CustomEvent(NEW_GAME_START, GameFields(manager));
	}

	public static void NotifyTutorialEnd(GlobalManager manager)
	{
		Analytics.CustomEvent(TUTORIAL_END, GameFields(manager));
	}

	public static void OnCountryChange(string countryId)
	{
		Analytics.CustomEvent(COUNTRY_CHANGE, new Dictionary<string, object> { { COUNTRY, countryId } });
	}

	public static void WinAgainstTerrorism()
	{
		Analytics.CustomEvent(WIN_AGAINST_TERRORISM);
	}

	public static void ApplicationQuitEvent()
	{
		Analytics.CustomEvent(APPLICATION_QUIT);
	}

	/// <summary>
	/// manager.Scenario, manager.Player and the player's Country must all be set, because a null
	/// one throws before any event is sent.
	/// </summary>
	private static Dictionary<string, object> GameFields(GlobalManager manager)
	{
		return new Dictionary<string, object>
		{
			{ SCENARIO, manager.Scenario.id },
			{ COUNTRY, manager.Player.Country.id }
		};
	}
}
