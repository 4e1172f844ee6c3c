using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Definition of one unit type (GameData.units): costs, kind, and its battle modifiers and attack
/// priorities against other unit types, referenced by unit id.
/// </summary>
[Serializable]
public class MilitaryUnit : ElementForEditor
{
    public enum UnityType
    {
        Land,
        Air,
        Sea
    }

    /// <summary>Chance (0..100) to pick a unit of this id as a target.</summary>
    [Serializable]
    public class AttackPriorities
    {
        public string unitID;
        public int priority;
    }

    /// <summary>Attack bonus against a unit of this id.</summary>
    [Serializable]
    public class UnitVersusBattleModifier
    {
        public string unitID;
        public int offensive;
    }

    // Localization key of a unit kind: UNIT_TYPE_LAND, UNIT_TYPE_AIR, UNIT_TYPE_SEA.
    private const string UNIT_TYPE_KEY = "UNIT_TYPE_";

    public string interialName = string.Empty;
    public string localzationKey = string.Empty;
    public string description = string.Empty;
    public Texture icon;
    [SerializeField]
    private Sprite unitSprite;

    public UnityType unitType;
    public bool isTransportUnit;
    public string unlockProjectId = string.Empty;

    public int recruitmentMoney;
    public int recruitmentAPPrice;
    // Base recruitment time in days.
    public int recruitmentTime;
    public int resourcesCost;
    public float maintainPrice;

    public List<UnitVersusBattleModifier> battleModyfier = new List<UnitVersusBattleModifier>();
    public List<AttackPriorities> attackPriorities = new List<AttackPriorities>();

    public Sprite UnitSprite
    {
        get { return unitSprite; }
    }

    /// <summary>Localized name of the unit's kind.</summary>
    public string UnitTypeName
    {
        get { return LanguageManager.Instance.GetValue(UNIT_TYPE_KEY + unitType.ToString().ToUpperInvariant()); }
    }

    /// <summary>A key without translation gives a single space, as for countries and climates.</summary>
    public void LoadLocalization()
    {
        string value = LanguageManager.Instance.GetValue(localzationKey);
        if (value != string.Empty)
        {
            interialName = value;
        }
        else
        {
            interialName = " ";
        }
    }

    /// <summary>The money price for this player, with its army's cost modifiers.</summary>
    public int GetRecruitmentCost(GlobalPlayer player)
    {
        return player.Army.ArmyCosts.GetUnitCost(this);
    }

    /// <summary>The attack bonus against the defender's unit type; 0 without a modifier for it.</summary>
    public int GetBasicVsAttack(MilitaryUnit defender)
    {
        UnitVersusBattleModifier modifier = battleModyfier.Find(m => m.unitID == defender.id);
        return modifier != null ? modifier.offensive : 0;
    }

    /// <summary>Fills the list with this unit's attack modifiers against other units.</summary>
    public void GetUnitAtackBonuses(List<ArmyUnit.UnitVsUnitAtackModificator> modificators)
    {
        WorldDataProvider worldData = GlobalManager.Instance.WorldData;
        for (int i = 0; i < battleModyfier.Count; i++)
        {
            ArmyUnit.UnitVsUnitAtackModificator modificator = new ArmyUnit.UnitVsUnitAtackModificator();
            modificator.against = worldData.GetUnit(battleModyfier[i].unitID);
            modificator.modificator = battleModyfier[i].offensive;
            modificators.Add(modificator);
        }
    }
}
