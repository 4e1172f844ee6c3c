using System;
using System.Collections.Generic;

/// <summary>
/// Older serialized form of an AI profile, converted by AIManager.CopyOldSystemToNewSystem.
/// </summary>
[Serializable]
public class AIBehaviour
{
    public string name;
    public List<string> countryNames = new List<string>();
    public List<ActionHandler> normalBehaviour = new List<ActionHandler>();
    public List<ActionHandler> warBehaviour = new List<ActionHandler>();

    public AIBehaviour(string name)
    {
        this.name = name;
    }
}
