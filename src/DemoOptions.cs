using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rules of the demo: whether it is on, which countries and objectives it allows, and the
/// colours that mark what it does not. Outside demo mode everything is allowed.
/// </summary>
public class DemoOptions : ScriptableObject
{
	/// <summary>
	/// A country the demo allows, with the objectives (country task managers) it allows for it.
	/// </summary>
	[Serializable]
	public class DemoCountry
	{
		public string countryId = string.Empty;

		public List<string> tasksManagers = new List<string>();
	}

	/// <summary>
	/// The countries the demo allows in one scenario.
	/// </summary>
	[Serializable]
	public class DemoScenario
	{
		public string scenarioId = string.Empty;

		public List<DemoCountry> countries = new List<DemoCountry>();
	}

	[SerializeField]
	private bool isDemoMode;

	[SerializeField]
	private string notInDemoString = string.Empty;

	[SerializeField]
	private Color buttonColor;

	[SerializeField]
	private Color activeSelectionColor;

	[SerializeField]
	private List<DemoScenario> availableInDemo = new List<DemoScenario>();

	public bool IsDemoMode { get { return isDemoMode; } }

	/// <summary>
	/// The refusal shown for what the demo does not allow, in the current language.
	/// </summary>
	public string NotInDemoString { get { return LanguageManager.Instance.GetValue(notInDemoString); } }

	public Color ButtonColor { get { return buttonColor; } }

	public Color ActiveSelectionColor { get { return activeSelectionColor; } }

	public bool IsCountryAvailable(string countryId, string scenarioId)
	{
		if (!isDemoMode)
		{
			return true;
		}
		return GetDemoCountry(countryId, scenarioId) != null;
	}

	public bool IsCountryTasksManagerAvailable(string managerId, string countryId, string scenarioId)
	{
		if (!isDemoMode)
		{
			return true;
		}
		DemoCountry country = GetDemoCountry(countryId, scenarioId);
		return country != null && country.tasksManagers.Contains(managerId);
	}

	/// <summary>
	/// Whether the player's country, with the objective chosen for it, may be started in the
	/// current scenario.
	/// </summary>
	public bool CanStartGame(GlobalPlayer player)
	{
		if (!isDemoMode)
		{
			return true;
		}
		Country country = player.Country;
		string scenarioId = GlobalManager.Instance.Scenario.id;
		if (!IsCountryAvailable(country.id, scenarioId))
		{
			return false;
		}
		return string.IsNullOrEmpty(country.AdditionalTasksId) || IsCountryTasksManagerAvailable(country.AdditionalTasksId, country.id, scenarioId);
	}

	private DemoCountry GetDemoCountry(string countryId, string scenarioId)
	{
		DemoScenario scenario = availableInDemo.Find((DemoScenario demo) => demo.scenarioId == scenarioId);
		if (scenario == null)
		{
			return null;
		}
		return scenario.countries.Find((DemoCountry demo) => demo.countryId == countryId);
	}
}
