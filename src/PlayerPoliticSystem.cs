/*
 * Holds a country's political-system value, kept within the system-value range. Each real change
 * of the value recomputes the modifiers, whose values come from the owner's PoliticSystem data,
 * and refreshes the string form. Two of the enum's slots are base entries. After the static
 * modifiers are created, specialised war and annexation modifiers are built, added to the list,
 * and given the base entries' formatting on each recalculation.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System;


[Serializable]
public class PlayerPoliticSystem : IntParameter
{
    public PlayerPoliticSystem()
    { }

    public PlayerPoliticSystem(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {
        UseMinValue = true;
        MinValue = GlobalPlayer.MIN_SYSTEM_VALUE;
        UseMaxValue = true;
        MaxValue = GlobalPlayer.MAX_SYSTEM_VALUE;
    }

    #region IDeserializationCallback - load object
    /// <summary>
    /// Adds nothing of its own, so only the base state is serialized.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
    }
    #endregion IDeserializationCallback - load object

    public PlayerPoliticSystem(SerializationInfo info, StreamingContext context)
        : base(info, context) { }


    #region Save/Load object
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);
    }
    #endregion Save/Load Object

    /// <summary>
    /// The equality check uses the unclamped input. If the value already sits at the maximum,
    /// assigning a larger number still passes the check, clamps back to the same value and
    /// recomputes the modifiers.
    /// </summary>
    public override int ParameterValue
    {
        get { return currentValue; }
        set
        {
            if (currentValue != value)
            {
                currentValue = value;
                currentValue = Mathf.Clamp(currentValue, GlobalPlayer.MIN_SYSTEM_VALUE, GlobalPlayer.MAX_SYSTEM_VALUE);

                this.CalculateModificators();
                this.SetStringValue();
            }
        }
    }

    private int targetValue;
    public int TargetValue
    {
        get { return targetValue; }
        set { targetValue = value; }
    }

    private ParameterModifier DeficitModifier { get; set; }
    private ParameterModifier RelationModifier { get; set; }
    private ParameterModifier UnhappyModifier { get; set; }
    public ParameterModifier WarRequieresModifierBase { get; set; }
    private ParameterModifierWarRequieres WarRequieresModifier { get; set; }
    private ParameterModifier ProvinceAnexionModifierBase { get; set; }
    private ParameterModifierProvinceAnexion ProvinceAnexionModifier { get; set; }

    public override System.Type ModifierTypes
    {
        get { return typeof(ModifierTypesEnum); }
    }

    /// <summary>
    /// Because the setter acts only on a change, loading a value equal to the current one leaves
    /// the modifiers as they were.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
        PlayerPoliticSystem system = playerSource.PoliticSystemValue;

        this.ParameterValue = system.ParameterValue;
    }

    /// <summary>
    /// Depends on OnAfterModifiersCreated having run; otherwise the specialised modifiers are null.
    /// Their formatting is copied again from the base entries on each call before their values are
    /// computed.
    /// </summary>
    public override void CalculateModificators()
    {
        if (this.Owner == null)
            return;


        this.SetModifierValue(this.Owner.PoliticSystem.possibleDeficitModifier, DeficitModifier);
        this.SetModifierValue(this.Owner.PoliticSystem.democraciesRelationModifier, RelationModifier);
        this.SetModifierValue(this.Owner.PoliticSystem.populationDissent, UnhappyModifier);

        WarRequieresModifier.CopyFormatData(WarRequieresModifierBase);
        WarRequieresModifier.CalculateValue(Owner.PoliticSystem);

        ProvinceAnexionModifier.CopyFormatData(ProvinceAnexionModifierBase);
        ProvinceAnexionModifier.CalculateValue(Owner.PoliticSystem);
    }

    /// <summary>
    /// Returns false for an unknown country id. The int value is compared against a float
    /// threshold.
    /// </summary>
    [ConditionDescription(false, true, true, true)]
    public bool IsPlayerPoiliticSystemGreater(string playerToCheck, float systemParameterGreater, bool greaterOrEqual)
    {
        GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(playerToCheck);
        if (player == null)
            return false;

        int Value = player.PoliticSystemValue.ParameterValue;
        return greaterOrEqual ? Value >= systemParameterGreater : Value > systemParameterGreater;
    }

    public enum ModifierTypesEnum
    {
        Deficit,
        Relation,
        Unhappy,
        WarRequiers,
        ProvinceAnexion,
    }

    /// <summary>
    /// The indices 0 to 4 follow the enum order. The specialised modifiers are appended after them
    /// rather than replacing the base entries.
    /// </summary>
    protected override void OnAfterModifiersCreated()
    {
        DeficitModifier = this.StaticModificator[0];
        RelationModifier = this.StaticModificator[1];
        UnhappyModifier = this.StaticModificator[2];

        WarRequieresModifierBase = this.StaticModificator[3];
        this.WarRequieresModifier = new ParameterModifierWarRequieres((int)ModifierTypesEnum.WarRequiers, this);
        this.StaticModificator.Add(this.WarRequieresModifier);

        ProvinceAnexionModifierBase = this.StaticModificator[4];
        this.ProvinceAnexionModifier = new ParameterModifierProvinceAnexion((int)ModifierTypesEnum.ProvinceAnexion, this);
        this.StaticModificator.Add(this.ProvinceAnexionModifier);
    }
}
