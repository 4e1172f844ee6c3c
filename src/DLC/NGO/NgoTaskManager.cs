/*
 * Assigns tasks to organizations and tracks them. Each organization holds at most one active task
 * in ActiveNgoTasksDictionary; after a task is completed or resigned, the organization gets a pick
 * cooldown and joins OrganizationsAwaitingForNewTask. The daily Tick first completes active tasks
 * whose conditions now hold for ACTIVE organizations, then walks the waiting list, dropping
 * IGNORED organizations and calling PickNewTask for those whose cooldown day has come. PickNewTask
 * draws at random from the organization's own tasks plus NgoManager's common tasks, keeping only
 * those that CanTaskBeChosen accepts, and SetPickedTask records the choice, announces it and takes
 * the organization off the waiting list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

namespace DLC.NGO
{
	public class NgoTaskManager : MonoBehaviour , ITick , ISerializable
	{
		public static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;
		
		
		
		[SerializeField]
		private string youWillLoseOnTaskResignKey = "YOU_WILL_LOSE_ON_TASK_RESIGN";
		[SerializeField]
		private string doYouWantResignKey = "DO_YOU_WANT_TO_RESIGN";
		[SerializeField]
		private string relationKey = "RELATION";
		[SerializeField]
		private string newNgoTaskKey = "NEW_NGO_TASK";

		private List<Organization> organizationsAwaitingForNewTask;

		/// <summary>
		/// Maps each organization to its single active task; the Add calls in SetPickedTask and
		/// LoadActiveTask throw if an entry already exists, so callers remove it first.
		/// </summary>
		private Dictionary<Organization, OrganizationTask> activeNgoTasksDictionary = new Dictionary<Organization, OrganizationTask>();
		private static NgoTaskManager instance;

		public NgoTaskManager()
		{
		}

		/// <summary>
		/// Constructor for the ISerializable pattern; it restores nothing.
		/// </summary>
		public NgoTaskManager(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext contex)
		{
		}
		
		public static NgoTaskManager Instance
		{
			get {
				return instance;
			}
			private set {
				instance = value;
			}
		}

		public Dictionary<Organization, OrganizationTask> ActiveNgoTasksDictionary
		{
			get
			{
				return activeNgoTasksDictionary;
			}
		}

		/// <summary>
		/// Organizations awaiting new tasks.
		/// </summary>
		public List<Organization> OrganizationsAwaitingForNewTask
		{
			get { return organizationsAwaitingForNewTask; }
			private set { organizationsAwaitingForNewTask = value; }
		}

		void Awake()
		{
            activeNgoTasksDictionary = new Dictionary<Organization, OrganizationTask>();
            OrganizationsAwaitingForNewTask = new List<Organization>();
			// Any previous instance is taken off the daily loop and destroyed at once, so only the
			// newest manager ticks.
			if ( Instance != null )
			{
				GlobalManager.Instance.timer.ReleaseObjectToUpdate(Instance, timerLoopType);
				DestroyImmediate(Instance.gameObject);
			}
				
			DontDestroyOnLoad(this);
			Instance = this;
		}

		public void StartNewGame()
		{
			// Only subscribes to the daily loop; NgoManager.Refresh calls Clear just before this.
			GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
		}


		public static void TransferTaskDataToTaskList(List<NgoTaskData> dataList, List<OrganizationTask> taskList)
		{
			// Replaces taskList's contents with the assets' own task objects, in dataList order.
			taskList.Clear();
			for (int i = 0; i < dataList.Count; i++)
			{
				taskList.AddRange(dataList[i].organizationTasks);
			}
		}

		public Task GetTask(string taskUniqueID)
		{
			Task task = null;
			List<Organization> organizations = NgoManager.Instance.Organizations;
			// Searches each organization's TaskList in order, then the common tasks; the first
			// uniqueId match wins, and null is returned when nothing matches.
			for (int i = 0; i < organizations.Count; i++)
			{
				for (int j = 0; j < organizations[i].TaskList.Count; j++)
				{
					if (organizations[i].TaskList[j].uniqueId == taskUniqueID)
					{
						task = organizations[i].TaskList[j];
						// break leaves only the inner loop; the check below returns before the
						// next organization is searched.
						break;
					}
				}

				if (task != null)
				{
					return task;
				}
			}
		
			if (task == null)
			{
				List<OrganizationTask> commonOrganizationTasks = NgoManager.Instance.CommonOrganizationTasks;
				for (int i = 0; i < commonOrganizationTasks.Count; i++)
				{
					if (commonOrganizationTasks[i].uniqueId == taskUniqueID)
					{
						task = commonOrganizationTasks[i];
						break;
					}
				}
			}
			return task;
		}

		public void Tick()
		{
			if ( !DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) || 
			NgoManager.Instance == null ||
			NgoManager.IsNgoDisabled)
			{
				return;
			}
			int currTime = GlobalManager.Instance.timer.CurrTime;
			// Iterates a snapshot because TaskCompleted removes entries from the dictionary during
			// the loop.
			KeyValuePair<Organization, OrganizationTask>[] pickedNgoTasksArray = ActiveNgoTasksDictionary.ToArray();
			
			for (int i = 0; i < pickedNgoTasksArray.Length; i++)
			{
				OrganizationTask task = pickedNgoTasksArray[i].Value;
				Organization organization = pickedNgoTasksArray[i].Key;
				// Tasks of organizations that are not ACTIVE stay registered but are not checked.
				if (organization.OrganizationState != Organization.EOrganizationState.ACTIVE)
				{
					continue;
				}
				if (task.CheckConditions(GlobalManager.Instance.Player))
				{
					TaskCompleted(organization, task);
				}
			}

			// Walks backwards so that removing an IGNORED entry, or SetPickedTask removing the
			// organization after a pick, does not skip the next one.
			for (int i = OrganizationsAwaitingForNewTask.Count - 1; i >= 0; i--)
			{
				if (OrganizationsAwaitingForNewTask[i].OrganizationState == Organization.EOrganizationState.IGNORED)
				{
					OrganizationsAwaitingForNewTask.Remove(OrganizationsAwaitingForNewTask[i]);
					continue;
				}

				// With DayWhenNextTaskPickIsAvailable 40, day 39 waits and day 40 tries a pick; if
				// PickNewTask finds nothing, the organization stays on the list and is tried again
				// the next day.
				if (currTime >= OrganizationsAwaitingForNewTask[i].DayWhenNextTaskPickIsAvailable)
				{
					PickNewTask(OrganizationsAwaitingForNewTask[i]);
				}
			}
		}

		public bool PickNewTask(Organization organization)
		{
			OrganizationTask pickedTask;
			
			// remove last organization's task
			if (ActiveNgoTasksDictionary.TryGetValue(organization, out pickedTask))
			{
				ActiveNgoTasksDictionary.Remove(organization);
			}

			List<OrganizationTask> organizationOrganizationTasks = new List<OrganizationTask>(organization.TaskList);
			organizationOrganizationTasks.AddRange(NgoManager.Instance.CommonOrganizationTasks);
			List<OrganizationTask> avaliableTasks = GetAvailableTasks(organizationOrganizationTasks);	// tasks that can be assigned in the first place
			int numberOfAvaliableTasks = avaliableTasks.Count;
			if (numberOfAvaliableTasks == 0)
			{
				// The old task is already removed at this point, so the organization is left with
				// no active task.
				return false; // no task available
			}
			
			if (numberOfAvaliableTasks > 1 && pickedTask != null)
				organizationOrganizationTasks.Remove(pickedTask);	// remove the same task from new random pick to assure uniqueness

			// Integer Random.Range excludes its upper bound, so with 3 candidates the index is 0,
			// 1 or 2.
			OrganizationTask newAvaliableTask = avaliableTasks[UnityEngine.Random.Range(0, numberOfAvaliableTasks)];
			if (newAvaliableTask == null)
			{
				Debug.LogErrorFormat("task dla organizacji:{0} jest nullem", organization.organizationName);
				return false;
			}
			SetPickedTask(newAvaliableTask, organization);
			return true;
		}
		
		
		public void SetTaskForOrganization(Organization organization, string taskId, bool isLoadGame, bool forceSelectTargets, int TargetPlayerId = -1, string TargetProvinceId = "")
		{
			// The old entry is removed even when taskId matches nothing, which leaves the
			// organization without a task.
			ActiveNgoTasksDictionary.Remove(organization);
			List<OrganizationTask> organizationOrganizationTasks = new List<OrganizationTask>(organization.TaskList);
			organizationOrganizationTasks.AddRange(NgoManager.Instance.CommonOrganizationTasks);
			OrganizationTask pickedTask = organizationOrganizationTasks.Find(task => task.uniqueId == taskId);
			if (pickedTask == null)
			{
				return;
			}
			if (forceSelectTargets)
			{
				// Re-selects the target player only on request; otherwise the targets passed in
				// are used on load.
				pickedTask.SelectTargetPlayer(GlobalManager.Instance.Player, pickedTask.TargetPlayerSelectionId);
			}
			// Runs CheckConditions once before registering; its return value is ignored.
			pickedTask.CheckConditions(GlobalManager.Instance.Player);
			SetPickedTask(pickedTask, organization, isLoadGame, TargetPlayerId, TargetProvinceId);
		}
		
		public void SetPickedTask(OrganizationTask pickedTask, Organization organization, bool isLoadGame = false, int TargetPlayerId = -1, string TargetProvinceId = "", float targetValue = -1f)
		{
			if (pickedTask == null)
			{
				return;
			}
			// Localization is loaded before the title is used in the notification.
			pickedTask.LoadLocalization();
			pickedTask.IsActive = true;
			// Throws if the organization already has an entry, which is why callers remove it
			// first.
			ActiveNgoTasksDictionary.Add(organization, pickedTask);
			// A restored task takes its saved targets and is not announced again.
			if (isLoadGame)
				pickedTask.SetTargets(GlobalManager.Instance.Countries.GetPlayerFromId(TargetPlayerId), GlobalManager.Instance.Countries.GetPlayerProvinceById(TargetProvinceId));
			else
				ShowNotification(pickedTask.title);
			NgoManager.isAnyOrganizationChanged = true;
			// Leaves the waiting list here; nothing happens if the organization was not on it.
			OrganizationsAwaitingForNewTask.Remove(organization);
			organization.ReloadView();
		}

		public void LoadActiveTask(OrganizationTask loadedTask, Organization organization)
		{
			// Registers the task as-is: no localization, IsActive change, notification or
			// waiting-list update.
			ActiveNgoTasksDictionary.Add(organization, loadedTask);
			organization.ReloadView();
		}

		private void ShowNotification( string taskTitle )
		{
			NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;

			HintNotification notification = new HintNotification(newNgoTaskKey, taskTitle);

			notificationCenter.PushNotification(notification);

			SoundsManager soundManager = GlobalManager.Instance.SoundManager;
			// Sound is optional; the notification is pushed either way.
			if (soundManager != null)
			{
				soundManager.PlaySound(soundManager.NewTaskSound);
			}
		}

		public void ResignTask(Organization organization, bool isResignOnIgnore = false)
		{
			LanguageManager languageManager = LanguageManager.Instance;
			OrganizationTask taskToResign = null;
			// Does nothing when the organization has no active task or a popup is already visible,
			// including for a resign triggered by an ignore.
			if (!ActiveNgoTasksDictionary.TryGetValue(organization, out taskToResign) || UnityUiRoot.Instance.PopupWindow.IsWindowVisible)
			{
				return;
			}

			string yesNoPopupMsg = string.Format("{0} {1} {2}", languageManager.GetValue(youWillLoseOnTaskResignKey), taskToResign.relationLossOnResign.ToString(), languageManager.GetValue(relationKey));

			// The lambda captures the task and organization; it runs when Yes is pressed, or at
			// once for a resign caused by an ignore.
			Action onYes = () =>
			{
				taskToResign.IsActive = false;
				// A resign caused by an ignore skips the relation penalty, cooldown and waiting
				// list, so the organization is not queued for a new task.
				if (!isResignOnIgnore)
				{
					// With a relation of 50 and relationLossOnResign of 10, the relation becomes
					// 40.
					organization.RelationWithPlayer -= taskToResign.relationLossOnResign;
					organization.ApplyTaskPickCooldown(true);
					OrganizationsAwaitingForNewTask.Add(organization);
				}
				ActiveNgoTasksDictionary.Remove(organization);
				organization.ReloadView();
			};

			if (!isResignOnIgnore)
				UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(onYes, null, languageManager.GetValue(doYouWantResignKey), yesNoPopupMsg, UiPopupSetupManager.PopupType.taskRefuse, true);
			else
				onYes();
		}

		public void RemoveTasks(Organization organization, List<string> tasksIds)
		{
		}

		public void TaskCompleted(Organization organization, OrganizationTask completedTask)
		{
			// The entry is removed and the task deactivated before the popup and reward run.
			activeNgoTasksDictionary.Remove(organization);
			completedTask.IsActive = false;

			UnityUiRoot.Instance.NgoTaskCompletePopup.ShowTaskCompleteWindow(completedTask, organization);
			completedTask.ApplyRewardFormTask(organization);

			if (completedTask.isUnique)
			{
				// Unique tasks are also reported to the organization through CompletedUniqueTask.
				organization.CompletedUniqueTask(completedTask);
			}

			// Called with false here, while a resign passes true.
			organization.ApplyTaskPickCooldown(false);
			OrganizationsAwaitingForNewTask.Add(organization);
		}

		private List<OrganizationTask> GetAvailableTasks(List<OrganizationTask> tasksList)
		{
			List<OrganizationTask> availableTasks = new List<OrganizationTask>();
			for (int i = 0; i < tasksList.Count; i++)
			{
				if ( CanTaskBeChosen(tasksList[i]))
				{
					availableTasks.Add(tasksList[i]);
				}
			}
			return availableTasks;
		}

		// sprawdza czy dane dobrane task jest aktywny w jakiejkolwiek organizacji
		public bool IsTaskActive(string taskUniqueId)
		{
			// Matches by uniqueId across all organizations' active tasks.
			foreach (KeyValuePair<Organization, OrganizationTask> item in ActiveNgoTasksDictionary)
			{
				if (item.Value.uniqueId == taskUniqueId)
				{
					return true;
				}
			}
			return false;
		}

		private bool CanTaskBeChosen(OrganizationTask task)
		{
			GlobalPlayer player = GlobalManager.Instance.Player;
			
			// Rejects tasks meant for another country, tasks already active, and tasks whose
			// DayWhenBeAviable is later than the current time.
			if ( (task.specificForCountry && player.Country.id != task.specificCountrytId) || task.IsActive || task.DayWhenBeAviable > GlobalManager.Instance.timer.GetCurentTime())
			{
				return false;
			}
			// Selecting the target changes the task even when the checks below later reject it.
			task.SelectTargetPlayer(player, task.TargetPlayerSelectionId);

			if ( !task.CheckTriggerConditions(player))
			{
				return false;
			}
			
			task.SetupConditions(player);
			// A task whose conditions already hold at pick time is rejected, so a newly picked
			// task cannot be completed by the next Tick right away.
			if (task.CheckConditions(player))
			{
				return false;
			}
			return true;
		}

		public void Clear()
		{
			if (activeNgoTasksDictionary != null)
			{
				activeNgoTasksDictionary.Clear();
			}

            // New collections replace the cleared ones, so references handed out earlier keep
            // pointing at the old, emptied objects.
            activeNgoTasksDictionary = new Dictionary<Organization, OrganizationTask>();

			if (OrganizationsAwaitingForNewTask != null)
			{
				OrganizationsAwaitingForNewTask.Clear();
			}

            OrganizationsAwaitingForNewTask = new List<Organization>();

		}

		/// <summary>
		/// Writes nothing; task state is not stored through this path.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
		}
	}
}
