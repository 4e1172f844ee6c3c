/*
 * Runs a pool of tasks on the global timer loop. Start indexes taskList by uniqueId and fills the
 * candidate pool, then registers with the timer so Tick runs each update. Tick may activate one
 * candidate while fewer than maxActiveTasks are active, then completes at most one active task
 * whose conditions hold, putting it on cooldown. An attached CountryTaskManager can drop ids from
 * the pool and serves as a fallback for id lookups. TaskManagerSaveState carries both managers'
 * tasks in a binary-stream or ISerializable form, and LoadValues maps the saved copies back onto
 * live Task instances by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaskManager : MonoBehaviour, ITick, iSaver
{
   
    /// <summary>
    /// Authored task list. Start copies each entry into tasksToChoose and the dictionary and makes
    /// it available from time 1.
    /// </summary>
    [HideInInspector]
    public List<Task> taskList;
    [SerializeField]
    private bool chooseNoneRandomFromAllTasks = false;
    [SerializeField]
    private bool checkTasksOnFirstDay = false;

    /// <summary>
    /// Candidate pool. Tasks stay in it while active and after completion; ChooseTask skips them
    /// through IsActive and DayWhenBeAviable.
    /// </summary>
    private List<Task> tasksToChoose = new List<Task>();
    private List<Task> activeTasks = new List<Task>();

    /// <summary>
    /// Keyed by uniqueId. On a duplicate id the first task keeps the key.
    /// </summary>
    private Dictionary<string, Task> tasksDictionary = new Dictionary<string, Task>();

    /// <summary>
    /// Tick activates at most one task per call, so with 3 it takes at least three ticks to fill
    /// the slots.
    /// </summary>
    public int maxActiveTasks = 3;
    /// <summary>
    /// Added to the current time in DeactivateTask: a task finished or resigned at time 40 becomes
    /// available again at 70.
    /// </summary>
    public int taskCooldownAfterComplet = 30;
    [SerializeField]
    private string noTaskAvailableKey = "NO_TASKS_AVAILABLE";
    [SerializeField]
    private string youWillLoseKey = "YOU_WILL_LOSE";
    [SerializeField]
    private string scorePointsKey = "SCORE_POINTS";
    [SerializeField]
    private string doYouWantResignKey = "DO_YOU_WANT_RESIGN_TASK";

    public Scenario scenario;

    

    /// <summary>
    /// Shared by all instances and read only when registering with the timer in Start or
    /// LoadValues.
    /// </summary>
    public static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;

    public string NoTaskAvailableKey
    {
        get { return noTaskAvailableKey; }
    }

    public List<Task> ActiveTasks
    {
        get { return activeTasks; }
    }

    private bool newTask = false;
    /// <summary>
    /// The getter also reports the country manager's flag; the setter only writes the local one.
    /// Tick overwrites it on every tick that tries a choice, so it holds the result of the last
    /// attempt.
    /// </summary>
    public bool NewTask
    {
        get
        {
            if (AdditionalTasksManager != null)
            {
                return newTask || AdditionalTasksManager.NewTask;
            }

            return newTask;
        }
        set
        {
            newTask = value;
        }
    }

    public Dictionary<string, Task> TasksDictionary
    {
        get
        {

            return tasksDictionary;
        }
    }
    /// <summary>
    /// Set by CreateAdditionalTasks or LoadAdditionalTasksManager; stays null when the country
    /// offers none.
    /// </summary>
    public CountryTaskManager AdditionalTasksManager
    {
        get;
        set;
    }

    private bool TasksAlreadyChecked
    {
        get;
        set;
    }

    /// <summary>
    /// Returns early when the dictionary is already filled, which happens when LoadValues ran first
    /// and has already registered with the timer; this keeps the manager from registering twice.
    /// </summary>
    protected virtual void Start()
    {
        if (TasksDictionary != null && TasksDictionary.Count > 0)
        {
            return;
        }

        for (int i = 0; i < taskList.Count; i++)
        {
            taskList[i].DayWhenBeAviable = 1;
            // A duplicate id still enters the pool; only its dictionary entry is skipped.
            tasksToChoose.Add(taskList[i]);

            if (TasksDictionary.ContainsKey(taskList[i].uniqueId))
            {
                Debug.LogWarningFormat("task '{0}' already in database", taskList[i].uniqueId);
                continue;
            }

            TasksDictionary.Add(taskList[i].uniqueId, taskList[i]);
        }

        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
    }

    public void StartNew()
    {
    }

    /// <summary>
    /// Runs only with a player and only while no country manager is attached. It clones the
    /// country's CountryTaskManager under this transform, then for each non-empty id in
    /// MainTasksToRemove drops the first matching candidate and its dictionary key. The main
    /// manager can then no longer pick that task, and GetTaskById falls back to the country manager
    /// for it.
    /// </summary>
    public void CreateAdditionalTasks()
    {
        var player = GlobalManager.Instance.Player;
        if (player != null && AdditionalTasksManager == null)
        {
            var countryTasks = player.Country.GetAdditionalTasks();
            if (countryTasks != null)
            {
                AdditionalTasksManager = Instantiate(countryTasks);
                AdditionalTasksManager.transform.SetParent(transform);
                int indexToRemove;
                for (int i = 0; i < AdditionalTasksManager.MainTasksToRemove.Count; i++)
                {
                    if (string.IsNullOrEmpty(AdditionalTasksManager.MainTasksToRemove[i]))
                    {
                        continue;
                    }

                    indexToRemove = -1;
                    for (int j = 0; j < tasksToChoose.Count; j++)
                    {
                        if (tasksToChoose[j].uniqueId == AdditionalTasksManager.MainTasksToRemove[i])
                        {
                            indexToRemove = j;
                            break;
                        }
                    }

                    // An id not found in the pool leaves the dictionary untouched.
                    if (indexToRemove >= 0)
                    {
                        tasksToChoose.RemoveAt(indexToRemove);
                        TasksDictionary.Remove(AdditionalTasksManager.MainTasksToRemove[i]);
                    }
                }
            }
        }
    }

    public void SaveState(System.IO.BinaryWriter bw)
    {

    }

    public void LoadState(System.IO.BinaryReader br)
    {
        var worldData = GlobalManager.Instance.WorldData;
    }

    /// <summary>
    /// Order per tick: optional one-time check, then filling free slots, then completion.
    /// ChooseTask refuses tasks whose conditions already hold, so a task normally does not complete
    /// on the tick it was activated.
    /// </summary>
    public void Tick()
    {
        if (checkTasksOnFirstDay)
        {
            if (!TasksAlreadyChecked)
            {
                CheckTasks();
                TasksAlreadyChecked = true;
            }
        }

        if (activeTasks.Count < maxActiveTasks)
        {
            if (chooseNoneRandomFromAllTasks)
            {
                NewTask = ChoseTaskFromAll();
            }
            else
            {
                NewTask = ChoseRandomTask();
            }
        }
        // TaskComplet removes the task from ActiveTasks, so the loop stops after the first
        // completion; a second satisfied task waits for the next tick.
        for (int i = 0; i < ActiveTasks.Count; i++)
        {
            if (ActiveTasks[i].CheckConditions(GlobalManager.Instance.Player))
            {
                ActiveTasks[i].TaskAlreadyCompleted = true;
                TaskComplet(ActiveTasks[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Acts only on a task found in the active list (reference equality). The popup text reads like
    /// "&lt;lose text&gt; 5 &lt;points text&gt;" for scoreWhenResign 5. Only the yes branch
    /// subtracts the score, deactivates the task (starting its cooldown) and refreshes the task
    /// window; the no callback is null.
    /// </summary>
    public void ResignTask(Task task)
    {
        var taskToResign = activeTasks.Find(tsk => tsk == task);

        if (taskToResign == null)
        {
            return;
        }

        var lm = LanguageManager.Instance;
        string text = string.Format("{0} {1} {2}", lm.GetValue(youWillLoseKey), taskToResign.scoreWhenResign.ToString(), lm.GetValue(scorePointsKey));

        UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(() =>
        {
            GlobalManager.Instance.Player.AddScorePoints(-(taskToResign.scoreWhenResign));
            DeactivateTask(taskToResign);
            UnityUiRoot.Instance.TaskWindow.RefreshTask();
        }, null, lm.GetValue(doYouWantResignKey), text, UiPopupSetupManager.PopupType.taskRefuse, true);
    }

    /// <summary>
    /// Checks the main dictionary first, then the country manager's; an id known to neither gives
    /// false. A task found in the main dictionary answers even when its flag is false.
    /// </summary>
    public bool WasTaskCompleted(string taskId)
    {
        Task task;
        TasksDictionary.TryGetValue(taskId, out task);
        if (task != null)
        {
            return task.TaskAlreadyCompleted;
        }

        if (AdditionalTasksManager != null)
        {
            AdditionalTasksManager.TasksDictionary.TryGetValue(taskId, out task);
            if (task != null)
            {
                return task.TaskAlreadyCompleted;
            }
        }


        return false;
    }

    /// <summary>
    /// Same lookup order as WasTaskCompleted; returns null when neither dictionary knows the id.
    /// </summary>
    public Task GetTaskById(string taskId)
    {
        Task task = null;
        TasksDictionary.TryGetValue(taskId, out task);
        if (task != null)
        {
            return task;
        }

        if (AdditionalTasksManager != null)
        {
            AdditionalTasksManager.TasksDictionary.TryGetValue(taskId, out task);
        }

        return task;
    }

    /// <summary>
    /// Builds 20 numeric strings, each Random.Range(0, 100), so 0 to 99, and hands the same list to
    /// every candidate's CheckTask.
    /// </summary>
    public void CheckTasks()
    {
        var names = new List<string>();
        for (int i = 0; i < 20; i++)
        {
            names.Add(UnityEngine.Random.Range(0, 100).ToString());
        }

        for (int i = 0; i < tasksToChoose.Count; i++)
        {
            tasksToChoose[i].CheckTask(names);
        }
    }

    private void TaskComplet(Task taskComplet)
    {
        // The completion popup is shown before the task is deactivated and put on cooldown.
        UnityUiRoot.Instance.TaskCompletPopup.ShowTaskCompleteWindow(taskComplet, GlobalManager.Instance.Player);

        DeactivateTask(taskComplet);
    }

    /// <summary>
    /// Clears the active flag, removes the task from the active list and clears its tutorial hint.
    /// The task stays in tasksToChoose, so it can be picked again once the current time reaches the
    /// new DayWhenBeAviable.
    /// </summary>
    private void DeactivateTask(Task task)
    {
        task.IsActive = false;
        activeTasks.Remove(task);
        if (!string.IsNullOrEmpty(task.TutorialToShow))
        {
            GlobalManager.Instance.tutorials.ClearTutorialHint(task.TutorialToShow);
        }
        task.DayWhenBeAviable = GlobalManager.Instance.timer.GetCurentTime() + taskCooldownAfterComplet;
    }

    /// <summary>
    /// Not a pure query: on success it activates the task with all of ChooseTask's side effects.
    /// </summary>
    public bool CanTaskBeChosen(Task taskToChoose)
    {
        return ChooseTask(taskToChoose);
    }

    /// <summary>
    /// Steps in order: not active and cooldown over, country filter, target player selection,
    /// trigger conditions, condition setup, then a rejection if the conditions already hold, so a
    /// task is never offered already finished. A task rejected at the trigger or condition check
    /// keeps the target and conditions set on it. On acceptance it is activated, its tutorial is
    /// set, the window may open, a notification and sound are played, and true is returned.
    /// </summary>
    private bool ChooseTask(Task chooseTask)
    {
        var player = GlobalManager.Instance.Player;
        if (!chooseTask.IsActive && chooseTask.DayWhenBeAviable <= GlobalManager.Instance.timer.GetCurentTime())
        {
            if (chooseTask.specificForCountry && player.Country.id != chooseTask.specificCountrytId)
            {
                return false;
            }

            chooseTask.SelectTargetPlayer(player, chooseTask.TargetPlayerSelectionId);

            if (!chooseTask.CheckTriggerConditions(player))
            {
                return false;
            }

            chooseTask.SetupConditions(player);

            if (chooseTask.CheckConditions(player))
            {
                return false;
            }

            chooseTask.IsActive = true;
            activeTasks.Add(chooseTask);
            if (!string.IsNullOrEmpty(chooseTask.TutorialToShow))
            {
                GlobalManager.Instance.tutorials.SetCurrentTutorial(chooseTask.TutorialToShow);
            }

            var globalUi = UnityUiRoot.Instance;

            // Opens the task window only for tasks flagged for it, and only if the window is
            // neither visible nor already queued next.
            if (chooseTask.ShowTasksWindow && !globalUi.TaskWindow.IsWindowVisible && !globalUi.WindowsManager.IsWindowNextToShow(globalUi.TaskWindow))
            {
                UnityUiRoot.Instance.TaskWindow.Show();
            }

            var notifCenter = GlobalManager.Instance.notificationCenter;
            HintNotification notif = new HintNotification(notifCenter.HintsLocalizationKeys.NewTask, chooseTask.title);
            notifCenter.PushNotification(notif);

            var sm = GlobalManager.Instance.SoundManager;
            if (sm != null)
            {
                sm.PlaySound(sm.NewTaskSound);
            }

            UnityUiRoot.Instance.TaskWindow.RefreshTask();

            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops at the first task ChooseTask accepts, so earlier entries in the pool are favoured.
    /// </summary>
    private bool ChoseTaskFromAll()
    {
        if (tasksToChoose == null || tasksToChoose.Count == 0)
        {
            return false;
        }
        for (int i = 0; i < tasksToChoose.Count; i++)
        {
            if (ChooseTask(tasksToChoose[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the index is always valid. Only
    /// one candidate is tried per tick; if it is rejected, no task starts this tick even when
    /// others could.
    /// </summary>
    private bool ChoseRandomTask()
    {
        if (tasksToChoose == null || tasksToChoose.Count == 0)
        {
            return false;
        }

        var task = tasksToChoose[UnityEngine.Random.Range(0, tasksToChoose.Count)];

        return ChooseTask(task);

    }

    /// <summary>
    /// Runs CheckIsSetupCorrectly on the authored tasks and on every task of every country's
    /// additional managers in the scenario, skipping null manager entries.
    /// </summary>
    public void CheckSetupOfAllTasks()
    {
        for (int i = 0; i < taskList.Count; i++)
        {
            taskList[i].CheckIsSetupCorrectly();
        }

        List<Country> _countries = GlobalManager.Instance.Scenario.countries;
        for (int i = 0; i < _countries.Count; i++)
        {
            if (_countries[i].AdditionalTasks.Count > 0)
            {
                for (int j = 0; j < _countries[i].AdditionalTasks.Count; j++)
                {
                    if (_countries[i].AdditionalTasks[j] != null)
                    {
                        for (int k = 0; k < _countries[i].AdditionalTasks[j].TaskList.Count; k++)
                        {
                            _countries[i].AdditionalTasks[j].TaskList[k].CheckIsSetupCorrectly();
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// When the dictionary is still empty (Start has not run), builds it from taskList and
    /// registers with the timer; tasksToChoose is then rebuilt from the save and not from taskList.
    /// Saved tasks are matched to live instances by uniqueId through GetTaskById, values are copied
    /// onto them, and ids neither dictionary knows are dropped.
    /// </summary>
    public void LoadValues(TaskManagerSaveState source)
    {
        if (TasksDictionary.Count == 0)
        {
            for (int i = 0; i < taskList.Count; i++)
            {
                if (TasksDictionary.ContainsKey(taskList[i].uniqueId))
                {
                    continue;
                }
                TasksDictionary.Add(taskList[i].uniqueId, taskList[i]);
            }
            GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
        }
        Task task = null;
        // Restores only the local flag; the country manager's flag is restored through its own
        // LoadValues.
        NewTask = source.NewTask;

        ActiveTasks.Clear();
        // This local shadows the field, which is reached here through the ActiveTasks property.
        var activeTasks = source.ActiveTasks;
        for (int i = 0; i < activeTasks.Count; i++)
        {
            task = GetTaskById(activeTasks[i].uniqueId);

            if (task == null)
            {
                continue;
            }

            task.LoadValues(activeTasks[i]);
            if (!string.IsNullOrEmpty(task.TutorialToShow))
            {
                // Re-sets the tutorial for each restored active task, as ChooseTask does on
                // activation.
                GlobalManager.Instance.tutorials.SetCurrentTutorial(task.TutorialToShow);
            }
            ActiveTasks.Add(task);


        }

        // The prefix is needed because the local below shadows the field.
        this.tasksToChoose.Clear();
        var tasksToChoose = source.TasksToChoose;
        for (int i = 0; i < tasksToChoose.Count; i++)
        {
            task = GetTaskById(tasksToChoose[i].uniqueId);

            if (task == null)
            {
                continue;
            }

            task.LoadValues(tasksToChoose[i]);
            this.tasksToChoose.Add(task);
        }

        // Runs last, so the lookups above only fall back to a country manager that was already
        // attached before loading.
        LoadAdditionalTasksManager(source);
    }

    /// <summary>
    /// The new lists hold the same Task references as the live lists. AdditionalTasksManagerId is
    /// not set here; the save writers read ManagerId from the manager itself.
    /// </summary>
    public TaskManagerSaveState GetManagerSaveState()
    {
        TaskManagerSaveState saveState = new TaskManagerSaveState();

        saveState.ActiveTasks = new List<Task>(ActiveTasks);
        saveState.TasksToChoose = new List<Task>(tasksToChoose);
        if (AdditionalTasksManager != null)
        {
            saveState.AdditionalTasksManager = AdditionalTasksManager;
            saveState.AdditionalTaskManagerPlayerId = GlobalManager.Instance.Player.ID;

        }


        return saveState;

    }

    /// <summary>
    /// Builds a fresh state from the stream; applying it is left to LoadValues.
    /// </summary>
    internal TaskManagerSaveState LoadObject(System.IO.BinaryReader reader)
    {
        TaskManagerSaveState saveState = new TaskManagerSaveState();
        saveState.LoadObject(reader);
        return saveState;
    }

    /// <summary>
    /// Same content as GetManagerSaveState, written straight to the stream.
    /// </summary>
    internal void SaveObject(System.IO.BinaryWriter writer)
    {
        TaskManagerSaveState saveState = new TaskManagerSaveState();

        saveState.ActiveTasks = new List<Task>(ActiveTasks);
        saveState.TasksToChoose = new List<Task>(tasksToChoose);
        if (AdditionalTasksManager != null)
        {
            saveState.AdditionalTasksManager = AdditionalTasksManager;
            saveState.AdditionalTaskManagerPlayerId = GlobalManager.Instance.Player.ID;
        }

        saveState.SaveObject(writer);
    }

    /// <summary>
    /// Needs a non-negative owner id and a non-empty manager id; the loaders set -1 and an empty
    /// string when the save had no country manager. Clones the owner country's manager matching
    /// that id, parents it here and lets it restore itself from the same save state. If the player
    /// or the manager is not found, nothing changes.
    /// </summary>
    private void LoadAdditionalTasksManager(TaskManagerSaveState source)
    {
        int playerId = source.AdditionalTaskManagerPlayerId;
        string managerId = source.AdditionalTasksManagerId;

        if (playerId < 0 || string.IsNullOrEmpty(managerId))
        {
            return;
        }

        var player = GlobalManager.Instance.Countries.GetPlayerFromId(playerId);

        if (player != null)
        {
            var countryTasks = player.Country.GetAdditionalTasks(managerId);
            if (countryTasks != null)
            {
                AdditionalTasksManager = Instantiate<CountryTaskManager>(countryTasks);
                AdditionalTasksManager.transform.SetParent(this.transform);
                AdditionalTasksManager.LoadValues(source);
                return;
            }
        }
    }
}

/// <summary>
/// Two parallel formats: ISerializable keys and an ordered binary stream. The Fancy lists and
/// fields hold the country manager's part.
/// </summary>
[Serializable]
public class TaskManagerSaveState : System.Runtime.Serialization.ISerializable
{
    /// <summary>
    /// Prefixes handed with the index to Task.SerializeMe and DeserializeMe to keep the lists
    /// apart: 0 and 1 for the main manager, 2 and 3 for the country manager.
    /// </summary>
    const string ACTIVE_TASK_ID = "0";
    const string TASK_TO_CHOOSE_ID = "1";
    const string TASK_NR_ = "TASK_NR";
    const string TASK_ = "TASK_{0}";
    const string TASK_CHOOSE_NR_ = "TASK_CHOOSE_NR";
    const string TASK_CHOOSE_ = "TASK_CHOOSE_{0}";
    const string NEW_TASK_ = "NEW_TASK";

    //additional
    const string ADDITIONAL_TASKS_SET_ = "ADDITIONAL_TASKS_SET";
    const string ADDITIONAL_TASKS_OWNER_ID_ = "ADDITIONAL_TASKS_OWNER_ID";
    const string ADDITIONAL_TASKS_ID_ = "ADDITIONAL_TASKS_ID";
    const string TASK_NR_ADDITIONAL_ = "TASK_NR_ADDITIONAL";
    const string TASK_ADDITIONAL_ = "TASK_ADDITIONAL_{0}";
    const string TASK_CHOOSE_NR_ADDITIONAL_ = "TASK_CHOOSE_NR_ADDITIONAL";
    const string TASK_CHOOSE_ADDITIONAL_ = "TASK_CHOOSE_ADDITIONAL_{0}";
    const string NEW_TASK_ADDITIONAL_ = "NEW_TASK_ADDITIONAL";
    const string ACTIVE_TASK_ID_ADDITIONAL = "2";
    const string TASK_TO_CHOOSE_ID_ADDITIONAL = "3";

    /// <summary>
    /// All four lists start non-null so callers can add to them directly.
    /// </summary>
    public TaskManagerSaveState()
    {
        ActiveTasks = new List<Task>();
        TasksToChoose = new List<Task>();
        ActiveTasksFancy = new List<Task>();
        TasksToChooseFancy = new List<Task>();
    }

    /// <summary>
    /// Reads back the keys GetObjectData writes, then the country manager's block.
    /// </summary>
    public TaskManagerSaveState(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        ActiveTasks = new List<Task>();
        TasksToChoose = new List<Task>();
        ActiveTasksFancy = new List<Task>();
        TasksToChooseFancy = new List<Task>();
        NewTask = info.GetBoolean(NEW_TASK_);
        var nr = info.GetInt32(TASK_NR_);
        for (int i = 0; i < nr; i++)
        {
            var task = new Task();
            task.DeserializeMe(ACTIVE_TASK_ID, i, info);
            ActiveTasks.Add(task);
        }

        nr = info.GetInt32(TASK_CHOOSE_NR_);
        for (int i = 0; i < nr; i++)
        {
            var task = new Task();
            task.DeserializeMe(TASK_TO_CHOOSE_ID, i, info);
            TasksToChoose.Add(task);
        }

		LoadAdditionalTasks(info);
	}

    public bool NewTask { get; set; }
    public bool NewTaskFancy { get; set; }
    public List<Task> ActiveTasks { get; set; }
    public List<Task> TasksToChoose { get; set; }
    public List<Task> ActiveTasksFancy { get; set; }
    public List<Task> TasksToChooseFancy { get; set; }
    //additional
    public int AdditionalTaskManagerPlayerId { get; set; }
    public string AdditionalTasksManagerId { get; set; }
    /// <summary>
    /// Filled only on the saving side; the loaders leave it unset and keep the data in the Fancy
    /// members instead.
    /// </summary>
    public CountryTaskManager AdditionalTasksManager { get; set; }


    /// <summary>
    /// Read order must match SaveObject exactly: flag, count, active tasks, count, candidates, then
    /// the country block.
    /// </summary>
    internal void LoadObject(System.IO.BinaryReader reader)
    {
        ActiveTasks = new List<Task>();
        TasksToChoose = new List<Task>();
        ActiveTasksFancy = new List<Task>();
        TasksToChooseFancy = new List<Task>();

        NewTask = reader.ReadBoolean();
        var numberOfTasks = reader.ReadInt32();
        for (int i = 0; i < numberOfTasks; i++)
        {
            Task task = new Task();
            task.LoadObject(reader);
            ActiveTasks.Add(task);
        }

        numberOfTasks = reader.ReadInt32();
        for (int i = 0; i < numberOfTasks; i++)
        {
            Task task = new Task();
            task.LoadObject(reader);
            TasksToChoose.Add(task);
        }

        LoadAdditionalTasks(reader);
    }

    /// <summary>
    /// Key layout: NEW_TASK, TASK_NR and the active tasks, TASK_CHOOSE_NR and the candidates, then
    /// the country block.
    /// </summary>
    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        if (ActiveTasks == null || TasksToChoose == null)
        {
            return;
        }
        info.AddValue(NEW_TASK_, NewTask);

        var nr = ActiveTasks.Count;
        info.AddValue(TASK_NR_, nr);

        for (int i = 0; i < nr; i++)
        {
            ActiveTasks[i].SerializeMe(ACTIVE_TASK_ID, i, info);
        }

        nr = TasksToChoose.Count;
        info.AddValue(TASK_CHOOSE_NR_, nr);

        for (int i = 0; i < nr; i++)
        {
            TasksToChoose[i].SerializeMe(TASK_TO_CHOOSE_ID, i, info);
        }

		SaveAdditionalTasks(info);
	}

    /// <summary>
    /// Write order mirrored by LoadObject.
    /// </summary>
    internal void SaveObject(System.IO.BinaryWriter writer)
    {
        if (ActiveTasks == null || TasksToChoose == null)
        {
            return;
        }

        writer.Write(NewTask);

        var nr = ActiveTasks.Count;
        writer.Write(nr);

        for (int i = 0; i < nr; i++)
        {
            ActiveTasks[i].SaveObject(writer);
        }

        nr = TasksToChoose.Count;
        writer.Write(nr);

        for (int i = 0; i < nr; i++)
        {
            TasksToChoose[i].SaveObject(writer);
        }

        SaveAdditionalTasks(writer);
    }

    #region additional
    /// <summary>
    /// The presence flag comes first; without a country manager the sentinel values are set that
    /// LoadAdditionalTasksManager checks before doing anything.
    /// </summary>
    private void LoadAdditionalTasks(System.Runtime.Serialization.SerializationInfo info)
    {
        bool hasAdditional = info.GetBoolean(ADDITIONAL_TASKS_SET_);
        ActiveTasksFancy.Clear();
        TasksToChooseFancy.Clear();
        if (!hasAdditional)
        {
            AdditionalTaskManagerPlayerId = -1;
            AdditionalTasksManagerId = string.Empty;
            AdditionalTasksManager = null;
            return;
        }

        AdditionalTaskManagerPlayerId = info.GetInt32(ADDITIONAL_TASKS_OWNER_ID_);
        AdditionalTasksManagerId = info.GetString(ADDITIONAL_TASKS_ID_);
        NewTaskFancy = info.GetBoolean(NEW_TASK_ADDITIONAL_);
        var nr = info.GetInt32(TASK_NR_ADDITIONAL_);
        for (int i = 0; i < nr; i++)
        {
            var task = new Task();
            task.DeserializeMe(ACTIVE_TASK_ID_ADDITIONAL, i, info);
            ActiveTasksFancy.Add(task);
        }

        nr = info.GetInt32(TASK_CHOOSE_NR_ADDITIONAL_);
        for (int i = 0; i < nr; i++)
        {
            var task = new Task();
            task.DeserializeMe(TASK_TO_CHOOSE_ID_ADDITIONAL, i, info);
            TasksToChooseFancy.Add(task);
        }
    }

    /// <summary>
    /// Binary mirror of the keyed loader above, reading fields in the order SaveAdditionalTasks
    /// writes them.
    /// </summary>
    private void LoadAdditionalTasks(System.IO.BinaryReader reader)
    {
        bool hasAdditional = reader.ReadBoolean();
        ActiveTasksFancy.Clear();
        TasksToChooseFancy.Clear();
        if (!hasAdditional)
        {
            AdditionalTaskManagerPlayerId = -1;
            AdditionalTasksManagerId = string.Empty;
            AdditionalTasksManager = null;
            return;
        }

        AdditionalTaskManagerPlayerId = reader.ReadInt32();
        AdditionalTasksManagerId = reader.ReadString();
        NewTaskFancy = reader.ReadBoolean();
        var nr = reader.ReadInt32();
        for (int i = 0; i < nr; i++)
        {
            var task = new Task();
            task.LoadObject(reader);
            ActiveTasksFancy.Add(task);
        }

        nr = reader.ReadInt32();
        for (int i = 0; i < nr; i++)
        {
            var task = new Task();
            task.LoadObject(reader);
            TasksToChooseFancy.Add(task);
        }
    }
    /// <summary>
    /// Writes the presence flag, the owner id, the manager's ManagerId (read back as
    /// AdditionalTasksManagerId), its NewTask flag and both of its lists, taken live from the
    /// manager rather than from the Fancy lists.
    /// </summary>
    private void SaveAdditionalTasks(System.IO.BinaryWriter writer)
    {
        bool hasAdditional = AdditionalTasksManager != null;
        writer.Write(hasAdditional);
        if (!hasAdditional)
        {
            return;
        }
        writer.Write(AdditionalTaskManagerPlayerId);
        writer.Write(AdditionalTasksManager.ManagerId);
        writer.Write(AdditionalTasksManager.NewTask);

        var nr = AdditionalTasksManager.ActiveTasks.Count;
        writer.Write(nr);

        for (int i = 0; i < nr; i++)
        {
            AdditionalTasksManager.ActiveTasks[i].SaveObject(writer);
        }

        nr = AdditionalTasksManager.TasksToChoose.Count;
        writer.Write(nr);

        for (int i = 0; i < nr; i++)
        {
            AdditionalTasksManager.TasksToChoose[i].SaveObject(writer);
        }
    }

    /// <summary>
    /// Keyed counterpart of the binary writer above, in the same field order.
    /// </summary>
    private void SaveAdditionalTasks(System.Runtime.Serialization.SerializationInfo info)
    {
        bool hasAdditional = AdditionalTasksManager != null;
        info.AddValue(ADDITIONAL_TASKS_SET_, hasAdditional);

        if (!hasAdditional)
        {
            return;
        }

        info.AddValue(ADDITIONAL_TASKS_OWNER_ID_, AdditionalTaskManagerPlayerId);
        info.AddValue(ADDITIONAL_TASKS_ID_, AdditionalTasksManager.ManagerId);
        info.AddValue(NEW_TASK_ADDITIONAL_, AdditionalTasksManager.NewTask);

        var nr = AdditionalTasksManager.ActiveTasks.Count;
        info.AddValue(TASK_NR_ADDITIONAL_, nr);
        for (int i = 0; i < nr; i++)
        {
            AdditionalTasksManager.ActiveTasks[i].SerializeMe(ACTIVE_TASK_ID_ADDITIONAL, i, info);
        }

        nr = AdditionalTasksManager.TasksToChoose.Count;
        info.AddValue(TASK_CHOOSE_NR_ADDITIONAL_, nr);
        for (int i = 0; i < nr; i++)
        {
            AdditionalTasksManager.TasksToChoose[i].SerializeMe(TASK_TO_CHOOSE_ID_ADDITIONAL, i, info);
        }
    }
    #endregion
}
