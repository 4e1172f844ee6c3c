/*
 * Tracks one run of a program, spy operation or project for one owner. A run can target another
 * player and a province. Progress is kept as timer days through the phases implementing, active,
 * cooldown and then ready again. OnStart works out the activation, end and cooldown days from
 * today. OnActivation, OnEnd and OnCooldownEnd change the state and pass each step to the shared
 * Program template, which receives this instance. Two save formats, ISerializable and the
 * BinaryWriter/BinaryReader pair, store names and ids instead of references, so
 * LoadAfterDeserialization must run after either load to resolve the program, other player and
 * province.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.IO;

[Serializable]
public class ProgramInProcess : iSaver, ISerializable
{
    /// <summary>
    /// Keys for the SerializationInfo entries; GetObjectData and the serialization constructor must
    /// use the same key for each value.
    /// </summary>
    private const string PROGRAM_ID = "PROGRAM_ID";
    private const string IS_PLAYER_SELECTED = "IS_PLAYER_SELECTED";
    private const string OTHER_PLAYER_ID = "OTHER_PLAYER_ID";
    private const string IS_PROVINCE_SELECTED = "IS_PROVINCE_SELECTED";
    private const string SELECTED_PROVINCE_ID = "SELECTED_PROVINCE_ID";
    private const string TIME_WHEN_ACTIVE = "TIME_WHEN_ACTIVE";
    private const string TIME_WHEN_END = "TIME_WHEN_END";
    private const string TIME_WHEN_COOLDOWN_END = "TIME_WHEN_COOLDOWN_END";
    private const string STATE = "STATE";
    private const string CUSTOM_DURATION = "CUSTOM_DURATION";
    private const string WAS_FAIL = "WAS_FAIL";
    private const string START_DAY = "START_DAY";
    private const string DAYS_TO_COOLDOWN_END = "DAYS_TO_COOLDOWN_END";
    private const string IS_PROJECT = "IS_PROJECT";
    private const string PROGRAM_TYPE = "PROGRAM_TYPE";
    private const string DAYS_WHEN_BE_READY = "DAYS_WHEN_BE_READY";

    /// <summary>
    /// The formatter does not write NonSerialized references; the constructors,
    /// LoadAfterDeserialization or LoadState set them instead.
    /// </summary>
    [NonSerialized]
    private Program currentProgram;
    private int pid;
    [NonSerialized]
    private GlobalPlayer owner;
    [NonSerialized]
    private GlobalPlayer otherPlayer;
    [NonSerialized]
    private PlayerProvince selectedProvince;
    /// <summary>
    /// Absolute timer days, compared with GlobalManager.Instance.timer.GetCurentTime(); OnStart
    /// sets them.
    /// </summary>
    private int timeWhenActive;
    private int timeWhenEnd;
    private int timeWhenCooldownEnd;
    private Program.ProgramState state;
    private float stepChange;
    private int startDay;
    private int daysToCooldownEnd;
    /// <summary>
    /// A negative value makes OnStart fall back to the program's DurationTime.
    /// </summary>
    private int customDuration = -1;
    private bool wasFail;
    /// <summary>
    /// This run's own copies of the template effects, filled by CopyEffects; the serialization
    /// constructor leaves the list empty.
    /// </summary>
    [NonSerialized]
    protected List<EffectValue> effects = new List<EffectValue>();

    /// <summary>
    /// Names and ids filled by the loaders and held only until LoadAfterDeserialization turns them
    /// back into references; -1 and empty mean nothing was selected.
    /// </summary>
    private string programId = string.Empty;
    private int otherPlayerId = -1;
    private string selectedProvinceId = string.Empty;
    /// <summary>
    /// Localized day suffix, fetched on first use by GetStringWhenDone or GetEndDate and reused
    /// after that.
    /// </summary>
    private string DaysWhenBeReadyTexy;
    private bool isProject;
    private Program.ProgramType programType;

    public ProgramInProcess()
    {
    }

    /// <summary>
    /// Starts in Ready with no days set. CopyEffects runs before OnStart, so the copied effects get
    /// timeWhenEnd while it is still 0.
    /// </summary>
    public ProgramInProcess(Program program, GlobalPlayer playerStart, GlobalPlayer playerOther, PlayerProvince targetProvince)
    {
        currentProgram = program;
        pid = program.Pid;
        owner = playerStart;
        otherPlayer = playerOther;
        selectedProvince = targetProvince;
        state = Program.ProgramState.Ready;
        CopyEffects();
    }

    /// <summary>
    /// Reads values in the shape GetObjectData wrote them. The other player id and province id are
    /// read only when their flag was stored as true; otherwise they keep -1 and empty. Program,
    /// owner and target references stay null until LoadAfterDeserialization.
    /// </summary>
    public ProgramInProcess(SerializationInfo info, StreamingContext context)
    {
        programId = info.GetString(PROGRAM_ID);
        isProject = info.GetBoolean(IS_PROJECT);
        programType = (Program.ProgramType)info.GetValue(PROGRAM_TYPE, typeof(Program.ProgramType));

        bool isPlayerSelected = info.GetBoolean(IS_PLAYER_SELECTED);

        if (isPlayerSelected)
        {
            otherPlayerId = (int)info.GetValue(OTHER_PLAYER_ID, typeof(int));
        }

        bool isProvinceSelected = info.GetBoolean(IS_PROVINCE_SELECTED);

        if (isProvinceSelected)
        {
            selectedProvinceId = info.GetString(SELECTED_PROVINCE_ID);
        }

        timeWhenActive = (int)info.GetValue(TIME_WHEN_ACTIVE, typeof(int));
        timeWhenEnd = (int)info.GetValue(TIME_WHEN_END, typeof(int));
        timeWhenCooldownEnd = (int)info.GetValue(TIME_WHEN_COOLDOWN_END, typeof(int));

        state = (Program.ProgramState)info.GetValue(STATE, typeof(Program.ProgramState));

        CustomDuration = (int)info.GetValue(CUSTOM_DURATION, typeof(int));
        WasFail = info.GetBoolean(WAS_FAIL);
        startDay = (int)info.GetValue(START_DAY, typeof(int));
        daysToCooldownEnd = (int)info.GetValue(DAYS_TO_COOLDOWN_END, typeof(int));
    }

    #region Properties

    public Program CurrentProgram
    {
        get
        {
            return currentProgram;
        }
        set
        {
            currentProgram = value;
        }
    }

    public int Pid
    {
        get
        {
            return pid;
        }
        set
        {
            pid = value;
        }
    }

    public GlobalPlayer Owner
    {
        get
        {
            return owner;
        }
        set
        {
            owner = value;
        }
    }

    public GlobalPlayer OtherPlayer
    {
        get
        {
            return otherPlayer;
        }
        set
        {
            otherPlayer = value;
        }
    }

    public PlayerProvince SelectedProvince
    {
        get
        {
            return selectedProvince;
        }
        set
        {
            selectedProvince = value;
        }
    }

    public int TimeWhenActive
    {
        get
        {
            return timeWhenActive;
        }
    }

    public int TimeWhenEnd
    {
        get
        {
            return timeWhenEnd;
        }
    }

    public int TimeWhenCooldownEnd
    {
        get
        {
            return timeWhenCooldownEnd;
        }
    }

    public Program.ProgramState State
    {
        get
        {
            return state;
        }
    }

    public int CustomDuration
    {
        get
        {
            return customDuration;
        }
        set
        {
            customDuration = value;
        }
    }

    /// <summary>
    /// The player controlled through the UI; OnActivation shows hints only for programs this player
    /// owns.
    /// </summary>
    private GlobalPlayer HumanPlayer
    {
        get
        {
            return GlobalManager.Instance.Player;
        }
    }

    private NotificationCenter GameNotifications
    {
        get
        {
            return GlobalManager.Instance.notificationCenter;
        }
    }

    public bool WasFail
    {
        get
        {
            return wasFail;
        }

        set
        {
            wasFail = value;
        }
    }

    public bool RemoveNotification { get; set; }

    public virtual List<EffectValue> Effects
    {
        get { return effects; }
    }

    #endregion

    /// <summary>
    /// Writes the program's name, project flag and type rather than the object itself. Each
    /// optional target sits behind a bool flag, so the reader knows whether an id follows.
    /// CurrentProgram must be set.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(PROGRAM_ID, CurrentProgram.Name);
        info.AddValue(IS_PROJECT, CurrentProgram.IsProject);
        info.AddValue(PROGRAM_TYPE, CurrentProgram.Type);

        bool isPlayerSelected = OtherPlayer != null;
        info.AddValue(IS_PLAYER_SELECTED, isPlayerSelected);

        if (isPlayerSelected)
        {
            info.AddValue(OTHER_PLAYER_ID, OtherPlayer.ID);
        }

        bool isProvinceSelected = SelectedProvince != null;
        info.AddValue(IS_PROVINCE_SELECTED, isProvinceSelected);

        if (isProvinceSelected)
        {
            info.AddValue(SELECTED_PROVINCE_ID, SelectedProvince.Prov.id);
        }

        info.AddValue(TIME_WHEN_ACTIVE, timeWhenActive);
        info.AddValue(TIME_WHEN_END, timeWhenEnd);
        info.AddValue(TIME_WHEN_COOLDOWN_END, timeWhenCooldownEnd);
        info.AddValue(STATE, state);
        info.AddValue(CUSTOM_DURATION, CustomDuration);
        info.AddValue(WAS_FAIL, WasFail);
        info.AddValue(START_DAY, startDay);
        info.AddValue(DAYS_TO_COOLDOWN_END, daysToCooldownEnd);
    }

    /// <summary>
    /// Mirrors SaveObject field for field, and any change in order would misread every later value.
    /// Enums are read as Int32 because SaveObject writes them that way.
    /// </summary>
    internal void LoadObject(BinaryReader reader)
    {
        programId = reader.ReadString();
        isProject = reader.ReadBoolean();
        programType = (Program.ProgramType)reader.ReadInt32();

        bool isPlayerSelected = reader.ReadBoolean();

        if (isPlayerSelected)
        {
            otherPlayerId = reader.ReadInt32();
        }

        bool isProvinceSelected = reader.ReadBoolean();

        if (isProvinceSelected)
        {
            selectedProvinceId = reader.ReadString();
        }

        timeWhenActive = reader.ReadInt32();
        timeWhenEnd = reader.ReadInt32();
        timeWhenCooldownEnd = reader.ReadInt32();

        state = (Program.ProgramState)reader.ReadInt32();

        CustomDuration = reader.ReadInt32();
        WasFail = reader.ReadBoolean();
        startDay = reader.ReadInt32();
        daysToCooldownEnd = reader.ReadInt32();
    }

    /// <summary>
    /// Same content and order as GetObjectData, written as raw binary; LoadObject depends on this
    /// exact sequence.
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {
        writer.Write(CurrentProgram.Name);
        writer.Write(CurrentProgram.IsProject);
        writer.Write((Int32)CurrentProgram.Type);

        bool isPlayerSelected = OtherPlayer != null;
        writer.Write(isPlayerSelected);

        if (isPlayerSelected)
        {
            writer.Write(OtherPlayer.ID);
        }

        bool isProvinceSelected = SelectedProvince != null;
        writer.Write(isProvinceSelected);

        if (isProvinceSelected)
        {
            writer.Write(SelectedProvince.Prov.id);
        }

        writer.Write(timeWhenActive);
        writer.Write(timeWhenEnd);
        writer.Write(timeWhenCooldownEnd);
        writer.Write((Int32)state);
        writer.Write(CustomDuration);
        writer.Write(WasFail);
        writer.Write(startDay);
        writer.Write(daysToCooldownEnd);
    }

    /// <summary>
    /// Resolves the program from the stored data. A project is looked up by name in the owner's own
    /// project list. Any other program is looked up by type among the manager's programs, then
    /// among spy operations. If still nothing is found, the riot manager's program of that type is
    /// used, and Pid is taken from whichever program was found.
    /// </summary>
    public void LoadAfterDeserialization(GlobalPlayer programOwner)
    {
        var manager = GlobalManager.Instance;
        Owner = programOwner;

        if (isProject)
        {
            CurrentProgram = Owner.Programs.GetProject(programId);
        }
        else
        {
            var programManager = manager.programs;
            CurrentProgram = programManager.GetProgram(programType);

            if (CurrentProgram == null)
            {
                CurrentProgram = programManager.GetSpyOperation(programType);
            }
        }

        if (CurrentProgram == null)
        {
            CurrentProgram = manager.riot.GetProgram(programType);
        }

        Pid = CurrentProgram.Pid;
        // The province is looked up only when an other player was found; with no other player it
        // stays null.
        OtherPlayer = manager.Countries.GetPlayerFromId(otherPlayerId);

        if (OtherPlayer != null)
        {
            SelectedProvince = manager.Countries.GetPlayerProvinceById(selectedProvinceId);
        }
    }

    /// <summary>
    /// Returns the remaining days divided by the length of the current phase, so the value falls
    /// toward 0 as the phase runs out. For example, while implementing, a 10-day implementation
    /// time with activation 4 days away gives 0.4. Ready runs, and active runs that stay forever,
    /// give 0.
    /// </summary>
    public float GetProceessStage()
    {
        var daysToBeReady = (float)GetDaysToBeReady();
        var implementationTime = (float)Owner.Programs.GetProjectImplementationTime(CurrentProgram);

        // For bloc peaceful annexation with no implementation time and a target player, the
        // program's implementation time is set from the blocks manager for that player.
        if (implementationTime == 0f && CurrentProgram.Type == Program.ProgramType.blocPeacefulAnnexation && otherPlayer != null)
        {
            CurrentProgram.InplementationTime = GlobalManager.Instance.blocks.GetAnnexationImplementationTime(otherPlayer);
        }

        if (state == Program.ProgramState.Inplementing)
        {
            return daysToBeReady / implementationTime;
        }

        if (state == Program.ProgramState.Cooldown)
        {
            return daysToBeReady / currentProgram.ColdownTime;
        }

        return (currentProgram.StayForever == false && state == Program.ProgramState.Active) ? daysToBeReady / currentProgram.DurationTime : 0f;
    }

    /// <summary>
    /// Days until the current phase ends: the activation day while implementing, the cooldown end
    /// during cooldown, and the end day while active and not permanent. The result is not clamped,
    /// so an overdue phase gives a negative count; today 130 with cooldown end 125 gives -5.
    /// </summary>
    public int GetDaysToBeReady()
    {
        var today = GlobalManager.Instance.timer.GetCurentTime();

        if (state == Program.ProgramState.Inplementing)
        {
            return timeWhenActive - today;
        }
        if (state == Program.ProgramState.Cooldown)
        {
            return timeWhenCooldownEnd - today;
        }
        if (state == Program.ProgramState.Active && !currentProgram.StayForever)
        {
            return timeWhenEnd - today;
        }

        return 0;
    }

    /// <summary>
    /// Days until the cooldown end whatever the state, also unclamped.
    /// </summary>
    public int GetDaysToEnd()
    {
        var today = GlobalManager.Instance.timer.GetCurentTime();

        return timeWhenCooldownEnd - today;
    }

    /// <summary>
    /// Stamps startDay and derives every later day from it. Example: today 100, implementation time
    /// 5, no custom duration, DurationTime 20 and ColdownTime 10 give active on 105, end on 125 and
    /// cooldown end on 135 (105 + 10 + 20). For dipGrantProvince the duration is not added, so
    /// cooldown ends on 115. Programs that stay forever get no end or cooldown days here.
    /// </summary>
    public void OnStart(bool ignoreImplementationTime = false)
    {
        startDay = GlobalManager.Instance.timer.GetCurentTime();

        // With ignoreImplementationTime the run becomes active on the start day itself.
        if (ignoreImplementationTime == false)
        {
            timeWhenActive = startDay + Owner.Programs.GetProjectImplementationTime(currentProgram);
        }
        else
        {
            timeWhenActive = startDay;
        }

        if (!currentProgram.StayForever)
        {
            var duration = CustomDuration;

            if (duration < 0)
            {
                duration = currentProgram.DurationTime;
            }

            timeWhenEnd = timeWhenActive + duration;
            timeWhenCooldownEnd = timeWhenActive + currentProgram.ColdownTime;

            if (currentProgram.Type != Program.ProgramType.dipGrantProvince)
            {
                timeWhenCooldownEnd += duration;
            }
        }

        // Skipping implementation goes straight to Active and calls both the program's start and
        // activation handlers; otherwise only the start handler runs and activation waits for
        // OnActivation.
        if (ignoreImplementationTime == false)
        {
            state = Program.ProgramState.Inplementing;
            currentProgram.OnStart(this, false);
        }
        else
        {
            state = Program.ProgramState.Active;
            currentProgram.OnStart(this, false);
            currentProgram.OnActivation(this, ignoreImplementationTime, false);
        }

        // Resources are recomputed after the program's handlers, so whatever they changed is
        // included.
        Owner.Economy.NaturalResources.UpdateResources();
    }

    /// <summary>
    /// Activates the run and lets the program report success. WasFail is read after the program's
    /// OnActivation call, so a failure flag set during that call already counts. A failed run goes
    /// straight to Cooldown and ends CooldownWhenFailed days after the activation day, not at the
    /// regular cooldown end.
    /// </summary>
    public void OnActivation(bool ignoreProbability = false, bool ignoreHint = false, bool isLoadGame = false)
    {
        state = Program.ProgramState.Active;
        var success = currentProgram.OnActivation(this, ignoreProbability, isLoadGame);

        // Hints are shown only for visible programs of the human player, not for projects or industry programs
        var showProgramHint = !currentProgram.IsHiden &&
            owner == HumanPlayer && !currentProgram.IsProject && !currentProgram.IsIndustryProgram;
        if (WasFail)
        {
            timeWhenCooldownEnd = timeWhenActive + currentProgram.CooldownWhenFailed;
            state = Program.ProgramState.Cooldown;
        }

        // ignoreHint suppresses a hint that would otherwise show; the title follows the success
        // value the program returned.
        if (showProgramHint && !ignoreHint)
        {
            string hintTitle = null;
            string countryName = string.Empty;
            string programName = string.Empty;

            if (success)
            {
                hintTitle = GameNotifications.HintsLocalizationKeys.ProgramSuccess;
            }
            else
            {
                hintTitle = GameNotifications.HintsLocalizationKeys.ProgramFailure;
            }

            LanguageManager localizatioManager = LanguageManager.Instance;

            if (OtherPlayer != null)
            {
                countryName = OtherPlayer.Country.interialName;
            }

            programName = currentProgram.Name;

            HintNotification notification = new HintNotification(hintTitle, programName, countryName);
            GameNotifications.PushNotification(notification);
        }
    }

    public void OnInplementationStep()
    {
        currentProgram.OnInplementStep(this);
    }

    /// <summary>
    /// A failed run skips the program's neutralize handler.
    /// </summary>
    public void OnNeutralize()
    {
        if (!WasFail)
        {
            currentProgram.OnNeutralize(this);
        }
    }

    /// <summary>
    /// Moves the run to Cooldown. Permanent programs got no cooldown end in OnStart, so here it
    /// becomes today plus ColdownTime.
    /// </summary>
    public void OnEnd()
    {
        if (currentProgram.StayForever)
        {
            var currentTime = GlobalManager.Instance.timer.GetCurentTime();
            timeWhenCooldownEnd = currentTime + currentProgram.ColdownTime;
        }

        var previousState = state;
        state = Program.ProgramState.Cooldown;

        // The program's end handler runs only for runs that did not fail. It is skipped for a
        // project that was still implementing; a non-project calls it from any previous state.
        if (!WasFail)
        {
            if (!CurrentProgram.IsProject || previousState != Program.ProgramState.Inplementing)
            {
                currentProgram.OnEnd(this);
            }
        }

        Owner.Economy.NaturalResources.UpdateResources();
    }

    public void OnCooldownStep()
    {
        currentProgram.OnCooldownStep(this);
    }

    /// <summary>
    /// Back to Ready, so the same instance can be started again.
    /// </summary>
    public void OnCooldownEnd()
    {
        state = Program.ProgramState.Ready;
        currentProgram.OnCooldownEnd(this);
    }

    /// <summary>
    /// Same day arithmetic as GetDaysToBeReady, but clamped at 0 and formatted as the count, a
    /// space and the localized suffix. When no days remain the result is an empty string.
    /// </summary>
    public string GetStringWhenDone()
    {
        if (DaysWhenBeReadyTexy == null)
        {
            DaysWhenBeReadyTexy = LanguageManager.Instance.GetValue(DAYS_WHEN_BE_READY);
        }

        var currentTime = GlobalManager.Instance.timer.GetCurentTime();
        int daysToReady = 0;

        if (state == Program.ProgramState.Inplementing)
        {
            daysToReady = timeWhenActive - currentTime;
        }

        else if (state == Program.ProgramState.Cooldown)
        {
            daysToReady = timeWhenCooldownEnd - currentTime;
        }

        else if (state == Program.ProgramState.Active && !currentProgram.StayForever)
        {
            daysToReady = timeWhenEnd - currentTime;
        }

        daysToReady = Mathf.Max(0, daysToReady);

        if (daysToReady > 0)
        {
            return string.Format("{0} {1}", daysToReady, DaysWhenBeReadyTexy);
        }

        return string.Empty;
    }

    /// <summary>
    /// Like GetStringWhenDone, but always counts to the cooldown end, whatever the state.
    /// </summary>
    public string GetEndDate()
    {
        if (DaysWhenBeReadyTexy == null)
        {
            DaysWhenBeReadyTexy = LanguageManager.Instance.GetValue(DAYS_WHEN_BE_READY);
        }

        var currentTime = GlobalManager.Instance.timer.GetCurentTime();
        int daysToEnd = Mathf.Max(0, timeWhenCooldownEnd - currentTime);
        if (daysToEnd > 0)
        {
            return string.Format("{0} {1}", daysToEnd, DaysWhenBeReadyTexy);
        }
        return string.Empty;
    }

    public void StartNew()
    {
    }

    /// <summary>
    /// iSaver layout: pid, owner id, other player id or -1 when there is none, the four days,
    /// stepChange, daysToCooldownEnd and state as int. LoadState reads them back in this same
    /// order.
    /// </summary>
    public void SaveState(BinaryWriter bw)
    {
        bw.Write(pid);
        bw.Write(owner.ID);

        if (otherPlayer != null)
        {
            bw.Write(otherPlayer.ID);
        }

        else
        {
            bw.Write(-1);
        }

        bw.Write(startDay);
        bw.Write(timeWhenActive);
        bw.Write(timeWhenEnd);
        bw.Write(timeWhenCooldownEnd);
        bw.Write(stepChange);
        bw.Write(daysToCooldownEnd);
        bw.Write((int)state);
    }

    /// <summary>
    /// The program is resolved by pid from the manager's programs list only, and the players by id;
    /// a stored -1 goes to the id lookup unchanged. The selected province is not part of this
    /// format.
    /// </summary>
    public void LoadState(BinaryReader br)
    {
        pid = br.ReadInt32();
        currentProgram = GlobalManager.Instance.programs.GetProgram(pid);
        owner = GlobalManager.Instance.Countries.GetPlayerFromId(br.ReadInt32());
        otherPlayer = GlobalManager.Instance.Countries.GetPlayerFromId(br.ReadInt32());
        startDay = br.ReadInt32();
        timeWhenActive = br.ReadInt32();
        timeWhenEnd = br.ReadInt32();
        timeWhenCooldownEnd = br.ReadInt32();
        stepChange = br.ReadSingle();
        daysToCooldownEnd = br.ReadInt32();
        state = (Program.ProgramState)br.ReadInt32();
    }

    /// <summary>
    /// Copies each template effect field by field into a new EffectValue, so changing this run's
    /// effects leaves the template alone. The target id prefers the selected province, then the
    /// other player's country, then the template's own target. The list is appended to without
    /// clearing, so a second call duplicates every effect.
    /// </summary>
    public void CopyEffects()
    {
        for (int i = 0; i < CurrentProgram.Effects.Count; ++i)
        {
            EffectValue newEffect = new EffectValue();

            newEffect.ParameterMapping = CurrentProgram.Effects[i].ParameterMapping;
            newEffect.ParameterToModify = CurrentProgram.Effects[i].ParameterToModify;
            newEffect.Value = CurrentProgram.Effects[i].Value;
            newEffect.CurrentValue = CurrentProgram.Effects[i].CurrentValue;
            newEffect.StringValue = CurrentProgram.Effects[i].StringValue;

            if (selectedProvince != null)
            {
                newEffect.TargetId = selectedProvince.Prov.id;
            }
            else if (otherPlayer != null)
            {
                newEffect.TargetId = otherPlayer.Country.id;
            }
            else
            {
                newEffect.TargetId = CurrentProgram.Effects[i].TargetId;
            }

            newEffect.DayWhenEnd = timeWhenEnd;
            newEffect.ToOtherPlayer = CurrentProgram.Effects[i].ToOtherPlayer;
            newEffect.TargetByConditions = CurrentProgram.Effects[i].TargetByConditions;
            newEffect.Behaviour = CurrentProgram.Effects[i].Behaviour;
            newEffect.CalculationType = CurrentProgram.Effects[i].CalculationType;
            newEffect.TargetIdFieldSource = CurrentProgram.Effects[i].TargetIdFieldSource;

            newEffect.ShowCalculatedValue = CurrentProgram.Effects[i].ShowCalculatedValue;
            newEffect.CalculatedValue = CurrentProgram.Effects[i].CalculatedValue;
            newEffect.ValueToShowMultiplier = CurrentProgram.Effects[i].ValueToShowMultiplier;
            newEffect.EffectValueScale = CurrentProgram.Effects[i].EffectValueScale;
            newEffect.DisplayPriority = CurrentProgram.Effects[i].DisplayPriority;
            newEffect.SpriteValue = CurrentProgram.Effects[i].SpriteValue;
            newEffect.DontActivateAaStartingProject = CurrentProgram.Effects[i].DontActivateAaStartingProject;

            Effects.Add(newEffect);
        }
    }

    /// <summary>
    /// Sets the state alone; no day changes and no program handler runs.
    /// </summary>
    public void SetToCooldownState()
    {
        state = Program.ProgramState.Cooldown;
    }
}
