using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One option (answer) of a world event: its text and the effects it applies.
/// </summary>
[Serializable]
public class WorldEventOption
{
    public string interialText = string.Empty;
    public string localzationKey = string.Empty;
    /// <summary>Days the effects last.</summary>
    public int durationTime;
    /// <summary>Days before the effects are applied.</summary>
    public int applyTimeDuration;
    public List<EffectValue> effects = new List<EffectValue>();
    /// <summary>Effects on the second target of a double-target option.</summary>
    public List<EffectValue> secondaryEffects = new List<EffectValue>();

    /// <summary>Called with the player when the option is chosen.</summary>
    public Action<GlobalPlayer> OnActivate;
    /// <summary>Called when the option is chosen.</summary>
    public Action OnActivateOption;

    public GlobalPlayer TargetPlayer { get; set; }

    public GlobalPlayer SecondaryTargetPlayer { get; set; }

    public bool IsDoubleTargetOption { get; set; }

    /// <summary>
    /// A copy of the option that shares its effects, targets and callbacks with this one; only the
    /// effect lists themselves are new.
    /// </summary>
    public WorldEventOption GetCopyWithReferences()
    {
        WorldEventOption copy = (WorldEventOption)MemberwiseClone();
        copy.effects = new List<EffectValue>(effects);
        copy.secondaryEffects = new List<EffectValue>(secondaryEffects);
        return copy;
    }

    public void SaveObject(BinaryWriter writer)
    {
        throw new NotImplementedException();
    }

    public void LoadObject(BinaryReader reader)
    {
        throw new NotImplementedException();
    }
}
