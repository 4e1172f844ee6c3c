using System;
using UnityEngine;

/// <summary>
/// The rules of the demo: whether it is on, which countries and objectives it allows, and the
/// colours that mark what it does not.
/// </summary>
public class DemoOptions : ScriptableObject
{
	[SerializeField]
	private bool isDemoMode;

	[SerializeField]
	private string notInDemoString = string.Empty;

	[SerializeField]
	private Color buttonColor;

	[SerializeField]
	private Color activeSelectionColor;

	public bool IsDemoMode { get { return isDemoMode; } }

	public string NotInDemoString { get { return notInDemoString; } }

	public Color ButtonColor { get { return buttonColor; } }

	public Color ActiveSelectionColor { get { return activeSelectionColor; } }

	public bool IsCountryAvailable(string countryId, string scenarioId)
	{
		throw new NotImplementedException();
	}

	public bool IsCountryTasksManagerAvailable(string managerId, string countryId, string scenarioId)
	{
		throw new NotImplementedException();
	}

	public bool CanStartGame(GlobalPlayer player)
	{
		throw new NotImplementedException();
	}
}
