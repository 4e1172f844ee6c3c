/*
 * Tracks one player's programs and projects: a per-player copy of every project template, the
 * processes being implemented, active or cooling down, and the project slot counters.
 * ImplementProgram and StartProject charge costs and add processes. Update advances each process
 * by the game timer and removes finished ones after its loop. DismistProgram and EndProject stop
 * processes, with refunds or an end process, and OnProjectChange and OnProgramChange report state
 * changes. The constructor subscribes to ProgramManager's unique-project event, so ReleaseManager
 * must be called to unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public partial class PlayerPrograms : BaseParameter
{
    private const string PROJECTS_COUNT = "PROJECTS_COUNT";
    private const string PROJECT_INFO = "PROJECT_INFO_{0}";
    private const string PROGRAMS_COUNT = "PROGRAMS_COUNT";
    private const string PROGRAM_PROCESS = "PROGRAM_PROCESS_{0}";
    private const string ADDITIONAL_SLOTS = "ADDITIONAL_SLOTS";
    private const string SLOTS_IN_USE = "SLOTS_IN_USE";
    private const string SCORE_SLOTS = "SCORE_SLOTS";

    /// <summary>
    /// Equals the name of the ImplementProject property.
    /// </summary>
    public const string IMPLEMENT_PROJECT = "ImplementProject";

    [NonSerialized]
    private Dictionary<string, Project> projectsDictionary;

    [NonSerialized]
    private List<ProgramInProcess> runningPrograms = new List<ProgramInProcess>();

    [NonSerialized]
    private List<Project> projects = new List<Project>();

    /// <summary>
    /// Processes are queued here and removed at the end of Update, so the running list is not
    /// changed while it is being iterated.
    /// </summary>
    [NonSerialized]
    private Queue<ProgramInProcess> programsToRemove = new Queue<ProgramInProcess>();

    [NonSerialized]
    private List<ProjectInfo> deserializedProjects = new List<ProjectInfo>();

    private int additionalProjectImplementationSlots;

    private int projectImplementationScoreSlots;

    private int projectImplementationSlotsInUse;

    /// <summary>
    /// Run when projects are changing states
    /// </summary>
    [field: NonSerialized]
    public event Action<Project> OnProjectChange;

    [field: NonSerialized]
    public event Action<Program> OnProgramChange;

    public PlayerPrograms()
    {
    }

    public PlayerPrograms(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner)
        : base(mappingType, owner)
    {
        // Without a GlobalManager the constructor stops early, which leaves ProjectsDictionary
        // null and the project list empty.
        if (GlobalManager.Instance == null)
        {
            return;
        }

        ProjectsDictionary = new Dictionary<string, Project>();

        ProgramManager pm = GlobalManager.Instance.programs;
        pm.OnUniqueProjectImplemented += OnUniqueAlreadyImplemented;
        this.BaseProjectImplementationSlots = pm.BaseImplementationSlots;
        projectImplementationSlotsInUse = 0;

        LoadLocalization();

        // Each ProgramManager project template gets one Project owned by this player; a repeated
        // name is skipped, so the first template with that name wins.
        for (int i = 0; i < pm.Projects.Count; i++)
        {
            Project temp = pm.Projects[i];
            Project proj;
            string name = temp.Name;
            if (!this.ProjectsDictionary.TryGetValue(name, out proj))
            {
                proj = new Project(Owner, temp);
                proj.LoadLocalization();
                this.Projects.Add(proj);
                this.ProjectsDictionary.Add(proj.Name, proj);

            }
        }

        // Locking and dependency filling receive this whole instance, so they run only after every
        // project has been added.
        for (int i = 0; i < Projects.Count; i++)
        {
            var proj = Projects[i];
            proj.LockAferStart(this);
            proj.FillProjectsDependencies(this);
        }
    }

    public PlayerPrograms(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        // Reads the same keys that GetObjectData writes; projects stay as ProjectInfo snapshots
        // until LoadValues applies them.
        LoadProjects(info);
        LoadRunningPrograms(info);

        AdditionalProjectImplementationSlots = (int)info.GetValue(ADDITIONAL_SLOTS, typeof(int));
        ProjectImplementationScoreSlots = (int)info.GetValue(SCORE_SLOTS, typeof(int));
        projectImplementationSlotsInUse = (int)info.GetValue(SLOTS_IN_USE, typeof(int));
    }

    /// <summary>
    /// Perform year tick, update all object.
    /// </summary>
    public void Update()
    {
        int programsFinishAchievementCounter = 0;
        int timeTick = GlobalManager.Instance.timer.GetCurentTime();
        bool targetViewIsDirty = false;
        // Achievements are checked only for a human owner that has an achievements manager.
        bool achievementsEnabled = Owner != null && Owner.IsHumanPlayer && AchievementsManagerInstance != null;
        bool shouldCheckActiveProjects = false;
        bool uniqueProjectsInPrograms = false;

        for (programsFinishAchievementCounter = 0; programsFinishAchievementCounter < runningPrograms.Count; programsFinishAchievementCounter++)
        {
            var program = runningPrograms[programsFinishAchievementCounter];
            bool isIndustryProgram = program.CurrentProgram.IsIndustryProgram;
            if (program.State == Program.ProgramState.Inplementing)
            {
                // Activation needs the time to be strictly past TimeWhenActive: with
                // TimeWhenActive 10, tick 10 still steps and tick 11 activates.
                if (timeTick > program.TimeWhenActive)
                {
                    program.OnActivation();
                    // Only projects and industry programs give back a slot and leave the list on
                    // activation; other programs stay as Active processes.
                    if (program.CurrentProgram.IsProject || isIndustryProgram)
                    {
                        projectImplementationSlotsInUse -= 1;
                        programsToRemove.Enqueue(program);
                        NotifyStockExchange(program.CurrentProgram);
                        NotifyProjectChange(program.CurrentProgram);
                        shouldCheckActiveProjects = true;

                        if (program.CurrentProgram.IsProject)
                        {
                            Project proj = program.CurrentProgram as Project;
                            if (proj != null && proj.IsUnique)
                            {
                                uniqueProjectsInPrograms = true;
                            }
                        }
                    }
                }
                else
                {
                    program.OnInplementationStep();
                }

            }
            else if (program.State == Program.ProgramState.Active)
            {
                // StayForever programs remain Active with no per-tick call; others end once past
                // TimeWhenEnd and otherwise get OnNeutralize each tick.
                if (program.CurrentProgram.StayForever == false)
                {
                    if (timeTick > program.TimeWhenEnd)
                    {
                        program.OnEnd();
                    }
                    else
                    {
                        program.OnNeutralize();
                    }
                }

            }
            else if (program.State == Program.ProgramState.Cooldown)
            {
                // Cooldown ends once the time reaches TimeWhenCooldownEnd, one tick earlier than
                // the strict comparisons above would allow.
                if (timeTick >= program.TimeWhenCooldownEnd)
                {
                    program.OnCooldownEnd();
                    programsToRemove.Enqueue(program);

                    if (program.CurrentProgram.IsProject)
                        NotifyProjectChange(program.CurrentProgram);
                }
                else
                {
                    program.OnCooldownStep();
                }

            }
        }

        // Runs once per Update after the loop; unique-project achievements are checked only if a
        // unique project activated this tick.
        if (achievementsEnabled && shouldCheckActiveProjects)
        {
            AchievementsManagerInstance.CheckAchievementsList<AchievementActiveProjects>(AchievementsManagerInstance.ActiveProjectsAchievements);

            if (uniqueProjectsInPrograms)
            {
                AchievementsManagerInstance.CheckAchievementsList<AchievementUniqueProjectsCount>(AchievementsManagerInstance.UniqueProjectsCountAchievements);
            }
        }

        while (programsToRemove.Count > 0)
        {
            ProgramInProcess toRemove = programsToRemove.Dequeue();
            // Industry entries are removed by type: the first running program with the same type
            // is removed, not the queued instance itself.
            if (toRemove.CurrentProgram.IsIndustryProgram)
            {
                Program.ProgramType type = toRemove.CurrentProgram.Type;
                int pos = RunningPrograms.FindIndex(obj => obj.CurrentProgram.Type == type);
                if (pos >= 0 && RunningPrograms.Count > 0)
                    RunningPrograms.RemoveAt(pos);
            }
            else
            {
                // Remove does nothing if DismistProgram already took the entry out.
                runningPrograms.Remove(toRemove);
            }
        }

        // Maintenance and province-based effects are refreshed only on the last day of the month.
        UpdateActiveProjectsMaintenance();
    }

    public void Clear()
    {
        // Empties the pending removals and the running processes without calling any end or refund
        // logic.
        this.programsToRemove.Clear();
        this.runningPrograms.Clear();
    }

    public void UpdateEffectsOnProvinceChange()
    {
        for (int i = 0; i < projects.Count; i++)
        {
            Project proj = projects[i];
            // Only active projects flagged UpdateCostAfterProvinceAction are recomputed, and an
            // effect is restarted only when its recalculated value differs from the stored one.
            if (proj.IsProjectActive && proj.UpdateCostAfterProvinceAction)
            {
                for (int e = 0; e < proj.OwnEffects.Count; ++e)
                {
                    EffectValue effect = proj.OwnEffects[e];
                    float per = effect.CalculateCurrentValue(Owner);
                    if (per != effect.CurrentValue)
                    {
                        // The end is applied before the new value is stored, so the old value is
                        // removed and then the new one is applied.
                        effect.ApplyEnd(Owner);
                        effect.CurrentValue = per;
                        effect.ApplyStart(Owner, null, null, true);
                    }
                }
            }
        }
    }

    public ProgramInProcess GetRunningProgram(int pid, GlobalPlayer otherPlayer)
    {
        // Returns the first match or null; the pid-only overload below ignores the target player.
        return runningPrograms.Find(prog => prog.Pid == pid && prog.OtherPlayer == otherPlayer);
    }

    public ProgramInProcess GetRunningProgram(int pid)
    {
        return runningPrograms.Find(prog => prog.Pid == pid);
    }

    public ProgramInProcess GetRunningProgram(Program.ProgramType programType, GlobalPlayer target)
    {
        return runningPrograms.Find(program => program != null && program.CurrentProgram.Type == programType && program.OtherPlayer == target);
    }

    public bool IsProgramRunning(GlobalPlayer target, Program.ProgramType type)
    {
        return GetRunningProgram(type, target) != null;
    }

    public bool IsProgramRuning(GlobalPlayer other, int pid)
    {
        return GetRunningProgram(pid, other) != null;
    }

    public bool IsProgramRuning(int pid)
    {
        return GetRunningProgram(pid) != null;
    }

    public Project GetProject(int pid)
    {
        return projects.Find(proj => proj.Pid == pid);
    }

    public bool IsProjectActive(int pid)
    {
        return GetProject(pid).IsProjectActive;
    }

    public Project GetProject(string id)
    {
        Project proj = null;
        // Returns null when the name is unknown; the callers below treat that as not active or not
        // implementing.
        ProjectsDictionary.TryGetValue(id, out proj);
        return proj;
    }

    public bool IsProjectActive(string id)
    {
        Project proj = GetProject(id);
        if (proj != null)
            return proj.IsProjectActive;
        else
            return false;
    }

    public bool IsProjectImplementing(string id)
    {
        Project proj = GetProject(id);
        if (proj != null)
            return proj.State == Program.ProgramState.Inplementing;
        else
            return false;
    }

    public bool CanImplementProgram(GlobalPlayer other, Program program)
    {
        if (program == null)
            return false;

        // A pact depends only on the relations check, with no action point check.
        if (program.Type == Program.ProgramType.nonAggressionPact)
        {
            return GlobalManager.Instance.relations.CanPact();
        }
        else
        {
            if (HaveResources(program, other) == false)
                return false;

            // A province grant may repeat against the same player once the running one's cooldown
            // has passed, which bypasses the running-program check below.
            if (program.Type == Program.ProgramType.dipGrantProvince)
            {
                ProgramInProcess pip = GetRunningProgram(Program.ProgramType.dipGrantProvince, other);
                if (pip != null && GlobalManager.Instance.timer.CurrTime < pip.TimeWhenCooldownEnd)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Any other type is refused while a program of the same type is running against the
            // same player.
            if (IsProgramRunning(other, program.Type))
                return false;

            return true;
        }

    }

    public bool CanImplementSpyOperation(GlobalPlayer other, SpyOperation spy)
    {
        if (spy != null)
        {
            // The spy operation's own rule is checked first, then the running-program check and
            // the action point check.
            if (!spy.CanBeImplement(Owner, other, (int)spy.Type))
                return false;
        }
        else
        {
            return false;
        }

        if (IsProgramRunning(other, spy.Type))
            return false;

        if (HaveResources(spy, other) == false)
            return false;

        return true;
    }

    public bool HaveResources(Program program, GlobalPlayer targetPlayer)
    {
        // Only action points are compared; money is charged in ImplementProgram but is not checked
        // here.
        if (Owner.ActionPoints.ParameterValue >= program.GetOperationCostAp(Owner, targetPlayer))
            return true;

        return false;
    }

    public bool HaveResources(Program program)
    {
        // The same check, with the owner as the target.
        if (Owner.ActionPoints.ParameterValue >= program.GetOperationCostAp(Owner, Owner))
            return true;

        return false;
    }

    public void ImplementProgram(Program program, GlobalPlayer otherPlayer, PlayerProvince province = null, bool ignoreCosts = false, int customDuration = -1)
    {
        // Duplicates are matched by pid and target player unless the program allows multiple
        // starts.
        if (!program.CanBeStartedMultipleTimes && GetRunningProgram(program.Pid, otherPlayer) != null)
            return;

        if (program.IsIndustryProgram)
        {
            // Only one industry program may run at a time, whatever its target.
            var proj = runningPrograms.Find(rProg => rProg.CurrentProgram.IsIndustryProgram);
            if (proj != null)
            {
                return;
            }
        }

        ProgramInProcess running = new ProgramInProcess(program, Owner, otherPlayer, province);
        running.CustomDuration = customDuration;
        // With ignoreCosts true nothing is charged, and the instant activation for zero
        // implementation time below is also skipped.
        if (!ignoreCosts)
        {
            Owner.Economy.Money.ParameterValue -= program.GetOperationCostMoney(Owner, otherPlayer);
            Owner.ActionPoints.ParameterValue -= program.GetOperationCostAp(Owner, otherPlayer);
        }
        running.OnStart(ignoreCosts);

        // A program with zero implementation time activates right away; all others wait for
        // Update.
        if (program.InplementationTime == 0 && !ignoreCosts)
        {
            running.OnActivation();
        }

        runningPrograms.Add(running);

        if (program.IsIndustryProgram)
        {
            // Takes a slot that Update frees when the industry program activates, or that
            // DismistProgram frees on dismissal.
            projectImplementationSlotsInUse++;
        }

        if (OnProgramChange != null)
        {
            OnProgramChange(program);
        }
    }

    public void ImplementHiddenProgram(GlobalPlayer otherPlayer, Program program)
    {
        // Only programs flagged IsHiden are started, and they get no province.
        if (program != null && program.IsHiden == true)
        {
            ImplementProgram(program, otherPlayer, null);
        }
    }

    public void ImplememntHiddenProgram(GlobalPlayer otherPlayer, Program.ProgramType programType)
    {
        Program program = GlobalManager.Instance.programs.GetProgram(programType);
        if (program != null)
        {
            ImplementHiddenProgram(otherPlayer, program);
        }
    }

    public void DismistProgram(Program targetProgram, GlobalPlayer otherPlayer)
    {
        if (targetProgram == null)
            return;

        // Industry programs are found by type regardless of target; all others by pid and target
        // player.
        bool isIndustry = targetProgram.IsIndustryProgram;
        ProgramInProcess running = null;
        if (!isIndustry)
        {
            running = runningPrograms.Find(program => program.CurrentProgram.Pid == targetProgram.Pid && program.OtherPlayer == otherPlayer);
        }
        else
        {
            running = runningPrograms.Find(program => program.CurrentProgram.Type == targetProgram.Type);
        }


        // Peaceful annexation is neither refunded nor removed; it loses its target and enters
        // cooldown instead.
        if (running != null && running.CurrentProgram.Type == Program.ProgramType.blocPeacefulAnnexation)
        {
            running.OtherPlayer = null;
            running.SetToCooldownState();
            NotifyProjectChange(running.CurrentProgram);
            return;
        }

        if (running != null)
        {
            if (!targetProgram.StayForever)
            {
                // A non-industry program that is not StayForever is queued for removal but is also
                // removed directly below. The queued entry is processed in the next Update.
                if (!isIndustry)
                    programsToRemove.Enqueue(running);

                if (isIndustry == true)
                {
                    projectImplementationSlotsInUse--;
                }
            }
            else
            {
                running.OnEnd();

                // A StayForever project or industry program is ended now and frees its slot.
                if (targetProgram.IsProject || isIndustry == true)
                {
                    projectImplementationSlotsInUse--;
                }
            }

            // Non-project programs refund their operation costs at one ratio, projects refund
            // their project costs at another, and the results are truncated: a cost of 101 at
            // ratio 0.75 gives 75.75, which becomes 75.
            if (!targetProgram.IsProject)
            {
                float refungRatio = GlobalManager.Instance.programs.programDissmistRefungMultiply;
                Owner.Economy.Money.ParameterValue += (int)(targetProgram.GetOperationCostMoney(Owner, otherPlayer) * refungRatio);
                Owner.ActionPoints.ParameterValue += (int)(targetProgram.GetOperationCostAp(Owner, otherPlayer) * refungRatio);
            }
            else
            {
                Project proj = running.CurrentProgram as Project;

                float refungRatio = GlobalManager.Instance.programs.projectInplementDissmistRefundMultiply;
                Owner.Economy.Money.ParameterValue += (int)(proj.GetProjectMoneyCost(Owner) * refungRatio);
                Owner.ActionPoints.ParameterValue += (int)(proj.GetProjectAPCost(Owner) * refungRatio);
            }

            running.OnCooldownEnd();

            NotifyProjectChange(running.CurrentProgram);
            runningPrograms.Remove(running);
        }

    }

    public void AddProgramToRemove(ProgramInProcess runningProgram)
    {
        // Null is ignored; the entry leaves the running list in the next Update.
        if (runningProgram != null)
        {
            programsToRemove.Enqueue(runningProgram);
        }
    }

    public void VerifyProjectLog(string projectId)
    {
        // For an active project, logs a warning for each forbidden project that is also active and
        // for each required project that is not.
        Project proj = GetProject(projectId);
        if (proj != null && proj.IsProjectActive)
        {
            string countryName = Owner.Country.id;
            var projectNamesList = GetProjectNamesFromList(proj.ForbiddenByProjectsList, true);
            DrawLogProjects(projectId, "[{0}] project [{1}] implemented with forbidden project [{2}]", projectNamesList);
            projectNamesList = GetProjectNamesFromList(proj.RequiredProjectsList, false);
            DrawLogProjects(projectId, "[{0}] project [{1}] implemented without  project [{2}]", projectNamesList);
        }
    }

    private void UpdateActiveProjectsMaintenance(bool force = false)
    {
        GlobalManager gm = GlobalManager.Instance;
        Timer time = gm.timer;

        // force bypasses the month-end test, as the load path does.
        if (time.CurrDayIsLastInTheMonth || force)
        {
            UpdateEffectsOnProvinceChange();
            for (int i = 0; i < Projects.Count; i++)
            {
                Projects[i].UpdateProjectMaintenance();
            }
        }
    }

    private void DrawLogProjects(string projectId, string textFormat, List<string> projectsList)
    {
        string countryName = Owner.Country.interialName;
        for (int i = 0; i < projectsList.Count; i++)
        {
            Debug.LogWarningFormat(textFormat, countryName, projectId, projectsList[i]);
        }
    }

    private List<string> GetProjectNamesFromList(List<Project> projectsList, bool active)
    {
        List<string> nameList = new List<string>();
        for (int i = 0; i < projectsList.Count; i++)
        {
            // Keeps names whose active flag equals active: true collects active projects, false
            // collects inactive ones.
            if (projectsList[i].IsProjectActive == active)
                nameList.Add(projectsList[i].Definition.name);
        }

        return nameList;
    }

    public void UnlockProjectOnStart(string projectId, bool ignoreIfImplemented = false)
    {
        // The name is resolved through the global template list to a pid, then to this player's
        // copy.
        Project temp = GlobalManager.Instance.programs.GetProjectFromName(projectId);
        if (temp != null)
        {
            Project proj = GetProject(temp.Pid);
            if (proj != null)
            {
                // Activates the project without cost or a running process; with
                // ignoreIfImplemented true an already Active project is left alone, and with false
                // its activation and effects are applied again.
                if (!ignoreIfImplemented || proj.State != Program.ProgramState.Active)
                {
                    proj.State = Program.ProgramState.Active;
                    proj.AfterActivity(Owner);
                    proj.ApplyEffects(Owner, true);

                    NotifyProjectChange(proj);
                }
            }
        }
    }

    public int GetProjectImplementationTime(Program project)
    {
        if (project.IsProject)
        {
            // The HDI curve gives the fraction to cut: a time of 10 with ratio 0.3 cuts
            // Mathf.RoundToInt(3) = 3, leaving 7; a ratio above 1 would go negative and is clamped
            // to 0.
            float ratio = GlobalManager.Instance.programs.ProjectImplementationTimeModifierToHDI.Evaluate(Owner.Economy.HDI.HdiLevel);
            int time = project.InplementationTime;
            int modTime = Mathf.RoundToInt(time * ratio);
            time -= modTime;
            time = Mathf.Clamp(time, 0, int.MaxValue);
            return time;
        }
        else
        {
            return project.InplementationTime;
        }
    }

    public bool StartProject(Project projectToActive)
    {
        Project proj = GetProject(projectToActive.Pid);
        bool result = false;

        if (proj != null)
        {
            // Starts from the current active flag, so the result is true if the project is already
            // active or if a process is started here.
            result = proj.IsProjectActive;
            if (proj.IsProjectReadyToActivation)
            {
                // A project starts only with an active parent, unless it is an industry program.
                if (proj.HaveActiveParent() || proj.IsIndustryProgram)
                {
                    ProgramInProcess runningProj = new ProgramInProcess(proj, Owner, null, null);
                    // Takes a slot and charges the project costs; Update frees the slot when the
                    // process activates.
                    projectImplementationSlotsInUse++;

                    proj.RunningProject = runningProj;
                    Owner.Economy.Money.ParameterValue -= proj.GetProjectMoneyCost(Owner);
                    Owner.ActionPoints.ParameterValue -= proj.GetProjectAPCost(Owner);

                    runningProj.OnStart();
                    runningPrograms.Add(runningProj);
                    result = true;
                    if (OnProjectChange != null)
                    {
                        OnProjectChange(proj);
                    }
                }
            }
        }

        return result;
    }

    public void EndProjectTree(string projectName)
    {
        Project proj = GetProject(projectName);
        if (proj != null)
        {
            EndProjectTree(proj.Pid);
        }
    }

    public void EndProjectTree(int projectPid)
    {
        Project proj = GetProject(projectPid);
        // Implementing processes of the project are dismissed first, with their refund, even when
        // the project is not active.
        CloseRunningProjects(proj);
        if (proj != null && proj.IsProjectActive)
        {
            // Children are ended before the parent, recursively.
            for (int i = 0; i < proj.ProjectChilds.Count; i++)
            {
                EndProjectTree(proj.ProjectChilds[i]);
            }

            EndProject(proj);
        }
    }

    public void EndProject(Project runningProject)
    {
        Project proj = GetProject(runningProject.Pid);
        if (proj != null && proj.IsProjectActive)
        {
            // Ending goes through a new process whose OnEnd runs here and which then stays in the
            // running list for Update to advance.
            ProgramInProcess runningProj = new ProgramInProcess(proj, Owner, null, null);

            proj.RunningProject = runningProj;
            runningProj.OnEnd();
            runningPrograms.Add(runningProj);
            Owner.Economy.StockExchange.CloseStockExchangeIfProjectsMissing();
            NotifyProjectChange(proj);

            GlobalPlayer ply;
            // Drops the definition from the global unique-project map if it is present.
            if (GlobalManager.Instance.programs.UniqueProjects.TryGetValue(proj.Definition, out ply))
            {
                GlobalManager.Instance.programs.UniqueProjects.Remove(proj.Definition);
            }
        }
    }

    public void SetProjectImplementationSlotsForScore(int newValue)
    {
        // The value passes through the score modifier, and its result is what gets stored.
        ProjectImplementationScoreSlots = SetModifierValue(newValue, ScoreSlotsModifier);
    }

    public void ReleaseManager()
    {
        if (GlobalManager.Instance != null)
        {
            // Undoes the constructor's subscription; without it, the manager's event keeps calling
            // this instance.
            GlobalManager.Instance.programs.OnUniqueProjectImplemented -= OnUniqueAlreadyImplemented;
        }
    }

    /// <summary>
    /// CUSTOM: After modifiers creation, set base values for modifiers
    /// </summary>
    protected override void OnAfterModifiersCreated()
    {
        // The modifiers are picked by the Modifiers enum values, and the score modifier starts at
        // 0.
        BaseSlotsModifier = StaticModificator[(int)Modifiers.BASE_SLOTS];
        ScoreSlotsModifier = StaticModificator[(int)Modifiers.SLOTS_FOR_SCORE];
        SetModifierValue(0, ScoreSlotsModifier);
    }
}
