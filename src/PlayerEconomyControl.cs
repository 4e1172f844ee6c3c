/*
 * Holds a player's economy control level as an integer, which moves toward a target value at each
 * election. CalculateValue builds TargetValue by adding the program modifiers (player and NGO) and
 * the world-economy, development-level, unemployment and war contributions, and records each part
 * in its own modifier. GetParameterChangeInNextElection limits the gap to the per-election
 * maximum, and ApplyVotingResult applies that step. Every assignment to ParameterValue recomputes
 * the modifiers that depend on the value (GDP, min and max taxes, debt, project cost) and makes
 * the owner's tax rate re-limit itself. The AssimilationCountryToOwn setter pulls another
 * country's level toward this one.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using System.IO;

[Serializable]
public class PlayerEconomyControl : IntParameter, IVotingParameter
{
    public const string INDUSTRY_PROFILE_ID = "IndustryProfileId";
    private const string TARGET_VALUE = "TARGET_VALUE";
    private const string ECONOMY_PROGRAM_MODIFIER = "ECONOMY_PROGRAM_MODIFIER";
    private const string NGO_ECONOMY_PROGRAM_MODIFIER = "NGO_ECONOMY_PROGRAM_MODIFIER";

    #region Constructor
    /// <summary>
    /// Needed for serializable interface.
    /// </summary>
    public PlayerEconomyControl() { }

    /// <summary>
    /// Constructor.
    /// </summary>
    public PlayerEconomyControl(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {
        // Sets the parameter bounds. The ParameterValue setter here does not clamp itself;
        // comparisons use the Clamped properties instead.
        UseMinValue = true;
        MinValue = GlobalPlayer.MIN_SYSTEM_PARAMETERS;

        UseMaxValue = true;
        MaxValue = GlobalPlayer.MAX_SYSTEM_PARAMETERS;
    }
    #endregion

    /// <summary>
    /// Constructor for serialization.
    /// </summary>
    public PlayerEconomyControl(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        TargetValue = (int)info.GetValue(TARGET_VALUE, typeof(int));
        EconomyControlTargetProgramModifier = (int)info.GetValue(ECONOMY_PROGRAM_MODIFIER, typeof(int));
    }

    #region Modifictors
    /// <summary>
    /// The member order is the index into StaticModificator used in OnAfterModifiersCreated, so it
    /// must not be reordered.
    /// </summary>
    public enum ModifierTypesEnum
    {
        GDP,
        MinTaxes,
        MaxTaxes,
        Debt,
        ProjectCost,
        FromProjects,
        WorldEconomyCondition,
        EDLevel,
        Unemployment,
        War
    }
    #endregion

    #region Serialization
    /// <summary>
    /// Stores class members to serialization.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);

        info.AddValue(TARGET_VALUE, TargetValue);
        info.AddValue(ECONOMY_PROGRAM_MODIFIER, EconomyControlTargetProgramModifier);
    }

    /// <summary>
    /// Load serializable fields
    /// </summary>
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);

        // Reads in the same order SaveObject writes.
        TargetValue = reader.ReadInt32();
        EconomyControlTargetProgramModifier = reader.ReadInt32();
    }

    /// <summary>
    /// Store serializable fields
    /// </summary>
    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);

        writer.Write(TargetValue);
        writer.Write(EconomyControlTargetProgramModifier);
    }
    #endregion

    #region Properties Initialization
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);

        PlayerEconomyControl source = playerSource.EconomyControl;

        // The setter already recomputes the modifiers. The TargetValue copied two lines later is
        // then replaced by the CalculateValue calls triggered by the program-modifier setter and
        // by the call at the end.
        ParameterValue = source.ParameterValue;
        TargetValue = source.TargetValue;
        EconomyControlTargetProgramModifier = source.EconomyControlTargetProgramModifier;

        CalculateModificators();
        CalculateValue();
    }
    #endregion
    
    public override int ParameterValue
    {
        get
        {
            return currentValue;
        }
        set
        {
            // Stored without clamping, so values outside the system bounds are possible.
            currentValue = value;
            CalculateModificators();

            // Owner is null on the parameterless constructor path, and then tax limiting is
            // skipped.
            if (Owner != null)
            {
                Owner.Economy.TaxRate.LimitTaxesRate();
            }
        }
    }

    public int ParameterValueClamped
    {
        get { return Mathf.Clamp(ParameterValue, GlobalPlayer.MIN_SYSTEM_PARAMETERS, GlobalPlayer.MAX_SYSTEM_PARAMETERS); }
    }


    protected VotingRules PoliticRules
    {
        get
        {
            return GlobalManager.Instance.voting;
        }
    }

    #region Modifiers
    private ParameterModifier GdpModifier { get; set; }
    private ParameterModifier MinTaxesModifier { get; set; }
    private ParameterModifier MaxTaxesModifier { get; set; }
    private ParameterModifier DebtModifier { get; set; }
    private ParameterModifier ProjectCostModifier { get; set; }
    private ParameterModifier FromProjectsModifier { get; set; }
    private ParameterModifier WorldEconomyContitionModifier { get; set; }
    private ParameterModifier EDLevelModifier { get; set; }
    private ParameterModifier UnemplymentModifier { get; set; }
    private ParameterModifier WarModifier { get; set; }
    #endregion

    /// <summary>
    /// Minimum taxes.
    /// </summary>
    public float MinTaxes
    {
        // Both tax bounds come from the raw value, not the clamped one.
        get { return PoliticRules.GetMinTaxes(ParameterValue); }
    }
    /// <summary>
    /// Maximum taxes.
    /// </summary>
    public float MaxTaxes
    {
        get { return PoliticRules.GetMaxTaxes(ParameterValue); }
    }

    public override Type ModifierTypes
    {
        get { return typeof(ModifierTypesEnum); }
    }

    public string IndustryProfileId
    {
        get
        {
            // Always read live from the owner's current industry level. The setter discards
            // assignments.
            return Owner.Economy.CurrentIndustryLevel.id;
        }
        private set
        {
            
        }

    }

    /// <summary>
    /// Indicates what level of economic control player has to achieve.
    /// </summary>
    protected int targetValue;
    public int TargetValue
    {
        get
        {
            return targetValue;
        }
        set
        {
            targetValue = value;
        }
    }

    public int TargetValueClamped
    {
        get { return Mathf.Clamp(TargetValue, GlobalPlayer.MIN_SYSTEM_PARAMETERS, GlobalPlayer.MAX_SYSTEM_PARAMETERS); }
    }

    ///// <summary>
    ///// Target modifier from player and / or ngos projects. 
    ///// Villages, schools, hospitals etc., also has effect on economy which is not included 
    ///// into automatic modifiers.
    ///// </summary>
    [SerializeField]
    private int economyControlTargetProgramModifier;
    public int EconomyControlTargetProgramModifier
    {
        get { return economyControlTargetProgramModifier; }
        set
        {
            economyControlTargetProgramModifier = value;
            // Assigning recomputes TargetValue immediately, so the target always includes the new
            // program value.
            CalculateValue();
        }
    }

    [SerializeField]
    private int ngoEconomyControlTargetProgramModifier;
    public int NgoEconomyControlTargetProgramModifier
    {
        get { return ngoEconomyControlTargetProgramModifier; }
        set
        {
            ngoEconomyControlTargetProgramModifier = value;
            CalculateValue();
        }
    }

    public IntPropertyWithTarget AssimilationCountryToOwn
    {
        private get
        {
            // The getter always returns the empty instance; only the setter has an effect.
            return IntPropertyWithTarget.EmptyInstance;
        }
        set
        {
            GlobalManager global = GlobalManager.Instance;
            GlobalPlayer tp = global.Countries.GetPlayerFromCountryId(value.TargetId);

            if (tp != null)
            {
                // The sign of Value is dropped, so only its size limits the step. Example: this
                // level clamped is 60, the target country's is 40, Value is -5, so the difference
                // 20 is clamped to 5 and the other country rises to 45. The step never passes this
                // country's level.
                int edr = Mathf.Abs(value.Value);
                tp.EconomyControl.ParameterValue += Mathf.Clamp((ParameterValueClamped) - tp.EconomyControl.ParameterValueClamped, -edr, edr);
            }
        }
    }

    public override void CalculateValue()
    {
        // Owner is needed for development level, unemployment and war state.
        if (Owner == null) return;

        var votingRules = GlobalManager.Instance.voting;
        float worldGrow = GlobalManager.Instance.economy.WorldGrow;


        int valueTarget = EconomyControlTargetProgramModifier + NgoEconomyControlTargetProgramModifier;
        // The FromProjects modifier shows only the player and NGO program parts, before the other
        // contributions are added.
        SetModifierValue(valueTarget, FromProjectsModifier);


        int v = 0;
        // Above the boom threshold one bonus applies, below the slump threshold the other. Between
        // the two, v stays 0.
        if (worldGrow > votingRules.worldEconomyHossa)
        {
            v = votingRules.worldHossaEconomyControlMod;
        }
        else if (worldGrow < votingRules.worldEconomyBessa)
        {
            v = votingRules.worldBessaEconomyControlMod;
        }

        valueTarget += v;
        SetModifierValue(v, WorldEconomyContitionModifier);

        // Ekonomic level of current player
        int edv = 0;
        // Any type other than Low or Med gets the high modifier.
        if (Owner.Economy.EconomicDevelopment.EDLevel.type == EDlevel.Type.Low)
        {
            edv = votingRules.ED_LowEconomyControlMod;
        }
        else if (Owner.Economy.EconomicDevelopment.EDLevel.type == EDlevel.Type.Med)
        {
            edv = votingRules.ED_MedEconomyControlMod;
        }
        else
        {
            edv = votingRules.ED_HightEconomyControlMod;
        }

        valueTarget += edv;
        SetModifierValue(edv, EDLevelModifier);

        // Unemployment 
        int uv = 0;
        uv = votingRules.UnemployedMod(Owner.Economy.Unemployment.ParameterValue);
        valueTarget += uv;
        SetModifierValue(uv, UnemplymentModifier);

        int wV = 0;
        if (Owner.InWar)
        {
            wV = votingRules.warEconomyControlMod;
        }

        valueTarget += wV;
        SetModifierValue(wV, WarModifier);

        // The sum is stored unclamped. DifferenceToTarget uses the clamped version.
        TargetValue = valueTarget;
    }

    public int DifferenceToTarget
    {
        // Example: target 120, bounded to the maximum, minus a value of 50 gives a positive gap
        // toward the maximum.
        get { return TargetValueClamped - ParameterValueClamped; }
    }

    /// <summary>
    /// Return parameter change after next elections.
    /// That function must be used at OnEndMonth, to ensure correct voting result.
    /// Becouse calculate target value from ovnev hooked to OnBeginMonth event, 
    /// money events caused by parameter change will cause inflation money 
    /// to player inconme.
    /// </summary>
    public int GetParameterChangeInNextElection()
    {
        var rules = GlobalManager.Instance.voting;
        // Example: target 80, value 50, max change 10, so the difference 30 is clamped to 10 and
        // the value after the election is 60.
        return Mathf.Clamp(DifferenceToTarget, -rules.maxParemetersChange, rules.maxParemetersChange);
    }

    public int GetParameterValueAfterNextElection()
    {
        return ParameterValue + GetParameterChangeInNextElection();
    }

    public void ApplyVotingResult()
    {
        // Assigning through ParameterValue also refreshes the value-based modifiers and re-limits
        // the tax rate.
        ParameterValue += GetParameterChangeInNextElection();
    }

    #region Modifictors
    /// <summary>
    /// Recalculate all attached modifiers. Sets new value for specified modifiers.
    /// </summary>
    public override void CalculateModificators()
    {
        if (Owner == null)
        {
            return;
        }
        // Only these five modifiers depend on ParameterValue. The other five are set in
        // CalculateValue.
        SetModifierValue(PoliticRules.GetGdpGrowBonus(ParameterValue), GdpModifier);
        SetModifierValue(PoliticRules.GetMinTaxes(ParameterValue), MinTaxesModifier);
        SetModifierValue(PoliticRules.GetMaxTaxes(ParameterValue), MaxTaxesModifier);
        SetModifierValue(PoliticRules.GetDebtBonus(ParameterValue), DebtModifier);
        SetModifierValue(PoliticRules.GetProjectCostBonus(ParameterValue), ProjectCostModifier);
    }

    protected override void OnAfterModifiersCreated()
    {
        // Each property takes the static modifier at its enum index, so SetModifierValue calls
        // target the matching slot.
        GdpModifier = StaticModificator[(int)ModifierTypesEnum.GDP];
        MinTaxesModifier = StaticModificator[(int)ModifierTypesEnum.MinTaxes];
        MaxTaxesModifier = StaticModificator[(int)ModifierTypesEnum.MaxTaxes];
        DebtModifier = StaticModificator[(int)ModifierTypesEnum.Debt];
        ProjectCostModifier = StaticModificator[(int)ModifierTypesEnum.ProjectCost];
        FromProjectsModifier = StaticModificator[(int)ModifierTypesEnum.FromProjects];
        WorldEconomyContitionModifier = StaticModificator[(int)ModifierTypesEnum.WorldEconomyCondition];
        EDLevelModifier = StaticModificator[(int)ModifierTypesEnum.EDLevel];
        UnemplymentModifier = StaticModificator[(int)ModifierTypesEnum.Unemployment];
        WarModifier = StaticModificator[(int)ModifierTypesEnum.War];
    }
    #endregion
}
