/*
 * Keeps a player's base army upkeep as a float parameter and turns it into a monthly cost. War
 * theatre upkeep is added, then the total is scaled by two non-negative upkeep multipliers and a
 * voting factor derived from militarism. A per-unit dictionary stores whole-money recruitment
 * adjustments, which the two write-only modifier setters build up and GetUnitCost adds to each
 * unit's base price. The dictionary and ArmyUpkeepMod are saved by unit id through
 * SerializationInfo and through a binary stream. On load the ids are resolved again through
 * WorldData, and any id that no longer resolves is dropped.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;

//
// PlayerArmyCosts
// It provides different functions to get the costs of player's army unit, as well cost of upkepping theirs army
//
[Serializable]
public class PlayerArmyCosts : FloatParameter {

    /// <summary>
    /// Its single value is the index into StaticModificator used by OnAfterModifiersCreated.
    /// </summary>
    public enum ModifierTypesEnum
    {
        ArmyUpkeepCost = 0
    }

    public const string UNIT_RECRUITMENT_MODIFIER = "UnitRecruitmentModifier";
    public const string NGO_UNIT_RECRUITMENT_MODIFIER = "NgoUnitRecruitmentModifier";
    private const string UPKEEP_COST_MOD = "UPKEEP_COST_MOD";
    private const string NGO_UPKEEP_COST_MOD = "NGO_UPKEEP_COST_MOD";
    private const string MODIFIERS_COUNT = "MODIFIERS_COUNT";

    /// <summary>
    /// Filled with the entry index, so entry 0 is stored as the pair "UNIT_ID_0" and "UNIT_MOD_0".
    /// </summary>
    private const string UNIT_ID = "UNIT_ID_{0}";
    private const string UNIT_MOD = "UNIT_MOD_{0}";

    public override Type ModifierTypes { get { return typeof(ModifierTypesEnum); } }

    [SerializeField]
    private float ngoArmyUpkeepMod;
    [SerializeField]
    private float armyUpkeepMod = 1;

    /// <summary>
    /// Values are whole-money offsets added to recruitmentMoney, not factors.
    /// </summary>
    public Dictionary<MilitaryUnit, int> UnitCostModifiersDictionary { get; private set; }

    private VotingRules Voting { get { return GlobalManager.Instance.voting; } }

    public PlayerArmyCosts() : base()
    {
    }

    public PlayerArmyCosts(ParameterProvider.ParameterMappingType mapping, GlobalPlayer owner)
        : base(mapping, owner)
    {
        UnitCostModifiersDictionary = new Dictionary<MilitaryUnit, int>();
        // Without a GlobalManager the dictionary stays empty but is never null.
        if (GlobalManager.Instance != null)
        {
            List<MilitaryUnit> units = GlobalManager.Instance.data.units;
            for (int i = 0; i < units.Count; i++)
            {
                UnitCostModifiersDictionary.Add(units[i], 0);
            }
        }
    }

    public PlayerArmyCosts(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        UnitCostModifiersDictionary = new Dictionary<MilitaryUnit, int>();

        ArmyUpkeepMod = info.GetSingle(UPKEEP_COST_MOD);

        int modifiers = info.GetInt32(MODIFIERS_COUNT);

        WorldDataProvider worldData = GlobalManager.Instance.WorldData;

        for (int i = 0; i < modifiers; i++)
        {
            string currentIndex = i.ToString();
            string unitId = info.GetString(string.Format(UNIT_ID, currentIndex));
            int unitModifier = info.GetInt32(string.Format(UNIT_MOD, currentIndex));
            MilitaryUnit unit = worldData.GetUnit(unitId);

            // Ids that do not resolve are skipped, so the dictionary can end up with fewer entries
            // than the saved count.
            if (unit != null)
            {
                UnitCostModifiersDictionary.Add(unit, unitModifier);
            }
        }
    }

    public float ArmyUpkeepMod
    {
        get
        {
            return armyUpkeepMod;
        }
        set
        {
            // Negative values are clamped to 0, so -0.5 is stored as 0.
            armyUpkeepMod = Mathf.Max(value, 0);
        }
    }

    public float NgoArmyUpkeepMod
    {
        get
        {
            return ngoArmyUpkeepMod;
        }
        set
        {
            ngoArmyUpkeepMod = Mathf.Max(value, 0);
        }
    }

    /// <summary>
    /// Acts as a write-only effect sink, and the getter always returns the empty instance. The
    /// setter turns the fraction into money: recruitmentMoney 200 with Value 0.1 adds
    /// RoundToInt(20)=20, and a second apply makes it 40. A negative Value lowers the cost, and an
    /// unknown TargetId is ignored.
    /// </summary>
    public FloatPropertyWithTarget UnitRecruitmentModifier
    {
        private get
        {
            return FloatPropertyWithTarget.EmptyInstance;
        }
        set
        {
            MilitaryUnit unit = GlobalManager.Instance.WorldData.GetUnit(value.TargetId);

            if (unit != null)
            {
                int unitCost = Mathf.RoundToInt(unit.recruitmentMoney * value.Value);
                int valueInDictionary = 0;
                if (UnitCostModifiersDictionary.TryGetValue(unit, out valueInDictionary))
                {
                    valueInDictionary += unitCost;
                    UnitCostModifiersDictionary[unit] = valueInDictionary;
                }
                else
                {
                    UnitCostModifiersDictionary.Add(unit, unitCost);
                }
            }
        }
    }

    /// <summary>
    /// Adds to the same dictionary as UnitRecruitmentModifier, so NGO adjustments and regular ones
    /// are merged into one number per unit.
    /// </summary>
    public FloatPropertyWithTarget NgoUnitRecruitmentModifier
    {
        private get
        {
            return FloatPropertyWithTarget.EmptyInstance;
        }
        set
        {
            MilitaryUnit unit = GlobalManager.Instance.WorldData.GetUnit(value.TargetId);

            if (unit != null)
            {
                int unitCost = Mathf.RoundToInt(unit.recruitmentMoney * value.Value);
                int valueInDictionary = 0;
                if (UnitCostModifiersDictionary.TryGetValue(unit, out valueInDictionary))
                {
                    valueInDictionary += unitCost;
                    UnitCostModifiersDictionary[unit] = valueInDictionary;
                }
                else
                {
                    UnitCostModifiersDictionary.Add(unit, unitCost);
                }
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(UPKEEP_COST_MOD, ArmyUpkeepMod);

        int count = UnitCostModifiersDictionary.Count;
        info.AddValue(MODIFIERS_COUNT, count);

        // The id and the modifier share one index, so the order the dictionary is enumerated in
        // does not affect loading.
        int iter = 0;
        foreach (MilitaryUnit unit in UnitCostModifiersDictionary.Keys)
        {
            int modifier = UnitCostModifiersDictionary[unit];
            string currentIndex = iter.ToString();
            info.AddValue(string.Format(UNIT_ID, currentIndex), unit.id);
            info.AddValue(string.Format(UNIT_MOD, currentIndex), modifier);
            ++iter;
        }
    }

    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);

        // The dictionary is cleared or created before reading, so loading replaces entries instead
        // of merging with them.
        if (UnitCostModifiersDictionary == null)
        {
            UnitCostModifiersDictionary = new Dictionary<MilitaryUnit, int>();
        }
        else
        {
            UnitCostModifiersDictionary.Clear();
        }

        ArmyUpkeepMod = reader.ReadSingle();
        int count = reader.ReadInt32();

        WorldDataProvider worldData = GlobalManager.Instance.WorldData;
        for (int i = 0; i < count; i++)
        {
            string unitId = reader.ReadString();
            int modifier = reader.ReadInt32();
            MilitaryUnit unit = worldData.GetUnit(unitId);
            if (unit != null)
            {
                UnitCostModifiersDictionary.Add(unit, modifier);
            }
        }
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);

        writer.Write(ArmyUpkeepMod);
        int count = UnitCostModifiersDictionary.Count;
        writer.Write(count);

        foreach (MilitaryUnit unit in UnitCostModifiersDictionary.Keys)
        {
            int modifier = UnitCostModifiersDictionary[unit];

            writer.Write(unit.id);
            writer.Write(modifier);
        }
    }

    /// <summary>
    /// Copies the parameter value and the dictionary entries, with the same unit references, from
    /// the definition; the upkeep multipliers are not copied. It then recomputes the modifiers and
    /// installs itself as the army's cost object.
    /// </summary>
    public void LoadValues(GlobalPlayerDefinition playerSource, Army army)
    {
        PlayerArmyCosts source = playerSource.ArmyCosts;
        ParameterValue = source.ParameterValue;
        if (UnitCostModifiersDictionary != null)
        {
            UnitCostModifiersDictionary.Clear();
        }
        else
        {
            UnitCostModifiersDictionary = new Dictionary<MilitaryUnit, int>();
        }

        Dictionary<MilitaryUnit, int> unitCostModifiersDictionary = source.UnitCostModifiersDictionary;
        foreach (MilitaryUnit unit in unitCostModifiersDictionary.Keys)
        {
            UnitCostModifiersDictionary.Add(unit, unitCostModifiersDictionary[unit]);
        }

        CalculateModificators();
        army.ArmyCosts = this;
    }

    /// <summary>
    /// Example: base 100 plus theatre 20 is 120. The multipliers 1 + 0.5 give 180, and a voting
    /// factor of 0.8 gives 144. FloorToInt then drops any fraction.
    /// </summary>
    public int GetArmyUpkeepCost()
    {
        // Form the basic of the upkeep from the basic upkeep stored and upkeep army.
        float armyUpkeep = ParameterValue;

        // Aggregate in the upkeep of each theatre
        for (int i = 0; i < Owner.RunningWars.Count; i++)
        {
            // Wars with no theatre, or where the owner is not a participator, add no upkeep.
            if (Owner.RunningWars[i].Theatre != null)
            {
                TheatreParticipator owner = Owner.RunningWars[i].Theatre.GetParticipator(Owner);
                if (owner != null)
                    armyUpkeep += owner.GetUnkeepCostForPlayer(Owner);
            }
        }

        // Calculate all modifiers
        return Mathf.FloorToInt(armyUpkeep * (ArmyUpkeepMod + NgoArmyUpkeepMod) * GetCostModifier());
    }

    /// <summary>
    /// When the unit has no entry, TryGetValue leaves the modifier at 0. Clamping stops negative
    /// prices: 100 with a modifier of -150 gives 0.
    /// </summary>
    public int GetUnitCost(MilitaryUnit militaryUnit)
    {
        int modifierValue = 0;

        UnitCostModifiersDictionary.TryGetValue(militaryUnit, out modifierValue);

        int numericValue = Mathf.Clamp(militaryUnit.recruitmentMoney + modifierValue, 0, int.MaxValue);

        return numericValue;
    }

    /// <summary>
    /// Uses the modifier captured in OnAfterModifiersCreated, so that hook has to have run before
    /// this.
    /// </summary>
    public override void CalculateModificators()
    {
        base.CalculateModificators();
        SetModifierValue(GetCostModifier(), ArmyCostsModifier);
    }

    private ParameterModifier ArmyCostsModifier { get; set; }

    protected override void OnAfterModifiersCreated()
    {
        ArmyCostsModifier = StaticModificator[(int)ModifierTypesEnum.ArmyUpkeepCost];
    }

    /// <summary>
    /// Returns 0 when there is no owner, which makes any product it is used in 0.
    /// </summary>
    private float GetCostModifier()
    {
        if (Owner == null)
        {
            return 0;
        }
        return Voting.GetArmyCostMod(Owner.Militarism.ParameterValueClamped);
    }
}
