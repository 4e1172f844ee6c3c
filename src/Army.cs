using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

/// <summary>
/// A country's army: one ArmyUnit per unit definition, the recruitment queue and the links to the
/// army power (size and limit) and army costs parameters.
/// </summary>
[Serializable]
public class Army : ISerializable
{
    /// <summary>
    /// One queued recruitment of a number of units of one type.
    /// </summary>
    [Serializable]
    public class BuildUnitTask
    {
        public MilitaryUnit unitDeff;
        public int number;
        // Program shown in the refund popup when the task is cancelled.
        public Program buildProgram;

        public bool IsFinished { get; set; }

        /// <summary>Progress from 0 to 1.</summary>
        public float GetProceessStage()
        {
            throw new NotImplementedException();
        }

        public int GetDayLeft()
        {
            throw new NotImplementedException();
        }
    }

    [NonSerialized]
    private GlobalPlayer playerOwner;

    private Dictionary<MilitaryUnit, ArmyUnit> units = new Dictionary<MilitaryUnit, ArmyUnit>();
    private List<ArmyUnit> unitsList = new List<ArmyUnit>();

    public Army()
    {
    }

    public Army(SerializationInfo info, StreamingContext context)
    {
        throw new NotImplementedException();
    }

    public GlobalPlayer PlayerOwner
    {
        get { return playerOwner; }
        set { playerOwner = value; }
    }

    public PlayerArmyPower ArmyPower { get; set; }

    public PlayerArmyCosts ArmyCosts { get; set; }

    public Dictionary<MilitaryUnit, ArmyUnit> Units
    {
        get { return units; }
    }

    public List<ArmyUnit> UnitsList
    {
        get { return unitsList; }
    }

    public ArmyUnit GetUnit(MilitaryUnit unitDefinition)
    {
        ArmyUnit unit = null;
        units.TryGetValue(unitDefinition, out unit);
        return unit;
    }

    /// <summary>All units of this type, at home and in theatres.</summary>
    public int GetUnitNumber(MilitaryUnit unitDefinition)
    {
        return GetUnit(unitDefinition).Number;
    }

    /// <summary>Units of this type at home.</summary>
    public int GetAvailableUnitsNumber(MilitaryUnit unitDefinition)
    {
        return GetUnit(unitDefinition).AviableNumber;
    }

    public void AddUnit(MilitaryUnit unitDefinition, int number)
    {
        throw new NotImplementedException();
    }

    public void KillUnits(MilitaryUnit unitDefinition, int number)
    {
        throw new NotImplementedException();
    }

    /// <summary>Negative sends units to a theatre, positive returns them.</summary>
    public void TheatreTransfer(MilitaryUnit unitDefinition, int number)
    {
        throw new NotImplementedException();
    }

    public int GetUnitEffectAttack(MilitaryUnit unitDefinition)
    {
        throw new NotImplementedException();
    }

    public int GetUnitEffectVsOtherAttack(MilitaryUnit attacker, MilitaryUnit defender)
    {
        throw new NotImplementedException();
    }

    public void ShowUnitWindow(MilitaryUnit unitDefinition)
    {
        throw new NotImplementedException();
    }

    public int GetUnitRecruitmentTime(MilitaryUnit unitDefinition)
    {
        throw new NotImplementedException();
    }

    public int GetUnitNumberInBuild()
    {
        throw new NotImplementedException();
    }

    public void DismistUnitBuildTask(MilitaryUnit unitDefinition)
    {
        throw new NotImplementedException();
    }

    public void DemilitarisationArmyAdd(float percent, bool temporary)
    {
        throw new NotImplementedException();
    }

    public void DemilitarisationArmyRevert(float percent)
    {
        throw new NotImplementedException();
    }

    public void ClampArmyToLimit()
    {
        throw new NotImplementedException();
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The units, each as ArmyUnit writes itself. A unit whose type the world data no longer
    /// has is left out.
    /// </summary>
    public void LoadObject(BinaryReader reader)
    {
        units.Clear();
        unitsList.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            ArmyUnit unit = new ArmyUnit();
            unit.LoadObject(reader);
            if (unit.UnitDeff == null)
            {
                continue;
            }
            // Linked after reading, so the loaded count is not charged to a player's resources
            // again (the saved resources already hold it).
            unit.Army = this;
            units[unit.UnitDeff] = unit;
            unitsList.Add(unit);
        }
    }

    public void SaveObject(BinaryWriter writer)
    {
        writer.Write(unitsList.Count);
        for (int i = 0; i < unitsList.Count; i++)
        {
            unitsList[i].SaveObject(writer);
        }
    }
}
