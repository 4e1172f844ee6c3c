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

    /// <summary>
    /// Texts, times, both effect lists and the two target players (their ids, -1 for none); the
    /// callbacks are not saved.
    /// </summary>
    public void SaveObject(BinaryWriter writer)
    {
        writer.Write(interialText);
        writer.Write(localzationKey);
        writer.Write(durationTime);
        writer.Write(applyTimeDuration);
        SaveEffects(writer, effects);
        SaveEffects(writer, secondaryEffects);
        writer.Write(IsDoubleTargetOption);
        writer.Write(TargetPlayer != null ? TargetPlayer.ID : -1);
        writer.Write(SecondaryTargetPlayer != null ? SecondaryTargetPlayer.ID : -1);
    }

    /// <summary>
    /// Reads what SaveObject wrote, in the same order; target ids that no longer resolve give null.
    /// </summary>
    public void LoadObject(BinaryReader reader)
    {
        interialText = reader.ReadString();
        localzationKey = reader.ReadString();
        durationTime = reader.ReadInt32();
        applyTimeDuration = reader.ReadInt32();
        effects = LoadEffects(reader);
        secondaryEffects = LoadEffects(reader);
        IsDoubleTargetOption = reader.ReadBoolean();
        CountriesProvider countries = GlobalManager.Instance.Countries;
        TargetPlayer = countries.GetPlayerFromId(reader.ReadInt32());
        SecondaryTargetPlayer = countries.GetPlayerFromId(reader.ReadInt32());
    }

    private static void SaveEffects(BinaryWriter writer, List<EffectValue> list)
    {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Serialize(writer);
        }
    }

    private static List<EffectValue> LoadEffects(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        List<EffectValue> list = new List<EffectValue>();
        for (int i = 0; i < count; i++)
        {
            EffectValue effect = new EffectValue();
            effect.Deserialize(reader);
            list.Add(effect);
        }
        return list;
    }
}
