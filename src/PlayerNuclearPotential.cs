/*
 * Tracks one player's nuclear arsenal: the warhead count and the maintenance and resource costs
 * derived from it, queued warhead builds, the single nuclear attack being prepared, and the
 * cooldown after an attack. Activation depends on the required projects listed by the shared
 * warheads manager. InitializeNuclearPotential subscribes to the owner's project changes, and
 * OnProjectChange keeps the missing list and the active flag in step, wiping warheads and tasks
 * when a project drops out. HandleBuildingTasks is the per-tick driver that advances builds, then
 * either the cooldown or the preparation. State reaches other code through events and is saved by
 * key-based and binary serialization in matching order.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class PlayerNuclearPotential : BaseParameter
{
    /// <summary>
    /// Keys shared by the SerializationInfo constructor and GetObjectData; both sides must use the
    /// same key for each value.
    /// </summary>
    private const string WARHEADS_NUMBER = "WARHEADS_NUMBER";
    private const string BASE_MAINTENANCE_COST = "BASE_MAINTENANCE_COST";
    private const string LAST_TIME_WHEN_ATTACKED = "LAST_TIME_WHEN_ATTACKED";
    private const string MAINTENANCE_COST_MODIFIER = "MAINTENANCE_COST_MODIFIER";
    private const string NGO_MAINTENANCE_COST_MODIFIER = "NGO_MAINTENANCE_COST_MODIFIER";
    private const string WARHEADS_RESOURCES_COST = "WARHEADS_RESOURCES_COST";
    private const string ATTACK_PROBABILITY_MODIFIER = "ATTACK_PROBABILITY_MODIFIER";
    private const string DEFENCE_PROBABILITY_MODIFIER = "DEFENCE_PROBABILITY_MODIFIER";
    private const string CURRENT_ATTACK_COOLDOWN = "CURRENT_ATTACK_COOLDOWN";

    private const string IS_NUCLEAR_POTENTIAL_ACTIVE = "IS_NUCLEAR_POTENTIAL_ACTIVE";
    private const string BUILDING_TASKS_COUNT = "BUILDING_TASKS_COUNT";
    private const string WARHEAD_TASK = "WARHEAD_TASK_{0}";

    /// <summary>
    /// Program names that DeactivateNuclearPotentialWithProjects assigns, one after another, to the
    /// owner's DeactivateProject.
    /// </summary>
    private const string MAD_PROJECT = "MAD";
    private const string ATOM_BOMB_PROJECT = "atom bomb";
    private const string ATOM_BOMB_THEORY_PROJECT = "Atom Bomb theory";

    /// <summary>
    /// Unity-serialized backing fields; the properties below wrap them, and several setters have
    /// side effects that writing the raw field skips.
    /// </summary>
    [SerializeField]
    private int warheadsNumber;
    [SerializeField]
    private int costPerWarhead;
    [SerializeField]
    private int warheadsMaintenanceCost;
    [SerializeField]
    private float attackProbabilityModifier;
    [SerializeField]
    private float defenceProbabilityModifier;

    /// <summary>
    /// Stored, project-based activation state; the public IsNuclearPotentialActive masks it with
    /// deactivateNuclearPotential.
    /// </summary>
    private bool isNuclearPotentialActive;
    private int warheadsResourcesCost;
    private bool deactivateNuclearPotential;
    /// <summary>
    /// Starts at -1; this class only stores, saves and copies the value and never uses it in its
    /// own logic.
    /// </summary>
    private int lastTimeWhenAttacked = -1;

    #region Properties

    /// <summary>
    /// Each event is checked for null before it is raised, so having no subscribers is fine.
    /// </summary>
    public event Action<WarheadBuildingTask> OnNewTaskAdded;
    public event Action<WarheadBuildingTask> OnTaskRemoved;
    public event Action<bool> OnNuclearPotentialStateChange;
    public event Action<int, float> OnCooldownChanged;
    public event Action<NuclearAttackBase, float> OnNuclearPreparationProgressChanged;
    public event Action<int> OnWarheadsNumberChanged;

    public int WarheadsNumber
    {
        get
        {
            return warheadsNumber;
        }
        // Every change to the count also moves the base maintenance cost and the reserved
        // resources by the same difference, so warheads must change through this setter and not
        // the field. Example: going from 5 to 8 warheads with SingleWarheadMaintenanceCost 4 and
        // ResourcesPerWarhead 10 adds 12 to the base cost input and 30 to WarheadsResourcesCost; a
        // negative difference subtracts instead.
        private set {
            int difference = value - warheadsNumber;
            warheadsNumber = value;

            BaseWarheadsMaintenanceCost +=  SingleWarheadMaintenanceCost * difference;
            AddWarheadsResourcesCost(difference);

            if (OnWarheadsNumberChanged != null)
            {
                OnWarheadsNumberChanged(warheadsNumber);
            }
        }
    }

    public int BaseWarheadsMaintenanceCost
    {
        get
        {
            return warheadsMaintenanceCost;
        }

        // The value goes through SetModifierValue with the cached BaseMaintenanceModifier, so the
        // stored cost is whatever that call returns, and the modifier must already have been set
        // by OnAfterModifiersCreated.
        private set {
            warheadsMaintenanceCost = SetModifierValue(value, BaseMaintenanceModifier);
        }
    }

    public int WarheadsMaintenanceCost
    {
        get
        {
            // The two modifiers are fractions added on top of the base, not multipliers. Example:
            // base 100, modifier 0.1 and NGO modifier 0.05 give RoundToInt(15) = 15, so the result
            // is 115; negative modifiers lower it. The empty private setter ignores assignments.
            int percentValue = Mathf.RoundToInt(BaseWarheadsMaintenanceCost * (WarheadsMaintenanceCostModifier + NgoWarheadsMaintenanceCostModifier));
            return BaseWarheadsMaintenanceCost + percentValue;
        }
        private set {}
    }

    public int LastTimeWhenAttacked { 
        get
        {
            return lastTimeWhenAttacked;
        }
        set {
            lastTimeWhenAttacked = value;
        }
    }

    public float WarheadsMaintenanceCostModifier { get; set; }
    public float NgoWarheadsMaintenanceCostModifier { get; set; }

    public int WarheadsResourcesCost
    {
        get
        {
            return warheadsResourcesCost;
        }
        private set {
            warheadsResourcesCost = value; 
        }
    }

    /// <summary>
    /// Effect hook: assigning adds the value to the current environment's damage. The getter always
    /// reports 0, so nothing is stored here.
    /// </summary>
    public float AddEnvironmentDamage
    {
        private get { return 0.0f; }
        set
        {
            GlobalManager.Instance.CurrentEnvironment.CurrentEnvironmentDamage += value;
        }
    }

    public float AttackProbabilityModifier
    { 
        get
        {
            return attackProbabilityModifier;
        }
        set
        {
            attackProbabilityModifier = value;
        }
    }

    public float DefenceProbabilityModifier
    {
        get
        {
            return defenceProbabilityModifier;
        }
        set
        {
            defenceProbabilityModifier = value;
        }
    }

    /// <summary>
    /// Per-warhead figures copied from the warheads manager in the mapping constructor; they stay 0
    /// if GlobalManager.Instance was null at construction.
    /// </summary>
    public int SingleWarheadMaintenanceCost { get; private set; }
    public int CostToBuildSingleWarhead { get; private set; }
    public int ResourcesPerWarhead { get; private set; }
    public int TimeToBuildWarhead { get; private set; }
    public NuclearWarheadsManager NuclearManager { get; private set; }
    
    /// <summary>
    /// Queued builds; HandleBuildingTasks and OnProjectChange remove entries by index while walking
    /// the list backwards.
    /// </summary>
    public List<WarheadBuildingTask> BuildingTasks { get; private set; }
   
    /// <summary>
    /// Days of cooldown left after an attack; set by SetPotentialOnCooldown and lowered by one per
    /// HandleBuildingTasks call while active.
    /// </summary>
    public int CurrentAttackCooldown { get; private set; }
    
    int CooldownPerAttack { get; set; }
    ParameterModifier BaseMaintenanceModifier { get; set; }
    public NuclearAttackBase CurrentNuclearAttackPreparation { get; private set; }
    /// <summary>
    /// Holds one NuclearAttackOpponent per war so conditions and attack lists persist between
    /// calls. It is created only in the mapping constructor when GlobalManager.Instance exists.
    /// </summary>
    Dictionary<War, NuclearAttackOpponent> WarsDictionary { get; set; }

    public bool IsNuclearPotentialActive
    {
        get { 
            // A deactivation effect overrides the project-based state without changing it, so
            // clearing the effect restores the earlier value.
            if (DeactivateNuclearPotential)
            {
                return false;
            }

            return isNuclearPotentialActive;
        }
        // Every assignment, even of an unchanged value, registers the owner with the warheads
        // manager for a state update when a manager exists. It then raises
        // OnNuclearPotentialStateChange with the masked value.
        private set {
            isNuclearPotentialActive = value;
            if (NuclearManager != null)
            {
                NuclearManager.PlayersWithStateChange.Add(Owner);
                NuclearManager.UpdatePlayersState();
            }
            NotifyStateChange();
        }
    }

    /// <summary>
    /// Required projects that the owner has but that are not active; activation needs this list to
    /// be empty.
    /// </summary>
    public List<Project> MissingProjects
    {
        get
        {
            return missingProject;
        }
    }
    List<Project> missingProject = new List<Project>();

    #endregion

    /// <summary>
    /// Both overrides return the same enum, whose single member indexes the base maintenance
    /// modifier.
    /// </summary>
    public override Type ParameterFields
    {
        get
        {
            return typeof(NuclearPotentialFields);
        }
    }
    public override Type ModifierTypes
    {
        get
        {
            return typeof(NuclearPotentialFields);
        }
    }

    //EFFECTS
    public float AddNuclearWarheadsPercent
    {
        private get { return 0.0f; }
        // Effect hook: grows or shrinks the warhead count by a fraction of itself, going through
        // the WarheadsNumber setter so costs follow. Example: 20 warheads and 0.25 add 5, giving
        // 25; -0.5 removes 10.
        set
        {
            int added = Mathf.RoundToInt(WarheadsNumber * value);
            WarheadsNumber += added;
        }
    }

    public bool DeactivateNuclearPotential
    {
        get { return deactivateNuclearPotential; }
        set
        {
            deactivateNuclearPotential = value;
            // Reassigns the stored state to itself so the property setter reruns the manager
            // update and state notification under the new mask.
            IsNuclearPotentialActive = isNuclearPotentialActive;
        }
    }

    public bool DeactivateNuclearPotentialWithProjects
    {
        get { return false; }
        set
        {
            // Effect hook with no stored value; the getter always returns false. Nothing happens
            // when the owner has no programs.
            PlayerPrograms programs = Owner.Programs;
            if (programs != null)
            {
                programs.DeactivateProject = MAD_PROJECT;
                programs.DeactivateProject = ATOM_BOMB_PROJECT;
                programs.DeactivateProject = ATOM_BOMB_THEORY_PROJECT;
                // Zeroing through the setter also subtracts the matching maintenance cost and
                // reserved resources.
                WarheadsNumber = 0; //deactivate warheads on deactivating project
            }
        }
    }

    #region Serialization

    public PlayerNuclearPotential()
    {
    }

    /// <summary>
    /// Builds the runtime instance. The manager-derived constants, WarsDictionary and
    /// CooldownPerAttack are filled only when GlobalManager.Instance exists; otherwise they keep
    /// their default values.
    /// </summary>
    public PlayerNuclearPotential(ParameterProvider.ParameterMappingType propertyMapping, GlobalPlayer owner)
        : base(propertyMapping, owner)
    {
        BuildingTasks = new List<WarheadBuildingTask>();

        //this is empty only during deserialization!
        if (GlobalManager.Instance != null)
        {
            NuclearManager = GlobalManager.Instance.WarheadsManager;

            SingleWarheadMaintenanceCost = NuclearManager.MoneyMaintenancePerWarhead;
            ResourcesPerWarhead = NuclearManager.ResourcesPerWarhead;
            CostToBuildSingleWarhead = NuclearManager.MoneyToBuildWarhead;
            TimeToBuildWarhead = NuclearManager.TimeToBuildWarhead;

            WarsDictionary = new Dictionary<War, NuclearAttackOpponent>();
            CooldownPerAttack = NuclearManager.CooldownBetweenAttacks;
        }
    }

    /// <summary>
    /// Restores saved state by key. NuclearManager is not set on this path, so the
    /// IsNuclearPotentialActive setter only raises the state event.
    /// </summary>
    public PlayerNuclearPotential(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        IsNuclearPotentialActive = info.GetBoolean(IS_NUCLEAR_POTENTIAL_ACTIVE);
        WarheadsNumber = (int)info.GetValue(WARHEADS_NUMBER, typeof(int));
        // Read after WarheadsNumber so the saved base cost, and the resources cost below, replace
        // whatever the WarheadsNumber setter added.
        BaseWarheadsMaintenanceCost = (int)info.GetValue(BASE_MAINTENANCE_COST, typeof(int));
        LastTimeWhenAttacked = (int)info.GetValue(LAST_TIME_WHEN_ATTACKED, typeof(int));
        WarheadsMaintenanceCostModifier = info.GetSingle(MAINTENANCE_COST_MODIFIER);
        WarheadsResourcesCost = (int)info.GetValue(WARHEADS_RESOURCES_COST, typeof(int));
        AttackProbabilityModifier = info.GetSingle(ATTACK_PROBABILITY_MODIFIER);
        DefenceProbabilityModifier = info.GetSingle(DEFENCE_PROBABILITY_MODIFIER);
        CurrentAttackCooldown = (int)info.GetValue(CURRENT_ATTACK_COOLDOWN, typeof(int));
        int buildingTasksCount = (int)info.GetValue(BUILDING_TASKS_COUNT, typeof(int));

        // Task values use index-suffixed keys, so the count is read first and tasks are restored
        // in the same index order that GetObjectData wrote.
        BuildingTasks = new List<WarheadBuildingTask>();
        for (int i = 0; i < buildingTasksCount; i++)
        {
            WarheadBuildingTask warheadBuildingTask = new WarheadBuildingTask();
            warheadBuildingTask.DeserializeMe(i, info);
            BuildingTasks.Add(warheadBuildingTask);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);

        info.AddValue(WARHEADS_NUMBER, WarheadsNumber);
        info.AddValue(BASE_MAINTENANCE_COST, BaseWarheadsMaintenanceCost);
        info.AddValue(LAST_TIME_WHEN_ATTACKED, LastTimeWhenAttacked);
        info.AddValue(MAINTENANCE_COST_MODIFIER, WarheadsMaintenanceCostModifier);
        info.AddValue(WARHEADS_RESOURCES_COST, WarheadsResourcesCost);
        info.AddValue(ATTACK_PROBABILITY_MODIFIER, AttackProbabilityModifier);
        info.AddValue(DEFENCE_PROBABILITY_MODIFIER, DefenceProbabilityModifier);
        info.AddValue(CURRENT_ATTACK_COOLDOWN, CurrentAttackCooldown);

        // Stores the masked value, so a potential disabled by DeactivateNuclearPotential is saved
        // as inactive; the deactivation flag itself is not saved.
        info.AddValue(IS_NUCLEAR_POTENTIAL_ACTIVE, IsNuclearPotentialActive);
        int count = BuildingTasks.Count;
        info.AddValue(BUILDING_TASKS_COUNT, count);
        for (int i = 0; i < count; i++)
        {
            var warheadBuildingTask = BuildingTasks[i];
            warheadBuildingTask.SerializeMe(i, info);
        }
    }

    /// <summary>
    /// Reads fields in exactly the order SaveObject writes them; changing one side without the
    /// other shifts every later value.
    /// </summary>
    internal override void LoadObject(BinaryReader reader)
    {
        base.LoadObject(reader);
        WarheadsNumber = reader.ReadInt32();
        // As in the key-based constructor, the saved base cost and resources cost are assigned
        // after WarheadsNumber so they replace the setter's adjustments.
        BaseWarheadsMaintenanceCost = reader.ReadInt32();
        LastTimeWhenAttacked = reader.ReadInt32();
        WarheadsMaintenanceCostModifier = reader.ReadSingle();
        WarheadsResourcesCost = reader.ReadInt32();
        AttackProbabilityModifier = reader.ReadSingle();
        DefenceProbabilityModifier = reader.ReadSingle();
        CurrentAttackCooldown = reader.ReadInt32();
        IsNuclearPotentialActive = reader.ReadBoolean();
        int buildingTasksCount = reader.ReadInt32();

        BuildingTasks = new List<WarheadBuildingTask>();
        for (int i = 0; i < buildingTasksCount; i++)
        {
            WarheadBuildingTask warheadBuildingTask = new WarheadBuildingTask();
            warheadBuildingTask.LoadObject(reader);
            BuildingTasks.Add(warheadBuildingTask);
        }
    }

    internal override void SaveObject(BinaryWriter writer)
    {
        base.SaveObject(writer);
        writer.Write(WarheadsNumber);
        writer.Write(BaseWarheadsMaintenanceCost);
        writer.Write(LastTimeWhenAttacked);
        writer.Write(WarheadsMaintenanceCostModifier);
        writer.Write(WarheadsResourcesCost);
        writer.Write(AttackProbabilityModifier);
        writer.Write(DefenceProbabilityModifier);
        writer.Write(CurrentAttackCooldown);
        writer.Write(IsNuclearPotentialActive);

        int count = BuildingTasks.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            var warheadBuildingTask = BuildingTasks[i];
            warheadBuildingTask.SaveObject(writer);
        }
    }

    /// <summary>
    /// Copies another player definition's state into this one and rebuilds the task list,
    /// announcing each copied task as if it were newly added.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);

        PlayerNuclearPotential source = playerSource.NuclearPotential;
        // Takes the source's project-based state, unmasked by any deactivation; the setter reruns
        // the manager update and notification.
        IsNuclearPotentialActive = source.isNuclearPotentialActive;
        // The WarheadsNumber setter adjusts costs here too, but the next assignment and the
        // resources cost assignment overwrite them with the source's values.
        WarheadsNumber = source.WarheadsNumber;
        BaseWarheadsMaintenanceCost = source.BaseWarheadsMaintenanceCost;
        LastTimeWhenAttacked = source.LastTimeWhenAttacked;
        WarheadsMaintenanceCostModifier = source.WarheadsMaintenanceCostModifier;
        WarheadsResourcesCost = source.WarheadsResourcesCost;
        CurrentAttackCooldown = source.CurrentAttackCooldown;

        if (BuildingTasks != null)
        {
            BuildingTasks.Clear();
        }
        else
        {
            BuildingTasks = new List<WarheadBuildingTask>();
        }

        for (int i = 0; i < source.BuildingTasks.Count; i++)
        {
            if (source.BuildingTasks[i] != null)
            {
                // A fresh task for this owner is built from the source's values. The constructor
                // clamps the building time to be non-negative and the days left to the range from
                // 0 to that time.
                WarheadBuildingTask newTask = new WarheadBuildingTask(Owner, source.BuildingTasks[i].BuildingTime, source.BuildingTasks[i].DaysLeft,
                                                                      source.BuildingTasks[i].Amount, source.BuildingTasks[i].CancelNow);
                BuildingTasks.Add(newTask);

                if (OnNewTaskAdded != null)
                {
                    OnNewTaskAdded(newTask);
                }

                // Only human players get a notification.
                if (Owner.IsHumanPlayer)
                {
                    GlobalManager.Instance.notificationCenter.PushNotification(new WarheadNotification(newTask));
                }
            }
        }

        // Final notifications push the current preparation, cooldown and state to listeners after
        // the copy.
        NotifyAttackPreparationChanged();
        NotifyCooldowns();
        NotifyStateChange();
    }

    #endregion

    /// <summary>
    /// Replays OnProjectChange for each required project the owner has, so MissingProjects and the
    /// active flag are recomputed from current project states; projects that are not found are
    /// skipped.
    /// </summary>
    public void RefreshUnlockedProject()
    {
        PlayerPrograms programs = Owner.Programs;
        List<string> requiredProjects = NuclearManager.RequiredProjects;
        for (int i = 0; i < requiredProjects.Count; i++)
        {
            Project project = programs.GetProject(requiredProjects[i]);
            if (project != null)
            {
                OnProjectChange(project);
            }
        }
    }

    /// <summary>
    /// Undoes the subscription made in InitializeNuclearPotential.
    /// </summary>
    public void Dispose()
    {
        if (Owner.Programs != null)
        {
            Owner.Programs.OnProjectChange -= OnProjectChange;
        }
    }

    /// <summary>
    /// Per-tick update. While inactive nothing advances, so tasks, cooldown and preparation are
    /// frozen rather than lost.
    /// </summary>
    public void HandleBuildingTasks()
    {
        if (!IsNuclearPotentialActive)
        {
            return;
        }

        // Walking backwards lets RemoveAt run without skipping the next task. Each task counts
        // down first, then cancellation is checked before completion, so a cancelled task never
        // delivers warheads.
        for (int i = BuildingTasks.Count - 1; i >= 0; i--)
        {
            WarheadBuildingTask task = BuildingTasks[i];
            task.ContinueBuilding();
            if (task.CancelNow)
            {
                RemoveBuildingTaskFromList(task, i);
            }
            else if (task.IsDone)
            {
                // Removing the task releases its reserved resources, and adding the warheads
                // reserves them again through the setter. Example with ResourcesPerWarhead 10 and
                // a 3-warhead task: -30 then +30, so the 30 reserved in BuildWarheads stays
                // reserved.
                RemoveBuildingTaskFromList(task, i);
                WarheadsNumber += task.Amount;
            }
        }

        // Cooldown and preparation are exclusive within a tick: the preparation only advances once
        // the cooldown has reached 0.
        if (CurrentAttackCooldown > 0)
        {
            HandleCooldown();
        }
        else if (CurrentNuclearAttackPreparation != null)
        {
            HandlePreparation();
        }
    }

    /// <summary>
    /// True only when active, off cooldown and not already preparing an attack.
    /// </summary>
    public bool IsNuclearAttackAvailableToUse()
    {
        return IsNuclearPotentialActive && CurrentAttackCooldown <= 0 && CurrentNuclearAttackPreparation == null;
    }

    /// <summary>
    /// Queues a build of up to amount warheads, limited by available natural resources. It charges
    /// money up front and reserves resources for the queued amount.
    /// </summary>
    public void BuildWarheads(int amount)
    {
        if (!IsNuclearPotentialActive)
        {
            return;
        }

        int naturalResourcesResource = Owner.Economy.NaturalResources.AvailableResources;
        // Example: 95 resources with ResourcesPerWarhead 10 allow 9 warheads, so a request for 12
        // becomes 9. A negative request becomes 0, and then nothing happens.
        int resourcesAmount = naturalResourcesResource / ResourcesPerWarhead;
        int clampedAmount = Mathf.Clamp(amount, 0, resourcesAmount);

        if (clampedAmount > 0)
        {
            // The task starts with the full build time as its days left, so its progress is 0.
            WarheadBuildingTask newBuildingTask = new WarheadBuildingTask(Owner, TimeToBuildWarhead, TimeToBuildWarhead, clampedAmount);

            Owner.Economy.Money.ParameterValue -= clampedAmount * CostToBuildSingleWarhead;
            BuildingTasks.Add(newBuildingTask);
            AddWarheadsResourcesCost(clampedAmount);

            if (OnNewTaskAdded != null)
            {
                OnNewTaskAdded(newBuildingTask);
            }

            if (Owner && Owner.IsHumanPlayer)
            {
                GlobalManager.Instance.notificationCenter.PushNotification(new WarheadNotification(newBuildingTask));
            }
        }
    }

    /// <summary>
    /// Removes up to number warheads; the clamp keeps the count from going below zero, and zero or
    /// negative requests do nothing.
    /// </summary>
    public void RemoveWarheads(int number)
    {
        if (!IsNuclearPotentialActive)
        {
            return;
        }

        if (number > 0)
        {
            int clampedNumber = Mathf.Clamp(number, 0, WarheadsNumber);
            WarheadsNumber -= clampedNumber;
        }
    }

    /// <summary>
    /// Returns the stored opponent for a running war, creating it on first request only when the
    /// owner takes part. Finished, internal and terror wars, and wars whose theatre has not
    /// started, give null.
    /// </summary>
    public NuclearAttackOpponent GetNuclearOpponent(War playerWar)
    {
        if (playerWar == null || playerWar.TheatreFinish || playerWar.IsInternalWar || playerWar.IsTerrorWar)
        {
            return null;
        }

        if (playerWar.Theatre == null || playerWar.Theatre.TheatreState != TheatreOfWar.State.WasStarted)
        {
            return null;
        }

        NuclearAttackOpponent opponent = null;
        if (!WarsDictionary.TryGetValue(playerWar, out opponent))
        {
            // A war the owner is not in returns null and is not stored, so it is checked again on
            // the next call.
            if (playerWar.CountryParticipateInThisWar(Owner))
            {
                List<NuclearAttackBase> attacks = CreateAvailableAttacks(playerWar);
                opponent = new NuclearAttackOpponent(Owner, playerWar, NuclearManager.ConditionsList, attacks);
                WarsDictionary.Add(playerWar, opponent);
            }
        }

        return opponent;
    }
    public void UpdateConditions()
    {
        foreach (NuclearAttackOpponent opponent in WarsDictionary.Values)
        {
            opponent.RecalculateConditions();
        }
    }

    /// <summary>
    /// Returns the war's attack list, creating and storing an opponent on the first call. Unlike
    /// GetNuclearOpponent, it does not check the war's state or the owner's participation.
    /// </summary>
    public List<NuclearAttackBase> GetAvailableAttacks(War playerWar)
    {
        List<NuclearAttackBase> attacks;
        NuclearAttackOpponent oponent;
        if (!WarsDictionary.TryGetValue(playerWar, out oponent))
        {
            attacks = CreateAvailableAttacks(playerWar);
            NuclearAttackOpponent newOpponent = new NuclearAttackOpponent(Owner, playerWar, NuclearManager.ConditionsList, attacks);
            WarsDictionary.Add(playerWar, newOpponent);
        }
        else
        {
            attacks = oponent.AvailableAttacks;
        }

        return attacks;
    }

    /// <summary>
    /// Only one preparation runs at a time. The request is ignored while inactive, while another
    /// preparation is running, when the attack lacks a target or a war, or when its war's theatre
    /// is finished.
    /// </summary>
    public void SetAttackPreparation(NuclearAttackBase newAttack)
    {
        if (!IsNuclearPotentialActive || CurrentNuclearAttackPreparation != null || newAttack.TargetPlayer == null || newAttack.CurrentWar == null || newAttack.CurrentWar.TheatreFinish)
        {
            return;
        }

        LoadAttackPreparation(newAttack);
    }

    /// <summary>
    /// Sets the preparation without any checks, then calls the attack's HandlePreparation once and
    /// notifies listeners, so progress shows at once.
    /// </summary>
    public void LoadAttackPreparation(NuclearAttackBase attack)
    {
        CurrentNuclearAttackPreparation = attack;
        HandlePreparation();
        NotifyAttackPreparationChanged();
    }

    /// <summary>
    /// Clears the preparation when its target is forTarget itself or any player in forTarget's
    /// PlayersInBlock; otherwise the preparation keeps running.
    /// </summary>
    public void ClearAttackPreparation(GlobalPlayer forTarget)
    {
        if (CurrentNuclearAttackPreparation == null)
        {
            return;
        }

        GlobalPlayer player = CurrentNuclearAttackPreparation.TargetPlayer;
        if (player == forTarget)
        {
            ClearAttackPreparation();
            return;
        }

        for (int i = 0; i < forTarget.PlayersInBlock.Count; i++)
        {
            if (forTarget.PlayersInBlock[i] == player)
            {
                ClearAttackPreparation();
                return;
            }
        }
    }

    public void ClearAttackPreparation()
    {
        CurrentNuclearAttackPreparation = null;
        NotifyAttackPreparationChanged();
    }

    /// <summary>
    /// Starts the full cooldown, which HandleBuildingTasks lowers by one per call. The call is
    /// ignored while inactive.
    /// </summary>
    public void SetPotentialOnCooldown()
    {
        if (!IsNuclearPotentialActive)
        {
            return;
        }

        CurrentAttackCooldown = CooldownPerAttack;
        NotifyCooldowns();
    }

    /// <summary>
    /// Must run once after construction with a manager. It subscribes to project changes, marks
    /// required projects that exist but are inactive as missing, sets the active state, and then
    /// sets the starting warheads.
    /// </summary>
    public void InitializeNuclearPotential()
    {
        List<string> requiredProjects = NuclearManager.RequiredProjects;
        PlayerPrograms programs = Owner.Programs;
        programs.OnProjectChange += OnProjectChange;

        for (int i = 0; i < requiredProjects.Count; i++)
        {
            Project project = programs.GetProject(requiredProjects[i]);
            // A required project the owner does not have is not counted as missing.
            if (project != null && !project.IsProjectActive)
            {
                MissingProjects.Add(project);
            }
        }

        IsNuclearPotentialActive = MissingProjects.Count == 0;

        Country myCountry = Owner.Country;
        // Country settings replace the scenario's starting warheads when overwritePointsSettings
        // is set; going through the setter also adjusts the maintenance and resources costs.
        int warheads = myCountry.overwritePointsSettings ? myCountry.warheadsOnStartup : GlobalManager.Instance.Scenario.startingWarheads;
        WarheadsNumber = warheads;
    }

    /// <summary>
    /// Matches by project name against the manager's list.
    /// </summary>
    public bool IsProjectRequired(Project currentProject)
    {
        List<string> requiredProjects = NuclearManager.RequiredProjects;
        return requiredProjects.Contains(currentProject.Name);
    }

    public List<WarheadBuildingTask> GetBuildingTasks() { return BuildingTasks; }
    /// <summary>
    /// Re-sends the preparation and cooldown to listeners, for use after a load.
    /// </summary>
    public void NotifyAfterLoad()
    {
        NotifyAttackPreparationChanged();
        NotifyCooldowns();
    }

    void NotifyStateChange()
    {
        if (OnNuclearPotentialStateChange != null)
        {
            OnNuclearPotentialStateChange(IsNuclearPotentialActive);
        }
    }

    /// <summary>
    /// Reacts only to required projects. An inactive one is added to MissingProjects once, an
    /// active one is removed, and the active flag is recomputed.
    /// </summary>
    void OnProjectChange(Project currentProject)
    {
        List<string> requiredProjects = NuclearManager.RequiredProjects;
        bool isRequired = requiredProjects.Contains(currentProject.Name);
        if (!isRequired)
        {
            return;
        }

        if (!currentProject.IsProjectActive)
        {
            if (!MissingProjects.Contains(currentProject))
            {
                MissingProjects.Add(currentProject);
            }
        }
        else
        {
            MissingProjects.Remove(currentProject);
        }
        IsNuclearPotentialActive = MissingProjects.Count == 0;

        // Losing a required project cancels every queued task, releasing its resources, and zeroes
        // the warheads, which also removes their maintenance and reserved resources.
        if (!IsNuclearPotentialActive)
        {
            //not complete projects selected - remove all warheads and cancel all tasks
            for (int i = BuildingTasks.Count - 1; i >= 0; i--)
            {
                WarheadBuildingTask buildingTask = BuildingTasks[i];
                RemoveBuildingTaskFromList(buildingTask, i);
            }

            WarheadsNumber = 0;
        }
    }

    /// <summary>
    /// Calls the attack's own preparation step and reports the new progress; it does nothing when
    /// no attack is being prepared.
    /// </summary>
    void HandlePreparation()
    {
        if (CurrentNuclearAttackPreparation != null)
        {
            CurrentNuclearAttackPreparation.HandlePreparation();
            NotifyAttackPreparationChanged();
        }
    }

    /// <summary>
    /// A negative count releases reserved resources, as RemoveBuildingTaskFromList does.
    /// </summary>
    void AddWarheadsResourcesCost(int numberOfWarheads)
    {
        int addingCost = numberOfWarheads * ResourcesPerWarhead;
        WarheadsResourcesCost += addingCost;
    }

    /// <summary>
    /// There is no lower bound here; HandleBuildingTasks only calls this while the cooldown is
    /// above 0.
    /// </summary>
    void HandleCooldown()
    {
        CurrentAttackCooldown--;
        NotifyCooldowns();
    }

    void NotifyCooldowns()
    {
        if (OnCooldownChanged != null)
        {
            // Sends the days left and the fraction left. Example: CooldownPerAttack 30 and 12 days
            // left give 12 and 0.4.
            OnCooldownChanged(CurrentAttackCooldown, (float)CurrentAttackCooldown / CooldownPerAttack);
        }
    }

    /// <summary>
    /// Sends null and 0 when nothing is being prepared; otherwise it sends the attack and
    /// DaysToActivation divided by PreparationTime as a float.
    /// </summary>
    void NotifyAttackPreparationChanged()
    {
        if (OnNuclearPreparationProgressChanged != null)
        {
            if (CurrentNuclearAttackPreparation == null)
            {
                OnNuclearPreparationProgressChanged(null, 0.0f);
            }
            else
            {
                OnNuclearPreparationProgressChanged(CurrentNuclearAttackPreparation,
                    (float)CurrentNuclearAttackPreparation.DaysToActivation / CurrentNuclearAttackPreparation.PreparationTime);
            }

        }
    }

    /// <summary>
    /// Copies the manager's attack templates for this owner and binds each copy to this war, with
    /// the owner as attacker and the other side's leader as target.
    /// </summary>
    List<NuclearAttackBase> CreateAvailableAttacks(War playerWar)
    {
        // The target is the defenders' leader when the owner leads the attackers, otherwise the
        // attackers' leader.
        GlobalPlayer oponent = (playerWar.AttackersLider == Owner) ? playerWar.DefendersLider : playerWar.AttackersLider;
        List<NuclearAttackBase> attacks = NuclearManager.GetNuclearAttacksCopy(Owner);
        for (int i = 0; i < attacks.Count; i++)
        {
            attacks[i].AttackerPlayer = Owner;
            attacks[i].CurrentWar = playerWar;
            attacks[i].TargetPlayer = oponent;
        }

        return attacks;
    }

    /// <summary>
    /// Caches the base-maintenance modifier once modifiers exist; the BaseWarheadsMaintenanceCost
    /// setter depends on it.
    /// </summary>
    protected override void OnAfterModifiersCreated()
    {
        BaseMaintenanceModifier = StaticModificator[(int)NuclearPotentialFields.BaseMaintenance];
    }

    /// <summary>
    /// Raises OnTaskRemoved while the task is still listed, releases its reserved resources, then
    /// removes it by index, so callers must pass the task's own index.
    /// </summary>
    void RemoveBuildingTaskFromList(WarheadBuildingTask currentTask, int index)
    {
        if (OnTaskRemoved != null)
        {
            OnTaskRemoved(currentTask);
        }

        AddWarheadsResourcesCost(-currentTask.Amount);
        BuildingTasks.RemoveAt(index);
    }

    #region NestedTypes

    /// <summary>
    /// Field indexes for this parameter; BaseMaintenance selects the modifier used for the base
    /// maintenance cost.
    /// </summary>
    public enum NuclearPotentialFields
    {
        BaseMaintenance
    }
    /// <summary>
    /// One queued batch of warheads counting down in days; its progress is derived from the days
    /// left and the total build time.
    /// </summary>
    public class WarheadBuildingTask : ICustomSerializable
    {
        int buildingTime;
        int daysLeft;
        int amount;

        const string BUILDING_TIME = "WARHEAD_TIME_{0}";
        const string DAYS_LEFT = "WARHEAD_DAYS_LEFT_{0}";
        const string AMOUNT = "WARHEAD_AMOUNT_{0}";
        const string CANCEL_NOW = "WARHEAD_CANCEL_NOW_{0}";

        public WarheadBuildingTask() { }

        /// <summary>
        /// BuildingTime is set before DaysLeft so that the clamp, and the progress computed by the
        /// DaysLeft setter, use the new total. Example: buildingTime 10 and currentDaysLeft 15 give
        /// 10 days left and progress 0.
        /// </summary>
        public WarheadBuildingTask(GlobalPlayer owner, int buildingTime, int currentDaysLeft, int warheadsAmount, bool cancel = false)
        {
            CancelNow = cancel;
            BuildingTime = Mathf.Clamp(buildingTime, 0, int.MaxValue);
            DaysLeft = Mathf.Clamp(currentDaysLeft, 0, BuildingTime);

            Amount = warheadsAmount;
            Owner = owner;
        }

        public int BuildingTime
        {
            get {
                return buildingTime;
            }
            private set {
                buildingTime = value;
            }
        }
        public int DaysLeft
        {
            get {
                return daysLeft;
            }
            // Every change recomputes CurrentProgress.
            private set {
                daysLeft = value;
                CalculateProgress();
            }
        }
        public int Amount
        {
            get {
                return amount;
            }
            set{
                amount = value;
            }
        }
        public float CurrentProgress { get; private set; }
        public bool CancelNow { get; set; }
        /// <summary>
        /// Uses &lt;= 0, so a task that counts below zero, such as one built with 0 days, still
        /// counts as finished.
        /// </summary>
        public bool IsDone
        {
            get
            {
                return daysLeft <= 0;
            }
        }
        public GlobalPlayer Owner { get; set; }
        /// <summary>
        /// Lowers the days left by one with no floor; HandleBuildingTasks removes the task once
        /// IsDone holds.
        /// </summary>
        public void ContinueBuilding()
        {
            DaysLeft--;
        }

        #region Serialization

        /// <summary>
        /// Keys carry the task's index, so this must be called with the same index that SerializeMe
        /// used.
        /// </summary>
        public void DeserializeMe(int index, SerializationInfo info)
        {
            string currentIndex = index.ToString();
            BuildingTime = info.GetInt32(string.Format(BUILDING_TIME, currentIndex));
            DaysLeft = info.GetInt32(string.Format(DAYS_LEFT, currentIndex));
            Amount = info.GetInt32(string.Format(AMOUNT, currentIndex));
            CancelNow = info.GetBoolean(string.Format(CANCEL_NOW, currentIndex));

            CalculateProgress();
        }
        public void SerializeMe(int index, SerializationInfo info)
        {
            string currentIndex = index.ToString();
            info.AddValue(string.Format(BUILDING_TIME, currentIndex), BuildingTime);
            info.AddValue(string.Format(DAYS_LEFT, currentIndex), DaysLeft);
            info.AddValue(string.Format(AMOUNT, currentIndex), Amount);
            info.AddValue(string.Format(CANCEL_NOW, currentIndex), CancelNow);
        }
        /// <summary>
        /// Reads values in the same order SaveObject writes them.
        /// </summary>
        internal void LoadObject(BinaryReader reader)
        {
            BuildingTime = reader.ReadInt32();
            DaysLeft = reader.ReadInt32();
            Amount = reader.ReadInt32();
            CancelNow = reader.ReadBoolean();
            CalculateProgress();
        }

        internal void SaveObject(BinaryWriter writer)
        {
            writer.Write(BuildingTime);
            writer.Write(DaysLeft);
            writer.Write(Amount);
            writer.Write(CancelNow);
        }

        /// <summary>
        /// Example: 10 days total and 4 left give 0.6. With a total of 0, the previous progress is
        /// kept, which avoids dividing by zero.
        /// </summary>
        void CalculateProgress()
        {
            if (BuildingTime > 0)
            {
                CurrentProgress = 1.0f - (float)DaysLeft / BuildingTime;
            }
        }

        #endregion
    }

    #endregion
}
