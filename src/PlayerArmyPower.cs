/*
 * Keeps a player's army size limit as an integer parameter, built from a base unit count, a
 * population share, a militarism multiplier, a block-leader bonus and demilitarisation losses.
 * CalculateValue rebuilds PowerLimit from the global war settings and voting rules.
 * TotalPowerLimit scales the base plus block bonus by the summed limit modifiers and then adds the
 * demilitarisation values. State is saved either through SerializationInfo or through a binary
 * reader and writer, and each path must read fields in the order it writes them.
 * OnAfterModifiersCreated has to run before CalculateModificators, because it fills the modifier
 * slots that method writes into.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.IO;

[Serializable]
public class PlayerArmyPower : IntParameter
{
    /// <summary>
    /// Effect name that GetBlockIntegratorValue routes to RecalculateBlock and that
    /// CanShowModificatorIcons hides from the icon list.
    /// </summary>
    public const string BLOCK_INTEGRATOR = "ArmyLimitFromBlockMembersModifier";
    public const string GET_UNITS_NUMBER = "GetUnitsNumber";
    public const string ARMY_SIZE_PER_ARMY_LIMIT = "ArmySizePerArmyLimit";
    /// <summary>
    /// This name and the NGO variant below are the only effects GetArmyPowerModifier previews.
    /// </summary>
    public const string ARMY_SIZE_LIMIT_MOD = "ArmyLimitMod";
    public const string NGO_ARMY_SIZE_LIMIT_MOD = "NgoArmyLimitMod";
    /// <summary>
    /// Keys for SerializationInfo; GetObjectData writes each one and the serialization constructor
    /// reads each one back.
    /// </summary>
    private const string IGNORE_LIMITS = "IGNORE_LIMITS";
    private const string POWER_LIMIT = "POWER_LIMIT";
    private const string ARMY_LIMIT_MOD = "ARMY_LIMIT_MOD";
    private const string NGO_ARMY_LIMIT_MOD = "NGO_ARMY_LIMIT_MOD";
    private const string ARMY_DEMILITARISATION_LOSE = "ARMY_DEMILITARISATION_LOSE";
    private const string ARMY_LIMIT_BLOCK_MOD = "ARMY_LIMIT_BLOCK_MOD";
    private const string ARMY_LIMIT_BLOCK_BONUS = "ARMY_LIMIT_BLOCK_BONUS";
    private const string ARMY_DEMILITARISATION_LOSE_TMP = "ARMY_DEMILITARISATION_LOSE_TMP";
    private const string DEMILITARISATION_END_DAY = "DEMILITARISATION_END_DAY";

    #region DataMembers

    [SerializeField]
    private bool ignoreLimits;
    [SerializeField]
    private int armyLimit;
    [SerializeField]
    private float armyLimitMod = 1.0f;
    [SerializeField]
    private float ngoArmyLimitMod;
    [SerializeField]
    private int armyDemilitarisationLose;
    [SerializeField]
    private float armyLimitFromBlockMembersModifier;
    /// <summary>
    /// Cached result of RecalculateBlock. It has no SerializeField, but both save paths store it
    /// and restore it explicitly.
    /// </summary>
    private int armyLimitBlockIntegrationBonus;
    [SerializeField]
    private int armyDemilitarisationLoseTemporary;
    [SerializeField]
    private int demilitarisationEndDay;
    [SerializeField]
    private int transportUnitNr;
    /// <summary>
    /// Localised format string loaded in OnAfterModifiersCreated; CalculateModificators formats the
    /// remaining days into it.
    /// </summary>
    private string temporaryText;

    #endregion

    /// <summary>
    /// The order here must match the static modifier slots, because OnAfterModifiersCreated indexes
    /// StaticModificator by each value cast to int.
    /// </summary>
    public enum ModifierTypesEnum
    {
        Base,
        PopulationLimit,
        Militarism,
        ArmyAttackModifier,
        AdditionalLimitBlockMembers,
        Demilitarization
    }

    public PlayerArmyPower() { }
    public PlayerArmyPower(ParameterProvider.ParameterMappingType mapping, GlobalPlayer owner) : base(mapping, owner) { }
    /// <summary>
    /// Reads the same keys GetObjectData writes. NgoArmyLimitMod and TransportUnitNr have no key,
    /// so they keep their field defaults here. The block modifier and bonus go straight into the
    /// fields, so no block recalculation runs.
    /// </summary>
    public PlayerArmyPower(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        IgnoreLimits = info.GetBoolean(IGNORE_LIMITS);
        PowerLimit = (int)info.GetValue(POWER_LIMIT, typeof(int));
        ArmyLimitMod = info.GetSingle(ARMY_LIMIT_MOD);
        ArmyDemilitarisationLose = (int)info.GetValue(ARMY_DEMILITARISATION_LOSE, typeof(int));
        armyLimitFromBlockMembersModifier = info.GetSingle(ARMY_LIMIT_BLOCK_MOD);
        armyLimitBlockIntegrationBonus = (int)info.GetValue(ARMY_LIMIT_BLOCK_BONUS, typeof(int));
        ArmyDemilitarisationLoseTemporary = (int)info.GetValue(ARMY_DEMILITARISATION_LOSE_TMP, typeof(int));
        DemilitarisationEndDay = (int)info.GetValue(DEMILITARISATION_END_DAY, typeof(int));
    }

    #region properties

    public bool IgnoreLimits
    {
        get { return ignoreLimits; }
        private set { ignoreLimits = value; }
    }

    public int PowerLimit
    {
        get { return armyLimit; }
        private set { armyLimit = value; }
    }

    public float ArmyLimitMod
    {
        get { return armyLimitMod; }
        set
        {
            armyLimitMod = value;
        }
    }

    public float NgoArmyLimitMod
    {
        get { return ngoArmyLimitMod; }
        set
        {
            ngoArmyLimitMod = value;
        }
    }

    public int ArmyDemilitarisationLose
    {
        get { return armyDemilitarisationLose; }
        set { armyDemilitarisationLose = value; }
    }

    /// <summary>
    /// The setter recomputes the cached block bonus from the current block members. This happens
    /// even during LoadObject, where the raw read that follows then overwrites the result.
    /// </summary>
    public float ArmyLimitFromBlockMembersModifier
    {
        get { return armyLimitFromBlockMembersModifier; }
        set
        {
            armyLimitFromBlockMembersModifier = value;
            RecalculateArmyLimitFromBlock();
        }
    }

    /// <summary>
    /// Reports 0 whenever the block modifier is 0, even if an older cached bonus is still stored.
    /// </summary>
    public int ArmyLimitBlockIntegrationBonus
    {
        get 
        {
            if (armyLimitFromBlockMembersModifier == 0)
            {
                return 0;
            }
            else 
            {
                return armyLimitBlockIntegrationBonus; 
            }
        }
    }

    public int ArmyDemilitarisationLoseTemporary
    {
        get { return armyDemilitarisationLoseTemporary; }
        set { armyDemilitarisationLoseTemporary = value; }
    }

    public int DemilitarisationEndDay
    {
        get { return demilitarisationEndDay; }
        set { demilitarisationEndDay = value; }
    }

    public int TransportUnitNr
    {
        get { return transportUnitNr; }
        set { transportUnitNr = value; }
    }

    /// <summary>
    /// Ratio of the current army size to the total limit; for example, 30 units against a limit of
    /// 40 gives 0.75. With a limit of 0 the float division gives infinity, or NaN for 0/0.
    /// </summary>
    public float ArmySizePerArmyLimit
    {
        get
        {
            return ((float)ParameterValue / TotalPowerLimit);
        }
        private set
        {
        }
    }

    /// <summary>
    /// Write-only trigger: assigning any value makes the owner's army clamp itself to the limit,
    /// and reading always returns false.
    /// </summary>
    public bool ClampArmySizeToLimit
    {
        private get
        {
            return false;
        }
        set
        {
            Owner.Army.ClampArmyToLimit();
        }
    }

    #endregion

    public int TotalPowerLimitWithoutDemilitaryzation 
    {
        get 
        {
            return BasePowerLimit + ArmyLimitBlockIntegrationBonus;
        }
    }

    public int TotalPowerDemilitarization
    {
        get
        {
            return ArmyDemilitarisationLose + ArmyDemilitarisationLoseTemporary;
        }
    }

    /// <summary>
    /// Example: base 20 plus block bonus 5 is 25. Multiplied by ArmyLimitMod 1.0 plus
    /// NgoArmyLimitMod 0.2, it rounds to 30, and a demilitarisation total of -8 gives 22. The
    /// result is clamped so it is never below 0.
    /// </summary>
    public int TotalPowerLimit
    {
        get
        {
            return Mathf.Max(0, Mathf.RoundToInt(TotalPowerLimitWithoutDemilitaryzation * (ArmyLimitMod + NgoArmyLimitMod)) + TotalPowerDemilitarization);
        }
    }

    public int BasePowerLimit
    {
        get
        {
            return PowerLimit;
        }
    }

    /// <summary>
    /// These three shortcuts read the global singletons on every access, so they always reflect the
    /// current instances.
    /// </summary>
    private WarManager War
    {
        get { return GlobalManager.Instance.war; }
    }
    private Timer GameTimer
    {
        get { return GlobalManager.Instance.timer; }
    }
    private VotingRules Voting
    {
        get { return GlobalManager.Instance.voting; }
    }

    private ParameterModifier BaseLimitModifier { get; set; }
    private ParameterModifier PopulationLimitModifier { get; set; }
    private ParameterModifier MilitarismModifier { get; set; }
    private ParameterModifier ArmyAttackModifier { get; set; }
    private ParameterModifier ArmyLimitBlockModifier { get; set; }
    private ParameterModifier DemobilizationModifier { get; set; }

    #region BaseParameter

    public override Type ModifierTypes
    {
        get { return typeof(ModifierTypesEnum); }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(IGNORE_LIMITS, IgnoreLimits);
        info.AddValue(POWER_LIMIT, PowerLimit);
        info.AddValue(ARMY_LIMIT_MOD, ArmyLimitMod);
        info.AddValue(ARMY_DEMILITARISATION_LOSE, ArmyDemilitarisationLose);
        info.AddValue(ARMY_LIMIT_BLOCK_MOD, ArmyLimitFromBlockMembersModifier);
        info.AddValue(ARMY_LIMIT_BLOCK_BONUS, ArmyLimitBlockIntegrationBonus);
        info.AddValue(ARMY_DEMILITARISATION_LOSE_TMP, ArmyDemilitarisationLoseTemporary);
        info.AddValue(DEMILITARISATION_END_DAY, DemilitarisationEndDay);
    }

    /// <summary>
    /// Must read in exactly the order SaveObject writes. Owner is resolved from the saved ID before
    /// the block modifier setter runs, because that setter's recalculation reads Owner.
    /// </summary>
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);
        int ownerID = reader.ReadInt32();
        Owner = GlobalManager.Instance.Countries.GetPlayerFromId(ownerID);
        IgnoreLimits = reader.ReadBoolean();
        PowerLimit = reader.ReadInt32();
        ArmyLimitMod = reader.ReadSingle();
        ArmyDemilitarisationLose = reader.ReadInt32();
        ArmyLimitFromBlockMembersModifier = reader.ReadSingle();
        armyLimitBlockIntegrationBonus = reader.ReadInt32(); // apply silently (no recalculation)
        ArmyDemilitarisationLoseTemporary = reader.ReadInt32();
        DemilitarisationEndDay = reader.ReadInt32();
	}

	/// <summary>
	/// Writes the owner ID right after the base data. The bonus is written through its property, so
	/// 0 is stored whenever the block modifier is 0.
	/// </summary>
	internal override void SaveObject(BinaryWriter writer)
	{
		base.SaveObject(writer);
        writer.Write(Owner.ID);
        writer.Write(IgnoreLimits);
        writer.Write(PowerLimit);
        writer.Write(ArmyLimitMod);
        writer.Write(ArmyDemilitarisationLose);
        writer.Write(ArmyLimitFromBlockMembersModifier);
        writer.Write(ArmyLimitBlockIntegrationBonus);
        writer.Write(ArmyDemilitarisationLoseTemporary);
        writer.Write(DemilitarisationEndDay);
    }

    /// <summary>
    /// Copies values from a player definition, but CalculateValue then rebuilds PowerLimit from the
    /// current game state, so the copied PowerLimit does not survive. Finally it links this
    /// parameter to the army.
    /// </summary>
    public void LoadValues(GlobalPlayerDefinition playerSource, Army army)
    {
        PlayerArmyPower source = playerSource.ArmyPower;
        ParameterValue = source.ParameterValue;
        IgnoreLimits = source.IgnoreLimits;
        PowerLimit = source.PowerLimit;
        ArmyDemilitarisationLose = source.ArmyDemilitarisationLose;
        ArmyDemilitarisationLoseTemporary = source.ArmyDemilitarisationLoseTemporary;
        DemilitarisationEndDay = source.DemilitarisationEndDay;
        CalculateValue();
        army.ArmyPower = this;
    }

    public override bool CanShowModificatorIcons(ParameterModifierDynamic dynamicMod, GlobalPlayer selectedPlayer, PlayerProvince selectedProvince)
    {
        if (dynamicMod.CurrEffect.ParameterToModify == BLOCK_INTEGRATOR)
        {
            // nie pokazuj ikony
            return false;
        }

        return true;
    }

    /// <summary>
    /// For block-integrator effects, computes the bonus from the modifier passed in rather than
    /// from the stored modifier.
    /// </summary>
    public override float GetBlockIntegratorValue(float modifierValue, string effectName)
    {
        if (effectName == BLOCK_INTEGRATOR)
        {
            return RecalculateBlock(modifierValue);
        }

        return base.GetBlockIntegratorValue(modifierValue, effectName);
    }

    /// <summary>
    /// First resets a negative temporary loss to 0 once its end day has been reached. It then sets
    /// PowerLimit to the basic unit count plus the population share rounded up, multiplied by the
    /// militarism factor and rounded up again. For example, 10 + ceil(4.2) = 15, and 15 × 1.1 =
    /// 16.5 rounds up to 17.
    /// </summary>
    public override void CalculateValue()
    {
        if (ArmyDemilitarisationLoseTemporary < 0 && DemilitarisationEndDay <= GameTimer.GetCurentTime())
        {
            ArmyDemilitarisationLoseTemporary = 0;
        }

        PowerLimit = War.militaryBasicUnitNumber + Mathf.CeilToInt(GetPopulationLimitModifier());
        int prevPowerLimit = PowerLimit;
        PowerLimit = Mathf.CeilToInt(PowerLimit * GetMilitarismModifierValue());
        // Puts the militarism difference (17 - 15 = 2 in the example) into its own modifier, so
        // the displayed parts add up to PowerLimit.
        SetModifierValue(PowerLimit - prevPowerLimit, MilitarismModifier);
        //parametr nie zmienia się sam, więc brak ValueChangedEvent
    }

    /// <summary>
    /// Makes every unit's available count equal to its full number.
    /// </summary>
    public void DebugRecalculateUnitsNumber()
    {
        int total = 0;
        List<ArmyUnit> allUnits = Owner.Army.UnitsList;
        for (int i = 0; i < allUnits.Count; ++i)
        {
            ArmyUnit unit = allUnits[i];
            unit.AviableNumber = unit.Number;
            total += unit.Number;
        }
    }

    /// <summary>
    /// Fills the static modifiers that make up the displayed breakdown of the limit.
    /// </summary>
    public override void CalculateModificators()
    {
        base.CalculateModificators();
        SetModifierValue(War.militaryBasicUnitNumber, BaseLimitModifier);
        SetModifierValue(Mathf.CeilToInt(GetPopulationLimitModifier()), PopulationLimitModifier);

        if (Owner != null)
        {
            SetModifierValue(Owner.Militarism.AttackMod, ArmyAttackModifier);
        }

        SetModifierValue(ArmyLimitBlockIntegrationBonus, ArmyLimitBlockModifier);

        // Relies on OnAfterModifiersCreated having set DemobilizationModifier. Days left are
        // clamped at 0; for example, end day 30 on day 25 shows 5.
        if (ArmyDemilitarisationLoseTemporary != 0)
        {
            int daysLeft = Mathf.Max(0, DemilitarisationEndDay - GlobalManager.Instance.timer.CurrTime);
            string additionalText = temporaryText;
            DemobilizationModifier.AdditionalText = " " + ArmyDemilitarisationLoseTemporary.ToString() + " (" + string.Format(additionalText, daysLeft) + ")";
            DemobilizationModifier.SetStringValue(DemobilizationModifier.AdditionalText);
        }
        else if (DemobilizationModifier != null)
        {
            DemobilizationModifier.AdditionalText = string.Empty;
        }

        SetModifierValue(TotalPowerDemilitarization, DemobilizationModifier);
    }
    #endregion

    /// <summary>
    /// Dynamic recalculation of army power limit.
    /// </summary>
    /// <param name="newLimit">New army power limit.</param>
    public void ReloadArmyPowerLimit(int newLimit)
    {
        PowerLimit = newLimit;
    }

    public void SetIgnoreLimits(bool shouldIgnoreLimits)
    {
        IgnoreLimits = shouldIgnoreLimits;
    }
    
    /// <summary>
    /// Previews how an army-limit effect changes the limit before demilitarisation. With a limit of
    /// 40 and an effect value of 0.25, round(50) - 40 gives "+10", and revert turns it into "-10".
    /// A zero difference gives "0", and any other effect gives null.
    /// </summary>
    public string GetArmyPowerModifier(EffectValue effect, bool revert)
    {
        if (effect.ParameterToModify == ARMY_SIZE_LIMIT_MOD ||
            effect.ParameterToModify == NGO_ARMY_SIZE_LIMIT_MOD)
        {
            int OldLimit = TotalPowerLimitWithoutDemilitaryzation;
            int NewLimit = Mathf.RoundToInt(OldLimit * (1 + effect.CurrentValue));
            int difference = NewLimit - OldLimit;

            if (revert)
            {
                difference *= -1;
            }

            return difference > 0 ? "+" + difference.ToString() : difference.ToString();    
        }

        return null;
    }

    /// <summary>
    /// Returns 0 when the unit id does not resolve to a unit definition.
    /// </summary>
    [ConditionDescription(false, true, true, false)]
    public int GetUnitsNumber(string unitId, float unitsNumber, bool doNotUse)
    {
        int unitsCount = 0;
        MilitaryUnit unit = GlobalManager.Instance.WorldData.GetUnit(unitId);

        if (unit != null)
        {
            unitsCount = Owner.Army.GetUnitNumber(unit);
        }

        return unitsCount;
    }

    /// <summary>
    /// Caches each static modifier by its enum slot. The demilitarisation slot gets additional text
    /// enabled so CalculateModificators can attach the amount and the days left.
    /// </summary>
    protected override void OnAfterModifiersCreated()
    {
        BaseLimitModifier = this.StaticModificator[(int)ModifierTypesEnum.Base];
        PopulationLimitModifier = this.StaticModificator[(int)ModifierTypesEnum.PopulationLimit];
        MilitarismModifier = this.StaticModificator[(int)ModifierTypesEnum.Militarism];
        ArmyAttackModifier = this.StaticModificator[(int)ModifierTypesEnum.ArmyAttackModifier];
        ArmyLimitBlockModifier = this.StaticModificator[(int)ModifierTypesEnum.AdditionalLimitBlockMembers];
        DemobilizationModifier = this.StaticModificator[(int)ModifierTypesEnum.Demilitarization];
        DemobilizationModifier.HaveAdditionalText = true;
        EventManager eventManager = GlobalManager.Instance.events;
        this.temporaryText = LanguageManager.Instance.GetValue(eventManager.temporaryTextKey);
    }

    /// <summary>
    /// Population divided by units per population, where the divisor is at least 1 to avoid
    /// dividing by zero. The result is clamped to between 0 and the war settings maximum; for
    /// example, 5000 people at 1000 per unit gives 5.0. Returns 0 without an owner.
    /// </summary>
    private float GetPopulationLimitModifier()
    {
        if (Owner == null)
        {
            return 0;
        }

        float value = (float)Owner.Population.ParameterValue / Mathf.Max(1, War.militaryUnitNumberPerPopulation);
        value = Mathf.Clamp(value, 0, War.maxUnitLimitFromPopulaiton);
        return value;
    }

    /// <summary>
    /// Reads Owner without a null check, so CalculateValue needs an owner.
    /// </summary>
    private float GetMilitarismModifierValue()
    {
        return this.Voting.GetArmyLimitMod(Owner.Militarism);
    }

    public void RecalculateArmyLimitFromBlock()
    {
        armyLimitBlockIntegrationBonus = RecalculateBlock(armyLimitFromBlockMembersModifier);
    }

    /// <summary>
    /// Only the block leader gets a bonus. For each other non-null member, it sums the member's
    /// TotalPowerLimit times the modifier, rounded; limits of 30 and 12 at 0.1 give 3 + 1 = 4. Each
    /// member's CalculateValue runs first, which can also reset that member's expired temporary
    /// loss.
    /// </summary>
    public int RecalculateBlock(float modifier)
    {
        int Result = 0;

        if (Owner == null)
        {
            return Result;
        }

        Block block = Owner.MemberOfBlock;
        if (block != null && block.Leader == Owner)
        {
            List<GlobalPlayer> playersInBlock = block.PlayersInBlock;
            float value = 0.0f;
            for (int i = 0; i < playersInBlock.Count; ++i)
            {
                GlobalPlayer player = playersInBlock[i];
                if (player == null || player == Owner)
                {
                    continue;
                }

                player.Army.ArmyPower.CalculateValue();
                value = player.Army.ArmyPower.TotalPowerLimit * modifier;
                int roundedValue = Mathf.RoundToInt(value);
                Result += roundedValue;
            }
        }

        return Result;
    }

    /// <summary>
    /// Recounts the owner's transport units from scratch into TransportUnitNr.
    /// </summary>
    public void RefreshTransportUnitNr()
    {
        TransportUnitNr = 0;
        for (int i = 0; i < Owner.Army.UnitsList.Count; i++)
        {
            if (Owner.Army.UnitsList[i].UnitDeff.isTransportUnit)
            {
                TransportUnitNr += Owner.Army.UnitsList[i].Number;
            }
        }
    }
    /// <summary>
    /// Totals transport units across Owner.PlayersInBlock by counting them directly. Along the way
    /// it refreshes each member's cached TransportUnitNr.
    /// </summary>
    public int GetTransportUnitNrInBlock()
    {
        int Result = 0;
        for (int i = 0; i < Owner.PlayersInBlock.Count; i++)
        {
            GlobalPlayer memberOfBlock = Owner.PlayersInBlock[i];
            memberOfBlock.Army.ArmyPower.RefreshTransportUnitNr();
            for (int j = 0; j < memberOfBlock.Army.UnitsList.Count; j++)
            {
                if (memberOfBlock.Army.UnitsList[j].UnitDeff.isTransportUnit)
                {
                    Result += memberOfBlock.Army.UnitsList[j].Number;
                }
            }
        }
        return Result;
    }
}
