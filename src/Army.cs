using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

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

        // Recruitment time in days when the task was queued, and the days still to go.
        public int recruitmentTime;
        public int daysLeft;

        public bool IsFinished { get; set; }

        /// <summary>Progress from 0 to 1.</summary>
        public float GetProceessStage()
        {
            if (recruitmentTime <= 0)
            {
                return 1f;
            }
            return Mathf.Clamp01((float)(recruitmentTime - daysLeft) / recruitmentTime);
        }

        public int GetDayLeft()
        {
            return Mathf.Max(0, daysLeft);
        }
    }

    private const string UNITS_COUNT = "UNITS_COUNT";
    private const string TASKS_COUNT = "TASKS_COUNT";
    private const string TASK_UNIT_ID = "TASK_UNIT_ID_{0}";
    private const string TASK_NUMBER = "TASK_NUMBER_{0}";
    private const string TASK_TIME = "TASK_TIME_{0}";
    private const string TASK_DAYS_LEFT = "TASK_DAYS_LEFT_{0}";

    [NonSerialized]
    private GlobalPlayer playerOwner;

    private Dictionary<MilitaryUnit, ArmyUnit> units = new Dictionary<MilitaryUnit, ArmyUnit>();
    private List<ArmyUnit> unitsList = new List<ArmyUnit>();
    private List<BuildUnitTask> buildTasks = new List<BuildUnitTask>();

    /// <summary>
    /// One ArmyUnit, with no units, for every unit definition of the game data.
    /// </summary>
    public Army()
    {
        if (GlobalManager.Instance != null && GlobalManager.Instance.Data != null)
        {
            List<MilitaryUnit> definitions = GlobalManager.Instance.Data.units;
            for (int i = 0; i < definitions.Count; i++)
            {
                AddArmyUnit(new ArmyUnit(this, definitions[i]));
            }
        }
    }

    /// <summary>
    /// Reads the keys GetObjectData writes.
    /// </summary>
    public Army(SerializationInfo info, StreamingContext context)
    {
        int unitsCount = info.GetInt32(UNITS_COUNT);
        for (int i = 0; i < unitsCount; i++)
        {
            ArmyUnit unit = new ArmyUnit();
            unit.DeserializeMe(i, info);
            AddLoadedUnit(unit);
        }

        WorldDataProvider worldData = GlobalManager.Instance.WorldData;
        int tasksCount = info.GetInt32(TASKS_COUNT);
        for (int i = 0; i < tasksCount; i++)
        {
            string index = i.ToString();
            MilitaryUnit unitDefinition = worldData.GetUnit(info.GetString(string.Format(TASK_UNIT_ID, index)));
            int number = info.GetInt32(string.Format(TASK_NUMBER, index));
            int time = info.GetInt32(string.Format(TASK_TIME, index));
            int daysLeft = info.GetInt32(string.Format(TASK_DAYS_LEFT, index));
            AddBuildTask(unitDefinition, number, time, daysLeft);
        }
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

    /// <summary>
    /// The recruitment queue.
    /// </summary>
    public List<BuildUnitTask> BuildTasks
    {
        get { return buildTasks; }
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

    /// <summary>
    /// Adds units at home. Without IgnoreLimits only as many as the army-size limit leaves room
    /// for are added.
    /// </summary>
    public void AddUnit(MilitaryUnit unitDefinition, int number)
    {
        ArmyUnit unit = GetUnit(unitDefinition);
        if (unit == null || number <= 0)
        {
            return;
        }

        if (!ArmyPower.IgnoreLimits)
        {
            ArmyPower.CalculateValue();
            number = Mathf.Min(number, ArmyPower.TotalPowerLimit - ArmyPower.ParameterValue);
            if (number <= 0)
            {
                return;
            }
        }

        unit.Number += number;
        unit.AviableNumber += number;
        RefreshArmyValues();
    }

    /// <summary>
    /// Units lost in a theatre: they leave the total, the ones at home are untouched.
    /// </summary>
    public void KillUnits(MilitaryUnit unitDefinition, int number)
    {
        ArmyUnit unit = GetUnit(unitDefinition);
        if (unit == null)
        {
            return;
        }

        unit.Number -= number;
        RefreshArmyValues();
    }

    /// <summary>Negative sends units to a theatre, positive returns them.</summary>
    public void TheatreTransfer(MilitaryUnit unitDefinition, int number)
    {
        ArmyUnit unit = GetUnit(unitDefinition);
        if (unit == null)
        {
            return;
        }

        unit.AviableNumber += number;
        RefreshArmyValues();
    }

    public int GetUnitEffectAttack(MilitaryUnit unitDefinition)
    {
        return GetUnit(unitDefinition).TotalAttackMod;
    }

    public int GetUnitEffectVsOtherAttack(MilitaryUnit attacker, MilitaryUnit defender)
    {
        return GetUnit(attacker).GetBonusAttackMod(defender);
    }

    /// <summary>
    /// Opens the unit window on this unit type: buying queues one unit, discarding demobilises
    /// one unit at home.
    /// </summary>
    public void ShowUnitWindow(MilitaryUnit unitDefinition)
    {
        UiMilitaryUnitWindow window = UnityUiRoot.Instance.MilitaryUnitWindow;
        window.CurrUnit = GetUnit(unitDefinition);
        window.ShowWindow(() => BuyUnit(unitDefinition), () => DiscardUnit(unitDefinition));
    }

    /// <summary>
    /// The base recruitment time less the share the HDI level takes off it, never below 0.
    /// </summary>
    public int GetUnitRecruitmentTime(MilitaryUnit unitDefinition)
    {
        float ratio = GlobalManager.Instance.war.UnitRecruitmentTimeModifierToHDI.Evaluate(PlayerOwner.Economy.HDI.HdiLevel);
        int time = unitDefinition.recruitmentTime;
        time -= Mathf.RoundToInt(time * ratio);
        return Mathf.Clamp(time, 0, int.MaxValue);
    }

    public int GetUnitNumberInBuild()
    {
        int number = 0;
        for (int i = 0; i < buildTasks.Count; i++)
        {
            number += buildTasks[i].number;
        }
        return number;
    }

    public void DismistUnitBuildTask(BuildUnitTask task)
    {
        if (buildTasks.Remove(task))
        {
            task.IsFinished = true;
        }
    }

    /// <summary>
    /// A temporary loss takes the percent of the limit for war.demilitarisationDuration days; a
    /// lasting one adds to the permanent loss. Units above the new limit are then removed.
    /// </summary>
    public void DemilitarisationArmyAdd(float percent, bool temporary)
    {
        WarManager war = GlobalManager.Instance.war;
        ArmyPower.CalculateValue();
        int lose = -Mathf.RoundToInt(ArmyPower.TotalPowerLimitWithoutDemilitaryzation * percent);
        if (temporary)
        {
            ArmyPower.ArmyDemilitarisationLoseTemporary = lose;
            ArmyPower.DemilitarisationEndDay = GlobalManager.Instance.timer.GetCurentTime() + war.demilitarisationDuration;
        }
        else
        {
            ArmyPower.ArmyDemilitarisationLose += lose;
        }
        ClampArmyToLimit();
    }

    /// <summary>
    /// Gives back a lasting loss of this percent of the limit.
    /// </summary>
    public void DemilitarisationArmyRevert(float percent)
    {
        ArmyPower.CalculateValue();
        ArmyPower.ArmyDemilitarisationLose += Mathf.RoundToInt(ArmyPower.TotalPowerLimitWithoutDemilitaryzation * percent);
    }

    /// <summary>
    /// Units at home above the army-size limit are demobilised.
    /// </summary>
    public void ClampArmyToLimit()
    {
        ArmyPower.CalculateValue();
        RefreshArmyValues();
        int excess = ArmyPower.ParameterValue - ArmyPower.TotalPowerLimit;
        for (int i = 0; i < unitsList.Count && excess > 0; i++)
        {
            ArmyUnit unit = unitsList[i];
            int toRemove = Mathf.Min(excess, unit.AviableNumber);
            unit.Number -= toRemove;
            unit.AviableNumber -= toRemove;
            excess -= toRemove;
        }
        RefreshArmyValues();
    }

    /// <summary>
    /// The starting units of a country (Country.army), outside the army-size limit.
    /// </summary>
    public void AddStartingUnits(List<Country.SelectedUnit> startingUnits)
    {
        WorldDataProvider worldData = GlobalManager.Instance.WorldData;
        for (int i = 0; i < startingUnits.Count; i++)
        {
            ArmyUnit unit = GetUnit(worldData.GetUnit(startingUnits[i].unitID));
            if (unit != null)
            {
                unit.Number += startingUnits[i].number;
                unit.AviableNumber += startingUnits[i].number;
            }
        }
        ArmyPower.CalculateValue();
        RefreshArmyValues();
    }

    /// <summary>
    /// The day's step, called by the owner's daily tick: the army-size limit is recalculated (an
    /// ended temporary demilitarisation runs out) and each recruitment moves on a day; finished
    /// ones join the army.
    /// </summary>
    public void Update()
    {
        ArmyPower.CalculateValue();
        for (int i = buildTasks.Count - 1; i >= 0; i--)
        {
            BuildUnitTask task = buildTasks[i];
            task.daysLeft--;
            if (task.daysLeft <= 0)
            {
                buildTasks.RemoveAt(i);
                AddUnit(task.unitDeff, task.number);
                task.IsFinished = true;
            }
        }
    }

    /// <summary>
    /// Whether the owner can pay for one unit and the army-size limit, counting the units in
    /// recruitment, leaves room for it.
    /// </summary>
    private bool CanBuyUnit(MilitaryUnit unitDefinition)
    {
        GlobalPlayer owner = PlayerOwner;
        ArmyPower.CalculateValue();
        return owner.Militarism.IsUnitUnlocked(unitDefinition)
            && owner.Economy.Money.ParameterValue >= unitDefinition.GetRecruitmentCost(owner)
            && owner.ActionPoints.ParameterValue >= unitDefinition.recruitmentAPPrice
            && owner.Economy.NaturalResources.AvailableResources >= unitDefinition.resourcesCost
            && ArmyPower.ParameterValue + GetUnitNumberInBuild() < ArmyPower.TotalPowerLimit;
    }

    /// <summary>
    /// Pays for one unit and queues it in a task of its own, for the full recruitment time.
    /// </summary>
    public void BuyUnit(MilitaryUnit unitDefinition)
    {
        if (!CanBuyUnit(unitDefinition))
        {
            return;
        }

        GlobalPlayer owner = PlayerOwner;
        owner.Economy.Money.ParameterValue -= unitDefinition.GetRecruitmentCost(owner);
        owner.ActionPoints.ParameterValue -= unitDefinition.recruitmentAPPrice;

        int time = GetUnitRecruitmentTime(unitDefinition);
        AddBuildTask(unitDefinition, 1, time, time);
    }

    /// <summary>
    /// Demobilises one unit at home.
    /// </summary>
    private void DiscardUnit(MilitaryUnit unitDefinition)
    {
        ArmyUnit unit = GetUnit(unitDefinition);
        if (unit == null || unit.AviableNumber <= 0)
        {
            return;
        }

        unit.Number--;
        unit.AviableNumber--;
        RefreshArmyValues();
    }

    /// <summary>
    /// The army size (all units) goes into ArmyPower and the units' upkeep into ArmyCosts.
    /// </summary>
    private void RefreshArmyValues()
    {
        int size = 0;
        float upkeep = 0;
        for (int i = 0; i < unitsList.Count; i++)
        {
            size += unitsList[i].Number;
            upkeep += unitsList[i].Number * unitsList[i].UnitDeff.maintainPrice;
        }

        if (ArmyPower != null)
        {
            ArmyPower.ParameterValue = size;
        }
        if (ArmyCosts != null)
        {
            ArmyCosts.ParameterValue = upkeep;
        }
    }

    private void AddArmyUnit(ArmyUnit unit)
    {
        units[unit.UnitDeff] = unit;
        unitsList.Add(unit);
    }

    /// <summary>
    /// A loaded unit whose definition is no longer in the game data is dropped.
    /// </summary>
    private void AddLoadedUnit(ArmyUnit unit)
    {
        if (unit.UnitDeff == null)
        {
            return;
        }
        unit.Army = this;
        ArmyUnit existing = GetUnit(unit.UnitDeff);
        if (existing != null)
        {
            unitsList.Remove(existing);
        }
        AddArmyUnit(unit);
    }

    private BuildUnitTask AddBuildTask(MilitaryUnit unitDefinition, int number, int time, int daysLeft)
    {
        if (unitDefinition == null)
        {
            return null;
        }
        BuildUnitTask task = new BuildUnitTask();
        task.unitDeff = unitDefinition;
        task.number = number;
        task.recruitmentTime = time;
        task.daysLeft = daysLeft;
        SetupBuildProgram(task);
        buildTasks.Add(task);
        return task;
    }

    /// <summary>
    /// The program the refund popup shows: the unit's name, what the task's units cost and the
    /// recruitment time.
    /// </summary>
    private void SetupBuildProgram(BuildUnitTask task)
    {
        if (task.buildProgram == null)
        {
            task.buildProgram = new Program();
        }
        task.buildProgram.Name = task.unitDeff.interialName;
        task.buildProgram.InplementationMoney = task.unitDeff.recruitmentMoney * task.number;
        task.buildProgram.InplementationAP = task.unitDeff.recruitmentAPPrice * task.number;
        task.buildProgram.InplementationTime = task.recruitmentTime;
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(UNITS_COUNT, unitsList.Count);
        for (int i = 0; i < unitsList.Count; i++)
        {
            unitsList[i].SerializeMe(i, info);
        }

        info.AddValue(TASKS_COUNT, buildTasks.Count);
        for (int i = 0; i < buildTasks.Count; i++)
        {
            string index = i.ToString();
            info.AddValue(string.Format(TASK_UNIT_ID, index), buildTasks[i].unitDeff.id);
            info.AddValue(string.Format(TASK_NUMBER, index), buildTasks[i].number);
            info.AddValue(string.Format(TASK_TIME, index), buildTasks[i].recruitmentTime);
            info.AddValue(string.Format(TASK_DAYS_LEFT, index), buildTasks[i].daysLeft);
        }
    }

    /// <summary>
    /// Order must match SaveObject: the units, then the recruitment tasks.
    /// </summary>
    public void LoadObject(BinaryReader reader)
    {
        int unitsCount = reader.ReadInt32();
        for (int i = 0; i < unitsCount; i++)
        {
            ArmyUnit unit = new ArmyUnit();
            unit.LoadObject(reader);
            AddLoadedUnit(unit);
        }

        buildTasks.Clear();
        WorldDataProvider worldData = GlobalManager.Instance.WorldData;
        int tasksCount = reader.ReadInt32();
        for (int i = 0; i < tasksCount; i++)
        {
            MilitaryUnit unitDefinition = worldData.GetUnit(reader.ReadString());
            int number = reader.ReadInt32();
            int time = reader.ReadInt32();
            int daysLeft = reader.ReadInt32();
            AddBuildTask(unitDefinition, number, time, daysLeft);
        }
        RefreshArmyValues();
    }

    public void SaveObject(BinaryWriter writer)
    {
        writer.Write(unitsList.Count);
        for (int i = 0; i < unitsList.Count; i++)
        {
            unitsList[i].SaveObject(writer);
        }

        writer.Write(buildTasks.Count);
        for (int i = 0; i < buildTasks.Count; i++)
        {
            writer.Write(buildTasks[i].unitDeff.id);
            writer.Write(buildTasks[i].number);
            writer.Write(buildTasks[i].recruitmentTime);
            writer.Write(buildTasks[i].daysLeft);
        }
    }
}
