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

    public void LoadObject(BinaryReader reader)
    {
        throw new NotImplementedException();
    }

    public void SaveObject(BinaryWriter writer)
    {
        throw new NotImplementedException();
    }
}
