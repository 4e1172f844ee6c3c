using System;

/// <summary>
/// One autosave choice of the options (how often the game saves itself).
/// </summary>
[Serializable]
public class AutosaveSettings
{
}
