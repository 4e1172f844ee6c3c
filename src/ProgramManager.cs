/*
 * Holds the program and spy-operation templates set in the Unity inspector and builds the
 * national-project templates from the scenario. It also opens the confirmation popups that start,
 * dismiss or end them. OnStart must run before any lookup, since it creates UniqueProjects and
 * assigns the pids the Get methods search by. Programs get their type value, spy operations
 * SpyOpertionOffset plus type, and projects ProjectStartOffset plus category times
 * ProjectMaxPerCategory plus a running index. Each popup gets a callback that, once confirmed,
 * hands the work to the player's own program list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.UI.View.Controls;
using System.IO;

public class ProgramManager : MonoBehaviour, iSaver
{
    /// <summary>
    /// Pid of all projects starts with this value
    /// </summary>
    public const int ProjectStartOffset = 2000;

    /// <summary>
    /// Pids of projects are up to this value (+ProjectStartOffset)
    /// </summary>
    public const int ProjectMaxPerCategory = 500;

    /// <summary>
    /// Pid of all spy operations starts with this value
    /// </summary>
    public const int SpyOpertionOffset = 1500;

    [SerializeField]
    private Sprite noEffectInProjectIcon;

    [SerializeField]
    private AnimationCurve projectImplementationTimeModifierToHDI = new AnimationCurve();

    [SerializeField]
    private string spyOperationFailedTitleKey = "SPY_OPERATION_FAIL";

    [SerializeField]
    private string playerSpyOperationFailMessageKey = "SPY_OPERATION_PLAYER_FAIL";
    [SerializeField]
    private string spyOperationFailAgainstPlayerMessageKey = "SPY_OPERATION_AGAINST_HUMAN_FAIL";

    public float programDissmistRefungMultiply = 1f;
    public float projectInplementDissmistRefundMultiply = 1f;
    public float projectActiveDissmisRefungMultiply = 1f;
    public float unitBuildProgramDissmistRefundMultiply = 1f;

    [SerializeField]
    private int latestDayToStartSpyByAI = 100;

    /// <summary>
    /// Serialized by Unity but hidden in the inspector; OnStart reassigns the pids of these
    /// templates each time it runs.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private List<Program> programs = new List<Program>();
    [HideInInspector]
    [SerializeField]
    private List<SpyOperation> spyOperations = new List<SpyOperation>();

    /// <summary>
    /// Not serialized by Unity; LoadProjects rebuilds it from the scenario on every OnStart.
    /// </summary>
    private List<Project> projects = new List<Project>();

    public int additionalPercentageForCulture = 10;

    public event Action<ProjectDefinition, GlobalPlayer> OnUniqueProjectImplemented;

    [Header("SpyDisableStock HACK")]
    [SerializeField]
    private string spyDisableStockSuccessKey = string.Empty;

    [SerializeField]
    private string spyDisableStockFailKey = string.Empty;

    public AnimationCurve ProjectImplementationTimeModifierToHDI
    {
        get
        {
            return projectImplementationTimeModifierToHDI;
        }
    }

    public string SpyOperationFailedTitleKey
    {
        get
        {
            return spyOperationFailedTitleKey;
        }
    }

    public string PlayerSpyOperationFailMessageKey
    {
        get
        {
            return playerSpyOperationFailMessageKey;
        }
    }

    public string SpyOperationFailAgainstPlayerMessageKey
    {
        get
        {
            return spyOperationFailAgainstPlayerMessageKey;
        }
    }

    public int LatestDayToStartSpyByAI
    {
        get
        {
            return latestDayToStartSpyByAI;
        }

        set
        {
            latestDayToStartSpyByAI = value;
        }
    }

    public List<Program> Programs
    {
        get
        {
            return programs;
        }
    }

    public List<SpyOperation> SpyOperations
    {
        get
        {
            return spyOperations;
        }

        set
        {
            spyOperations = value;
        }
    }

    public List<Project> Projects
    {
        get
        {
            return projects;
        }
    }

    /// <summary>
    /// Maps each unique project definition to the first player who implemented it; created empty in
    /// OnStart.
    /// </summary>
    public Dictionary<ProjectDefinition, GlobalPlayer> UniqueProjects { get; set; }

    public string SpyDisableStockSuccessKey
    {
        get { return spyDisableStockSuccessKey; }
    }

    public string SpyDisableStockFailKey
    {
        get { return spyDisableStockFailKey; }
    }

    public Sprite NoEffectInProjectIcon
    {
        get { return noEffectInProjectIcon; }
    }

    public int BaseImplementationSlots { get; set; }

    #region Initialize

    /// <summary>
    /// Loads localization for every program and spy operation and sets their pids. For example, a
    /// spy operation whose type value is 7 gets pid 1507.
    /// </summary>
    public void OnStart()
    {
        UniqueProjects = new Dictionary<ProjectDefinition, GlobalPlayer>();
        for (int i = 0; i < programs.Count; ++i)
        {
            Program program = programs[i];

            program.LoadLocalization();
            program.Pid = (int)programs[i].Type;
        }

        for (int i = 0; i < spyOperations.Count; ++i)
        {
            spyOperations[i].LoadLocalization();
            spyOperations[i].Pid = ProgramManager.SpyOpertionOffset + (int)spyOperations[i].Type;
        }

        LoadProjects(GlobalManager.Instance.Scenario.projectsAsset);
    }

    /// <summary>
    /// Builds the project templates from the scenario's categories: each tree from its root
    /// definitions, with pid ProjectStartOffset + category * ProjectMaxPerCategory + index in the
    /// category, parent and child pids, and a setup tool with no overrides where none is set.
    /// </summary>
    private void LoadProjects(ProjectsDataBase projectsAsset)
    {
        projects.Clear();
        BaseImplementationSlots = projectsAsset.BaseImplementationSlots;
        List<NationalProjects> categories = projectsAsset.NationalProjects.ProjetCategories;
        for (int c = 0; c < categories.Count; c++)
        {
            // The index restarts for each category and keeps counting across all of its root
            // trees. Pids therefore stay distinct only while a category holds at most
            // ProjectMaxPerCategory definitions.
            int index = 0;
            for (int i = 0; i < categories[c].definitions.Count; i++)
            {
                AddProjectTree(categories[c].definitions[i], null, c, 0, ref index);
            }
        }
    }

    /// <summary>
    /// Numbers definitions depth-first, each parent before its children. In category 1, the first
    /// root gets 2500, its first child 2501 and that child's child 2502; the next root carries on
    /// from there. The definition's pid is set before the Project is built from it, and the parent
    /// link is recorded on both sides before recursing.
    /// </summary>
    private void AddProjectTree(ProjectDefinition definition, Project parent, int category, int depth, ref int index)
    {
        definition.Pid = ProjectStartOffset + category * ProjectMaxPerCategory + index;
        index++;
        definition.DepthInTree = depth;
        if (definition.SetupTool == null)
        {
            definition.SetupTool = ScriptableObject.CreateInstance<ProjectDefinitionSetupTool>();
        }
        definition.LoadLocalization();

        Project project = new Project(definition);
        if (parent != null)
        {
            project.ProjectParent = parent.Pid;
            parent.ProjectChilds.Add(project.Pid);
        }
        projects.Add(project);

        for (int i = 0; i < definition.list.Count; i++)
        {
            AddProjectTree(definition.list[i], project, category, depth + 1, ref index);
        }
    }

    /// <summary>
    /// Ignores non-unique projects and records only the first player to implement a unique one.
    /// Later calls for the same definition find that player and return early, so
    /// OnUniqueProjectImplemented fires at most once per definition.
    /// </summary>
    public void UniqueProjectImplemented(GlobalPlayer player, Project project)
    {
        if (!project.IsUnique)
        {
            return;
        }

        GlobalPlayer pr;
        UniqueProjects.TryGetValue(project.Definition, out pr);
        if (pr != null)
        {
            return;
        }

        UniqueProjects.Add(project.Definition, player);

        if (OnUniqueProjectImplemented != null)
        {
            OnUniqueProjectImplemented(project.Definition, player);
        }
    }

    /// <summary>
    /// Non-unique projects are always available; a unique one only while no player is recorded for
    /// its definition. UniqueProjects must already exist, so OnStart has to have run.
    /// </summary>
    public bool IsUniqueProjectAvailable(Project project)
    {
        if (!project.IsUnique)
        {
            return true;
        }

        GlobalPlayer pr;
        UniqueProjects.TryGetValue(project.Definition, out pr);
        return pr == null;
    }

    #endregion

    #region Get

    /// <summary>
    /// Returns the first matching template, or null when none matches; the same holds for the other
    /// lookups below.
    /// </summary>
    public Program GetProgram(Program.ProgramType programType)
    {
        return programs.Find(currentProgram => currentProgram.Type == programType);
    }

    public Program GetProgram(int pid)
    {
        return programs.Find(currentProgram => currentProgram.Pid == pid);
    }

    /// <summary>
    /// Takes the type value, not the full pid, because the offset is added here; passing 3 searches
    /// for pid 1503.
    /// </summary>
    public SpyOperation GetSpyOperation(int pid)
    {
        pid += SpyOpertionOffset;

        return spyOperations.Find(currentOperation => currentOperation.Pid == pid);
    }

    public SpyOperation GetSpyOperation(Program.ProgramType type)
    {
        return spyOperations.Find(currentOperation => currentOperation.Type == type);
    }

    public Project GetProject(int pid)
    {
        return Projects.Find(currentProject => currentProject.Pid == pid);
    }

    public Project GetProjectFromName(string id)
    {
        return Projects.Find(currentProject => currentProject.Name == id);
    }

    public ProgramInProcess GetRunningProgram(GlobalPlayer player, GlobalPlayer otherPlayer, int pid)
    {
        return player.Programs.GetRunningProgram(pid, otherPlayer);
    }

    public ProgramInProcess GetRunningProgram(GlobalPlayer player, int pid)
    {
        return player.Programs.GetRunningProgram(pid);
    }

    public bool IsProgramRuning(GlobalPlayer player, GlobalPlayer other, int pid)
    {
        return player.Programs.IsProgramRuning(other, pid);
    }

    public bool IsProgramRuning(GlobalPlayer player, int pid)
    {
        return player.Programs.IsProgramRuning(pid);
    }

    /// <summary>
    /// Success chance in percent, 100 minus the operation's fail chance for this player, or 0 when
    /// no operation matches. The pid here is the type value, since GetSpyOperation adds the offset.
    /// </summary>
    public int GetSpyOperationChance(int pid, GlobalPlayer player)
    {
        var spyOperation = GetSpyOperation(pid);

        if (spyOperation != null)
        {
            return 100 - spyOperation.GetChanceToFailUseByPlayer(player);
        }

        return 0;
    }

    #endregion

    #region Projekt

    /// <summary>
    /// Starts the project only when one with that name exists; otherwise NullCheck.IsNull gets a
    /// message naming the project and the player's country.
    /// </summary>
    public void ImplementProject(GlobalPlayer player, string projectName)
    {
        var project = GetProjectFromName(projectName);

        if (!NullCheck.IsNull(project, string.Format("Project with name \"{0}\" set for {1} does not exist.", projectName, player.Country.interialName)))
        {
            player.Programs.StartProject(project);
        }
    }

    #endregion

    #region Window
    /// <summary>
    /// Rejects a missing starter and a program aimed at its own starter. The province is whichever
    /// province the camera selector currently has selected.
    /// </summary>
    public void ShowProgramWindow(GlobalPlayer playerWhoWantStart, GlobalPlayer otherPlayer, Program.ProgramType type, int customImplementationTime = -1)
    {
        // Don't consider invalid input
        if (playerWhoWantStart == null || playerWhoWantStart == otherPlayer)
        {
            return;
        }

        var province = GlobalManager.Instance.camSelector.SelectedPlayerProvince;

        var program = GetProgram(type);

        // A positive custom time is written into the shared template, so it stays for every later
        // use of that program type.
        if (customImplementationTime > 0)
        {
            program.InplementationTime = customImplementationTime;
        }
        
        // Show program construction popup, if the player can start the program
        if (playerWhoWantStart.Programs.CanImplementProgram(otherPlayer, program) || type == Program.ProgramType.blocPeacefulAnnexation)
        {
            // Check, if the player has sufficient resources
            bool allow = program.HaveResources(playerWhoWantStart, otherPlayer);
            // allow is evaluated once, before the popup opens, and the popup is shown even without
            // resources; the confirm callback starts the program only if allow was true. Bloc
            // peaceful annexation bypasses the CanImplementProgram check above.
            UiProgramInplementWindow programWindow = UnityUiRoot.Instance.ProgramWindow;
            programWindow.LoadProgram(playerWhoWantStart, otherPlayer, program, province);
            programWindow.ShowProgramPopup(allow, () =>
            {
                if (allow)
                {
                    playerWhoWantStart.Programs.ImplementProgram(program, otherPlayer, province, false, -1);
                }
            }, null);
        }
    }

    /// <summary>
    /// Same flow as ShowProgramWindow for spy operations, but with no custom time and no type that
    /// skips the CanImplementSpyOperation check.
    /// </summary>
    public void ShowSpyOperationWindow(GlobalPlayer playerWhoWantStart, GlobalPlayer otherPlayer, Program.ProgramType tp)
    {
        if (playerWhoWantStart == null || playerWhoWantStart == otherPlayer)
        {
            return;
        }

        var province = GlobalManager.Instance.camSelector.SelectedPlayerProvince;
        SpyOperation spy = GetSpyOperation(tp);

        if (playerWhoWantStart.Programs.CanImplementSpyOperation(otherPlayer, spy))
        {
            bool allow = spy.HaveResources(playerWhoWantStart, otherPlayer);
            UnityUiRoot.Instance.ProgramWindow.LoadSpyOperation(playerWhoWantStart, otherPlayer, spy, province);
            
            UnityUiRoot.Instance.ProgramWindow.ShowProgramPopup(
                allow,
                () =>
                {
                    if (allow)
                    {
                        playerWhoWantStart.Programs.ImplementProgram(spy, otherPlayer, province, false, -1);
                    }
                }, null);
        }
    }

    /// <summary>
    /// Shows the refund popup for a running program. On confirm, the owner's list dismisses it,
    /// identified by program and other player.
    /// </summary>
    public void DismistPorgram(ProgramInProcess process)
    {
        if (process == null || process.Owner == null)
        {
            return;
        }

        Program program = process.CurrentProgram;
        UnityUiRoot.Instance.ProgramWindow.LoadProgramRefund(process.Owner, process.OtherPlayer, program, process.SelectedProvince);

        UnityUiRoot.Instance.ProgramWindow.ShowRefundPopup(() =>
            {
                process.Owner.Programs.DismistProgram(program, process.OtherPlayer);
            }, null);
    }

    /// <summary>
    /// Offers a project only when it is in the player's list and ready to activate. The confirm
    /// callback starts it only if resources were there when the popup opened.
    /// </summary>
    public void ShowProjektWindow(GlobalPlayer playerWhoWantStart, int pid, bool showOnFullscreenMode = false)
    {
        if (playerWhoWantStart == null)
        {
            return;
        }

        Project project = playerWhoWantStart.Programs.GetProject(pid);

        if (project != null && project.IsProjectReadyToActivation == true)
        {
            bool allow = project.HaveResources(playerWhoWantStart, null);
            UiProgramInplementWindow programWindow = UnityUiRoot.Instance.ProgramWindow;
            programWindow.LoadProject(playerWhoWantStart, project);
            programWindow.ShowProjectPopup(allow, () =>
            {
                if (allow == true)
                {
                    playerWhoWantStart.Programs.StartProject(project);
                }
            }, null);
        }
    }

    /// <summary>
    /// Offers ending only for an active project; confirming ends it without any resource check.
    /// </summary>
    public void ShowProjektEndWindow(GlobalPlayer playerWhoWantStart, int pid, bool showOnFullscreenMode = false)
    {
        if (playerWhoWantStart == null)
        {
            return;
        }

        var project = playerWhoWantStart.Programs.GetProject(pid);
        if (project != null && project.IsProjectActive == true)
        {
            UiProgramInplementWindow programWindow = UnityUiRoot.Instance.ProgramWindow;
            programWindow.LoadProjectRefund(playerWhoWantStart, project, false);
            programWindow.ShowRefundProjectPopup(() =>
            {
                playerWhoWantStart.Programs.EndProject(project);
            }, null);
        }
    }

    #endregion

    #region Programs

    /// <summary>
    /// Resolves the template by type and delegates; a type with no template, or one that is not
    /// hidden, does nothing.
    /// </summary>
    public void ImplememntHiddenProgram(GlobalPlayer playerA, GlobalPlayer playerB, Program.ProgramType programType)
    {
        var program = GetProgram(programType);

        ImplementHiddenProgram(playerA, playerB, program);
    }

    /// <summary>
    /// Starts the program with no province and the fourth argument true, where the popup paths pass
    /// false.
    /// </summary>
    public void ImplementHiddenProgram(GlobalPlayer owner, GlobalPlayer otherPlayer, Program program)
    {
        if (program != null && program.IsHiden == true)
        {
            owner.Programs.ImplementProgram(program, otherPlayer, null, true, -1);
        }
    }

    #endregion

    /// <summary>
    /// Matches on ProgramId rather than Pid or type, and returns null when nothing matches.
    /// </summary>
    public SpyOperation GetSpyOperationByName(string operationId)
    {
        SpyOperation operation = SpyOperations.Find(currentSpyOperation => currentSpyOperation.ProgramId == operationId);

        return operation;
    }

    #region Save&Load

    /// <summary>
    /// Nothing is saved or loaded by this class; the templates come from the inspector and the
    /// scenario and are rebuilt by OnStart.
    /// </summary>
    public void StartNew()
    {
    }

    public void SaveState(BinaryWriter bw)
    {
    }

    public void LoadState(BinaryReader br)
    {
    }

    #endregion

}
