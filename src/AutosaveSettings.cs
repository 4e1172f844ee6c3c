using System;

/// <summary>
/// One autosave choice of the options (how often the game saves itself).
/// </summary>
[Serializable]
public class AutosaveSettings
{
	/// <summary>
	/// Days of play between two autosaves; 0 turns the autosave off.
	/// </summary>
	public int intervalInDays;
}
