/*
 * Runs a scenario's goal tasks on the game timer and decides when the game is won or lost. Start
 * copies the authored task list into the pool of choosable tasks and into an id lookup, registers
 * with the global timer, then works out the end day and the localized texts. LoadValues does the
 * same setup when a save arrives first, then rebuilds the active and choosable lists from the
 * saved state. Each Tick checks active tasks for completion or a missed deadline, ends the game on
 * the end date or when every choosable task is done, and activates another task while fewer than
 * maxActiveTasks are active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountryTaskManager : MonoBehaviour, ITick
{
	/// <summary>
	/// Shared by every instance; it is the loop passed to AddObjectToUpdate when the manager
	/// registers with the timer.
	/// </summary>
	public static TimerLoop.Type timerLoopType;

	[SerializeField]
	private string managerId = string.Empty;

	[SerializeField]
	private string managerTitleKey = string.Empty;

	[SerializeField]
	private string managerDescriptionKey = string.Empty;

	[HideInInspector]
	[SerializeField]
	private List<Task> taskList = new List<Task>();

	[SerializeField]
	private int maxActiveTasks = 1;

	[SerializeField]
	private int initialGold = 10;

	[SerializeField]
	private int initialAp = 10;

	[SerializeField]
	private EndGameSettings endgameSettings = new EndGameSettings();

	/// <summary>
	/// The pool that new tasks are activated from. The win check also tests this pool. LoadValues
	/// rebuilds it from the save.
	/// </summary>
	private List<Task> tasksToChoose = new List<Task>();

	private List<Task> activeTasks = new List<Task>();

	[Header("Date Settings")]
	[SerializeField]
	private int yearWhenEnd = 3000;

	[SerializeField]
	private int monthWhenEnd = 1;

	[SerializeField]
	private int dayWhenEnd = 1;

	[SerializeField]
	private Sprite managerIcon;

	public Scenario scenario;

	[Header("Text settings")]
	[SerializeField]
	private string titleWinKey = "WIN_TASKS_TITLE";

	[SerializeField]
	private string textWinKey = "WIN_TASKS_TEXT";

	[SerializeField]
	private string titleFailKey = "FAIL_TASKS_TITLE";

	[SerializeField]
	private string textFailKey = "FAIL_TASKS_TEXT";

	/// <summary>
	/// When set, the first Tick runs CheckTasks once before the normal checks.
	/// </summary>
	[SerializeField]
	private bool checkTasksOnFirstDay;

	[SerializeField]
	private bool overrideGold;

	[SerializeField]
	private bool overrideAp;

	[SerializeField]
	private string targetScenarioFold;

	[Header("Tools")]
	[SerializeField]
	private TaskManager sourceTaskManager;

	[SerializeField]
	private List<string> mainTasksToRemove = new List<string>();

	/// <summary>
	/// Keyed by uniqueId. Start keeps the first task for a duplicate id and logs a warning. A
	/// non-empty dictionary also tells Start that LoadValues has already run.
	/// </summary>
	private Dictionary<string, Task> tasksDictionary = new Dictionary<string, Task>();

	private UiPopupSetupManager.PopupType endPopupType;

	private bool newTask;

	public TaskManager SourceTaskManager
	{
		get
		{
			return sourceTaskManager;
		}
	}

	public List<string> MainTasksToRemove
	{
		get
		{
			return mainTasksToRemove;
		}
	}

	public EndGameSettings EndgameSettings
	{
		get
		{
			return endgameSettings;
		}
	}

	public string ManagerName { get; private set; }

	private string TitleWin { get; set; }

	private string TextWin { get; set; }

	private string TitleFail { get; set; }

	private string TextFail { get; set; }

	private UiPopup PopupWindow { get; set; }

	public List<Task> ActiveTasks
	{
		get
		{
			return activeTasks;
		}
	}

	public Sprite ManagerIcon
	{
		get
		{
			return managerIcon;
		}
	}

	public Timer GameTimer { get; private set; }

	/// <summary>
	/// Absolute timer day. For example, if the current time is 100 and the end date is 30 days
	/// away, this is 130.
	/// </summary>
	public int TimeWhenEnd { get; private set; }

	public bool NewTask
	{
		get
		{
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

	public List<Task> TasksToChoose
	{
		get
		{
			return tasksToChoose;
		}
		private set
		{
			tasksToChoose = value;
		}
	}

	public string ManagerTitleKey
	{
		get
		{
			return managerTitleKey;
		}
		set
		{
			managerTitleKey = value;
		}
	}

	public string ManagerDescriptionKey
	{
		get
		{
			return managerDescriptionKey;
		}
		set
		{
			managerDescriptionKey = value;
		}
	}

	private bool TasksAlreadyChecked { get; set; }

	public int MaxActiveTasks
	{
		get
		{
			return maxActiveTasks;
		}
		set
		{
			maxActiveTasks = value;
		}
	}

	public List<Task> TaskList
	{
		get
		{
			return taskList;
		}
		set
		{
			taskList = value;
		}
	}

	public string ManagerId
	{
		get
		{
			return managerId;
		}
	}

	public int YearWhenEnd
	{
		get
		{
			return yearWhenEnd;
		}
		set
		{
			yearWhenEnd = value;
		}
	}

	public int MonthWhenEnd
	{
		get
		{
			return monthWhenEnd;
		}
		set
		{
			monthWhenEnd = value;
		}
	}

	public int DayWhenEnd
	{
		get
		{
			return dayWhenEnd;
		}
		set
		{
			dayWhenEnd = value;
		}
	}

	public string TargetScenarioFold
	{
		get
		{
			return targetScenarioFold;
		}
		set
		{
			targetScenarioFold = value;
		}
	}

	protected virtual void Awake()
	{
		// Awake runs before Start, so the end date reaches EndgameSettings before any Tick.
		EndgameSettings.DayWhenGameEnds = DayWhenEnd;
		EndgameSettings.MonthWhenGameEnds = MonthWhenEnd;
		EndgameSettings.YearWhenGameEnds = YearWhenEnd;
	}

	protected virtual void Start()
	{
		// If LoadValues ran first, the pool and lookup are already filled from the save, and
		// registering again would add a second timer entry.
		bool loadedBeforeStart = TasksDictionary.Count > 0;
		for (int i = 0; i < taskList.Count; i++)
		{
			taskList[i].DisableResign = true;
			if (loadedBeforeStart)
			{
				continue;
			}
			TasksToChoose.Add(taskList[i]);
			if (TasksDictionary.ContainsKey(taskList[i].uniqueId))
			{
				Debug.LogWarningFormat("task '{0}' already in database", new object[1] { taskList[i].uniqueId });
			}
			else
			{
				TasksDictionary.Add(taskList[i].uniqueId, taskList[i]);
			}
		}
		if (!loadedBeforeStart)
		{
			GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
		}
		InitTimeAndLocalization();
	}

	public void Tick()
	{
		if (checkTasksOnFirstDay && !TasksAlreadyChecked)
		{
			CheckTasks();
			TasksAlreadyChecked = true;
		}
		int currentTime = GameTimer.GetCurentTime();
		GlobalPlayer player = GlobalManager.Instance.Player;
		// The loop breaks after the first completion because TaskComplet removes the task from
		// ActiveTasks, which shifts the later entries. So at most one task completes per Tick.
		for (int i = 0; i < ActiveTasks.Count; i++)
		{
			if (ActiveTasks[i].CheckConditions(GlobalManager.Instance.Player))
			{
				ActiveTasks[i].TaskAlreadyCompleted = true;
				TaskComplet(ActiveTasks[i]);
				break;
			}
			// The comparison is strict, so a task with WhenTimeRestrictionFails of 130 fails only
			// when the time reaches 131. A missed deadline ends the game as a loss and skips the
			// rest of this Tick.
			if (!player.IsGameFinished && ActiveTasks[i].IsRestrictedByTime && currentTime > ActiveTasks[i].WhenTimeRestrictionFails)
			{
				player.IsGameFinished = true;
				UnityUiRoot.Instance.ScoreRankEndgameWindow.ShowEndgameWindow(EndgameSettings, false, false);
				return;
			}
		}
		// If TasksToChoose is empty, this is true, which counts as a win.
		bool allTasksDone = CheckIfAllTasksDone();
		bool timeIsUp = currentTime >= TimeWhenEnd;
		if (!player.IsGameFinished)
		{
			UiScoreRankingEndGame scoreRankEndgameWindow = UnityUiRoot.Instance.ScoreRankEndgameWindow;
			// If time is up and every task is done on the same Tick, the win branch is taken.
			if (timeIsUp && !allTasksDone)
			{
				player.IsGameFinished = true;
				scoreRankEndgameWindow.ShowEndgameWindow(EndgameSettings, false, false);
			}
			else if (allTasksDone)
			{
				player.IsGameFinished = true;
				// Tutorials show no endgame window. They only check the mini-scenario achievements
				// and report the end to analytics.
				if (!GlobalManager.Instance.Scenario.isTutorial)
				{
					scoreRankEndgameWindow.ShowEndgameWindow(EndgameSettings, true, false);
				}
				else
				{
					AchievementsManager achievements = AchievementsManager.Instance;
					if (achievements != null)
					{
						achievements.CheckAchievementsList<AchievementMiniScenarioSet>(achievements.WinMiniScenarioSetAchievements);
					}
					AnalyticsFields.NotifyTutorialEnd(GlobalManager.Instance);
				}
			}
		}
		// This runs even after the game is marked finished on this Tick.
		if (activeTasks.Count < maxActiveTasks)
		{
			NewTask = ChoseTaskFromAll();
		}
	}

	public void ForceTaskComplete(string taskId)
	{
		// Marks every TaskList entry with this id, then removes it from ActiveTasks. No reward or
		// popup is given here. A task that isn't active is only flagged.
		for (int i = 0; i < TaskList.Count; i++)
		{
			Task task = TaskList[i];
			if (task.uniqueId == taskId)
			{
				task.TaskAlreadyCompleted = true;
				DeactivateTask(task);
			}
		}
	}

	/// <summary>
	/// Returns false for ids not in the lookup.
	/// </summary>
	public bool WasTaskCompleted(string taskId)
	{
		Task value;
		TasksDictionary.TryGetValue(taskId, out value);
		if (value != null)
		{
			return value.TaskAlreadyCompleted;
		}
		return false;
	}

	/// <summary>
	/// Returns null for an unknown id. A null id makes Dictionary.TryGetValue throw
	/// ArgumentNullException.
	/// </summary>
	public Task GetTaskById(string taskId)
	{
		Task value = null;
		TasksDictionary.TryGetValue(taskId, out value);
		return value;
	}

	/// <summary>
	/// Builds 20 random strings, each a number from 0 to 99 (the upper bound of the int
	/// Random.Range is excluded), and hands the same list to each choosable task's CheckTask.
	/// </summary>
	public void CheckTasks()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < 20; i++)
		{
			list.Add(Random.Range(0, 100).ToString());
		}
		for (int j = 0; j < TasksToChoose.Count; j++)
		{
			TasksToChoose[j].CheckTask(list);
		}
	}

	private void TaskComplet(Task taskComplet)
	{
		// The field holds ids separated by ';' and each id is trimmed. For example, "a; b"
		// force-completes "a" and "b". This runs before the completion popup is shown.
		string countryTasksToForceComplete = taskComplet.countryTasksToForceComplete;
		if (!string.IsNullOrEmpty(countryTasksToForceComplete))
		{
			string[] taskIds = countryTasksToForceComplete.Split(';');
			for (int i = 0; i < taskIds.Length; i++)
			{
				ForceTaskComplete(taskIds[i].Trim());
			}
		}
		UnityUiRoot.Instance.TaskCompletPopup.ShowTaskCompleteWindow(taskComplet, GlobalManager.Instance.Player);
		taskComplet.TaskAlreadyCompleted = true;
		DeactivateTask(taskComplet);
	}

	/// <summary>
	/// Clears the task's tutorial hint so that it doesn't outlive the task.
	/// </summary>
	private void DeactivateTask(Task task)
	{
		task.IsActive = false;
		ActiveTasks.Remove(task);
		if (!string.IsNullOrEmpty(task.TutorialToShow))
		{
			GlobalManager.Instance.tutorials.ClearTutorialHint(task.TutorialToShow);
		}
	}

	/// <summary>
	/// Active or already-completed tasks are skipped. Tasks tied to another country are also
	/// skipped. The target player is picked before the trigger conditions and SetupConditions are
	/// evaluated. A task whose conditions already hold at selection is not activated; instead it is
	/// collected for FinishAlreadyCompletedTasks.
	/// </summary>
	private bool ChooseTask(Task chooseTask, List<Task> alreadyCompletedTasks)
	{
		GlobalPlayer player = GlobalManager.Instance.Player;
		if (!chooseTask.IsActive && !chooseTask.TaskAlreadyCompleted)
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
				alreadyCompletedTasks.Add(chooseTask);
				return false;
			}
			chooseTask.IsActive = true;
			activeTasks.Add(chooseTask);
			if (!string.IsNullOrEmpty(chooseTask.TutorialToShow))
			{
				GlobalManager.Instance.tutorials.SetCurrentTutorial(chooseTask.TutorialToShow);
			}
			// The window is opened only if it isn't already visible.
			if (chooseTask.ShowTasksWindow && !UnityUiRoot.Instance.TaskWindow.IsWindowVisible)
			{
				UnityUiRoot.Instance.TaskWindow.Show();
			}
			NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;
			HintNotification item = new HintNotification(notificationCenter.HintsLocalizationKeys.NewTask, chooseTask.title, null);
			notificationCenter.PushNotification(item);
			UnityUiRoot.Instance.TaskWindow.RefreshTask();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Scans the pool in list order and stops at the first task that activates, so later tasks wait
	/// for a later Tick. Any tasks found already satisfied before that point are rewarded either
	/// way. Returns true only if a task became active.
	/// </summary>
	private bool ChoseTaskFromAll()
	{
		if (TasksToChoose == null || TasksToChoose.Count == 0)
		{
			return false;
		}
		List<Task> list = new List<Task>();
		for (int i = 0; i < TasksToChoose.Count; i++)
		{
			if (ChooseTask(TasksToChoose[i], list))
			{
				FinishAlreadyCompletedTasks(list);
				return true;
			}
		}
		FinishAlreadyCompletedTasks(list);
		return false;
	}

	/// <summary>
	/// Rewards are applied, then the task is flagged completed. These tasks never enter
	/// ActiveTasks.
	/// </summary>
	private void FinishAlreadyCompletedTasks(List<Task> tasksToFinish)
	{
		GlobalPlayer player = GlobalManager.Instance.Player;
		for (int i = 0; i < tasksToFinish.Count; i++)
		{
			Task task = tasksToFinish[i];
			task.ApplyRewardFormTask(player);
			task.TaskAlreadyCompleted = true;
		}
	}

	private bool CheckIfAllTasksDone()
	{
		Task task = TasksToChoose.Find((Task obj) => !obj.TaskAlreadyCompleted);
		return task == null;
	}

	private void InitTimeAndLocalization(bool isLoadGame = false)
	{
		// GameTimer is null only before the first call, so the gold and AP overrides below can
		// apply just once.
		bool firstSetup = GameTimer == null;
		PopupWindow = UnityUiRoot.Instance.PopupWindow;
		GameTimer = GlobalManager.Instance.timer;
		int daysToEnd = GameTimer.GetDaysToDate(YearWhenEnd, MonthWhenEnd, DayWhenEnd);
		int curentTime = GameTimer.GetCurentTime();
		TimeWhenEnd = curentTime + daysToEnd;
		LanguageManager languageManager = LanguageManager.Instance;
		TitleWin = languageManager.GetValue(titleWinKey);
		TextWin = languageManager.GetValue(textWinKey);
		TitleFail = languageManager.GetValue(titleFailKey);
		TextFail = languageManager.GetValue(textFailKey);
		ManagerName = languageManager.GetValue(ManagerTitleKey);
		// An endgame key is replaced with this component's key only when it equals string.Empty; a
		// null key is left as it is.
		if (EndgameSettings.SuccessTextKey == string.Empty)
		{
			EndgameSettings.SuccessTextKey = textWinKey;
		}
		if (EndgameSettings.FailTextKey == string.Empty)
		{
			EndgameSettings.FailTextKey = textFailKey;
		}
		if (EndgameSettings.SuccessTitleKey == string.Empty)
		{
			EndgameSettings.SuccessTitleKey = titleWinKey;
		}
		if (EndgameSettings.FailTitleKey == string.Empty)
		{
			EndgameSettings.FailTitleKey = titleFailKey;
		}
		EndgameSettings.LoadLocalization();
		for (int i = 0; i < TasksToChoose.Count; i++)
		{
			TasksToChoose[i].LoadLocalization();
		}
		// Time restrictions are set for every task in TaskList, not just for the choosable ones.
		for (int j = 0; j < TaskList.Count; j++)
		{
			Task task = TaskList[j];
			InitTimeRestriction(task, curentTime);
		}
		// The overrides apply only on a new game's first setup and never when loading a save.
		if (!isLoadGame && firstSetup && GlobalManager.Instance != null && GlobalManager.Instance.Player != null)
		{
			GlobalPlayer player = GlobalManager.Instance.Player;
			if (overrideGold)
			{
				player.Economy.Money.ParameterValue = initialGold;
			}
			if (overrideAp)
			{
				player.ActionPoints.ParameterValue = initialAp;
			}
		}
	}

	private void InitTimeRestriction(Task task, int currentDay)
	{
		// Only tasks with a player custom-settings condition on "CurrentDate" can carry a
		// deadline.
		PropertyTaskCondition condition = task.GetCondition(ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS, "CurrentDate");
		if (condition != null)
		{
			task.IsRestrictedByTime = true;
			string[] parts = condition.StringValue.Split('-');
			// Only a value of the form "<-day-month-year" (four parts after splitting on '-')
			// makes a deadline; any other form clears the time restriction. A non-numeric part
			// makes int.Parse throw.
			if (parts.Length == 4 && parts[0] == "<")
			{
				int day = int.Parse(parts[1]);
				int month = int.Parse(parts[2]);
				int year = int.Parse(parts[3]);
				// An absolute deadline. For example, with currentDay 100 and the date 10 days
				// away, the task fails after day 110.
				task.WhenTimeRestrictionFails = currentDay + GameTimer.GetDaysToDate(year, month, day);
			}
			else
			{
				task.IsRestrictedByTime = false;
			}
		}
		else
		{
			task.IsRestrictedByTime = false;
		}
	}

	private void OkPopupAction()
	{
		// The waiting screen is shown before the menu scene is requested.
		UiWaitingScreen.Instance.Show();
		LoadingManager.Instance.GoToMenuScene();
	}

	/// <summary>
	/// If a save is loaded before Start, this fills the lookup and registers with the timer itself.
	/// Passing true keeps the gold and AP overrides from applying. Saved entries whose ids are not
	/// in the lookup are dropped.
	/// </summary>
	public void LoadValues(TaskManagerSaveState source)
	{
		if (TasksDictionary.Count == 0)
		{
			for (int i = 0; i < TaskList.Count; i++)
			{
				if (!TasksDictionary.ContainsKey(TaskList[i].uniqueId))
				{
					TasksDictionary.Add(TaskList[i].uniqueId, TaskList[i]);
				}
			}
			GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
		}
		InitTimeAndLocalization(true);
		Task task = null;
		NewTask = source.NewTaskFancy;
		// Both lists are cleared and then refilled from the saved ids, and each active task's
		// tutorial is set again.
		ActiveTasks.Clear();
		List<Task> activeTasksFancy = source.ActiveTasksFancy;
		for (int j = 0; j < activeTasksFancy.Count; j++)
		{
			task = GetTaskById(activeTasksFancy[j].uniqueId);
			if (task != null)
			{
				task.LoadValues(activeTasksFancy[j]);
				if (!string.IsNullOrEmpty(task.TutorialToShow))
				{
					GlobalManager.Instance.tutorials.SetCurrentTutorial(task.TutorialToShow);
				}
				ActiveTasks.Add(task);
			}
		}
		TasksToChoose.Clear();
		List<Task> tasksToChooseFancy = source.TasksToChooseFancy;
		for (int k = 0; k < tasksToChooseFancy.Count; k++)
		{
			task = GetTaskById(tasksToChooseFancy[k].uniqueId);
			if (task != null)
			{
				task.LoadValues(tasksToChooseFancy[k]);
				TasksToChoose.Add(task);
			}
		}
	}
}
