/*
 * Holds the list of organizations and the shared task and event pools, and drives them through a
 * new game, a load and each daily tick. Initialize sets the static instance, builds each
 * organization's modifier dictionary and clears NgoTaskManager. For a new game, Refresh registers
 * each organization's appear event and the common events with the global EventManager, restarts
 * the task manager and subscribes this object to the daily timer loop. A load runs LoadValues with
 * the state read from the save, then FinishLoading re-evaluates each organization and fires
 * onOrganizationStateChange. Tick passes the day to each organization unless the static disabled
 * flag is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DLC.Common;
namespace DLC.NGO
{
	[Serializable]
	public class NgoManager : MonoBehaviour , ITick, IInitializable
	{
		public const string IS_NGO_DISABLED_PREFS_KEY = "IS_NGO_DISABLED";

		/// <summary>
		/// Static, so it is shared by every instance; both this Tick and NgoTaskManager.Tick return
		/// early while it is set.
		/// </summary>
		private static bool isNgoDisabled;
		/// <summary>
		/// Set in Initialize rather than Awake, so Instance stays null until Initialize runs;
		/// NgoManagerState and NgoTaskManager read organizations through it.
		/// </summary>
		private static NgoManager instance;

		[SerializeField]
		private Sprite noApIcon;

		/// <summary>
		/// Built lazily by CommonOrganizationTasks from commonOrganizationTasksData; null means not
		/// built yet.
		/// </summary>
		private List<OrganizationTask> commonOrganizationTasks;
		[SerializeField]
		private List<NgoTaskData> commonOrganizationTasksData = new List<NgoTaskData>();
		public event Action onOrganizationStateChange;
		
		/// <summary>
		/// Static flag raised by ActivateOrganization, IgnoreOrganization and
		/// NgoTaskManager.SetPickedTask; this class sets it but does not reset it.
		/// </summary>
		public static bool isAnyOrganizationChanged;

		[SerializeField]
		private string areYouSureKey = "ARE_YOU_SURE";
		[SerializeField]
		private string doYouWantToIgnoreKey = "DO_YOU_WANT_TO_IGNORE";
		[SerializeField]
		private string youWillLoseKey = "YOU_WILL_LOSE";
		[SerializeField]
		private string doYouWantToUngnoreKey = "DO_YOU_WANT_TO_UNIGNORE";
		[SerializeField]
		private string actionPointsKey = "ACTION_POINTS";
		[SerializeField]
		private string noApKey = "NO_ACTION_POINTS";
		[SerializeField]
		private int checkNgoEventInterval = 24;
		[SerializeField]
		private int baseChanceToNgoEvent;
		[SerializeField]
		private int intervalWithNgoEventDrawFail;

		[SerializeField]
		private AnimationCurve onEachDayWithoutNgoEventChanceIncreaseCurve = new AnimationCurve();

		[SerializeField]
		private List<Organization> organizations;
		[SerializeField]
		private List<NgoEventManager> commonOrganizationEvents = new List<NgoEventManager>();
		[SerializeField]
		private int relationLossOnIgnore;

		/// <summary>
		/// Both this manager and NgoTaskManager subscribe to the DailyUpdate loop, so their Tick
		/// methods follow the game's days.
		/// </summary>
		private static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;

		public NgoTaskManager ngoTasks
		{
			get;
			set;
		}

		public static bool IsNgoDisabled
		{
			get { return isNgoDisabled; }
			set { isNgoDisabled = value; }
		}

		public static NgoManager Instance
		{
			get { return instance; }
		}

		public List<Organization> Organizations
		{
			get { return organizations; }
			set { organizations = value; }
		}

		public List<NgoEventManager> CommonOrganizationEvents
		{
			get { return commonOrganizationEvents; }
			set { commonOrganizationEvents = value; }
		}

		public int CheckNgoEventInterval
		{
			get { return checkNgoEventInterval; }
			set { checkNgoEventInterval = value; }
		}

		public int BaseChanceToNgoEvent
		{
			get { return baseChanceToNgoEvent; }
			set { baseChanceToNgoEvent = value; }
		}

		public int IntervalWithNgoEventDrawFail
		{
			get { return intervalWithNgoEventDrawFail; }
			set { intervalWithNgoEventDrawFail = value; }
		}

		public AnimationCurve OnEachDayWithoutNgoEventChanceIncreaseCurve
		{
			get { return onEachDayWithoutNgoEventChanceIncreaseCurve; }
			set { onEachDayWithoutNgoEventChanceIncreaseCurve = value; }
		}

		public int RandomEventDrawFailBonusChance
		{
			get
			{
				// Evaluates the curve at x = IntervalWithNgoEventDrawFail and truncates toward
				// zero; if the curve gives 7.8 at x = 3, the bonus is 7.
				return (int)OnEachDayWithoutNgoEventChanceIncreaseCurve.Evaluate(IntervalWithNgoEventDrawFail);
			}
		}

		public int RelationLossOnIgnore
		{
			get { return relationLossOnIgnore; }
			set { relationLossOnIgnore = value; }
		}

		public List<OrganizationTask> CommonOrganizationTasks
		{
			get
			{
				// Built only on the first read; setting the property to null makes the next read
				// rebuild it from the data assets.
				if (commonOrganizationTasks == null)
				{
					commonOrganizationTasks = new List<OrganizationTask>();
					for (int i = 0; i < commonOrganizationTasksData.Count; i++)
					{
						NgoTaskData data = commonOrganizationTasksData[i];
						for (int j = 0; j < data.organizationTasks.Count; j++)
						{
							// Resets IsActive on the source asset's tasks before they are copied.
							data.organizationTasks[j].IsActive = false;
						}
						NgoTaskData copy = ScriptableObject.CreateInstance<NgoTaskData>();
						copy = data.CreateCopy();
						// Tasks are taken from the copy returned by CreateCopy, so GetTask and
						// PickNewTask work with these objects rather than the asset's own list.
						commonOrganizationTasks.AddRange(copy.organizationTasks);
					}
				}
				return commonOrganizationTasks;
			}
			set { commonOrganizationTasks = value; }
		}

		public List<NgoTaskData> CommonOrganizationTasksData
		{
			get { return commonOrganizationTasksData; }
			set { commonOrganizationTasksData = value; }
		}

		public string AreYouSureKey
		{
			get
			{
				return areYouSureKey;
			}
			set
			{
				areYouSureKey = value;
			}
		}

		public string DoYouWantToIgnoreKey
		{
			get
			{
				return doYouWantToIgnoreKey;
			}
			set
			{
				doYouWantToIgnoreKey = value;
			}
		}

		public string YouWillLoseKey
		{
			get
			{
				return youWillLoseKey;
			}
			set
			{
				youWillLoseKey = value;
			}
		}

		public string ActionPointsKey
		{
			get
			{
				return actionPointsKey;
			}
			set
			{
				actionPointsKey = value;
			}
		}

		public string DoYouWantToUnignoreKey
		{
			get
			{
				return doYouWantToUngnoreKey;
			}
			set
			{
				doYouWantToUngnoreKey = value;
			}
		}

		public string NoApKey
		{
			get
			{
				return noApKey;
			}
			set
			{
				noApKey = value;
			}
		}

		public Sprite NoApIcon
		{
			get
			{
				return noApIcon;
			}
			set
			{
				noApIcon = value;
			}
		}

		public void Initialize()
		{
			instance = this;
			for (int i = 0; i < Organizations.Count; i++)
			{
				Organizations[i].SetModifiersDictionary();
			}
			// Keeps this object across scene loads, so the static instance keeps pointing at a
			// live object.
			DontDestroyOnLoad(this);

			// Empties leftover active tasks and waiting organizations if a task manager already
			// exists.
			if ( NgoTaskManager.Instance != null )
			{
				NgoTaskManager.Instance.Clear();
			}
		}

		public void Refresh()
		{
			EventManager events = GlobalManager.Instance.events;
			// Clears the NGO event lists first so that a repeated Refresh does not register the
			// same appear events twice.
			events.ClearNgoEventsLists();
			for (int i = 0; i < Organizations.Count; i++)
			{
				// Tags each appear event with its owner and limits it to a single application.
				Organizations[i].appearEvent.organizationId = Organizations[i].organizationId;
				Organizations[i].appearEvent.applyOnlyOnce = true;
				// Random appear events go to the random-draw list, the rest to the trigger list.
				if (Organizations[i].isAppearEventRandom)
				{
					events.AddNgoRandomEvent(Organizations[i].appearEvent);
				}
				else
				{
					events.AddNgoTriggerEvent(Organizations[i].appearEvent);
				}
			}
			InitializeEvents();
			InitializeOrganizations();

			// Clear comes before StartNewGame so the task manager enters the daily loop with no
			// tasks and no waiting organizations.
			if ( NgoTaskManager.Instance != null )
			{
				NgoTaskManager.Instance.Clear();
				NgoTaskManager.Instance.StartNewGame();
			}
			GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
		}

		private void InitializeOrganizations()
		{
			for (int i = 0; i < Organizations.Count; i++)
			{
				Organizations[i].InitializeEvents();
			}
		}

		internal void CheckForPlayerRelationModifiersHack(List<EffectValue> organizationModifiers, Organization organization)
		{
			// Runs as a coroutine on this object, so it needs this MonoBehaviour to be active.
			StartCoroutine(LateRelationsLoadHack(organizationModifiers, organization));
		}

		System.Collections.IEnumerator LateRelationsLoadHack(List<EffectValue> organizationModifiers, Organization organization)
		{
			// Waits 0.1 seconds of scaled time before reading player relations; with timeScale at
			// zero the wait does not finish.
			yield return new WaitForSeconds(0.1f);
			GlobalPlayer Player = GlobalManager.Instance.Player;
			for (int i = 0; i < organizationModifiers.Count; i++)
			{
				// Only modifiers mapped to PLAYER_RELATION are applied again; every other modifier
				// is skipped.
				if (organizationModifiers[i].ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_RELATION)
				{
					organization.ActivateModifierLateHack(organizationModifiers[i]);
				}
			}
			// Relations are recomputed once, after all matching modifiers have been applied.
			GlobalManager.Instance.relations.UpdateRelation(true);
		}
		

		public void LoadValues(NgoManagerState ngoManagerState)
		{
			// Clearing first matters because restored tasks are added with Dictionary.Add, which
			// throws if an organization still holds a task from the previous session.
			if (NgoTaskManager.Instance != null)
			{
				NgoTaskManager.Instance.Clear();
			}
			for (int i = 0; i < Organizations.Count; i++)
			{
				// Looks up each organization's state by id; a missing entry logs an error and
				// passes null on to the organization.
				OrganizationSavedState organizationSavedState = ngoManagerState.GetOrganizationSavedState(Organizations[i].organizationId);
				Organizations[i].LoadValues(organizationSavedState);
			}
		}

		public void FinishLoading()
		{
			GlobalPlayer player = GlobalManager.Instance.Player;
			for (int i = 0; i < Organizations.Count; i++)
			{
				// Runs after LoadValues so each organization evaluates its restored state;
				// relations are then recalculated once and listeners are notified.
				Organizations[i].EvaluateOrganizationStateAfterLoad();
			}
			GlobalManager.Instance.relations.UpdateRelation(true);
			
			OrganizationChangedState();
		}

		public void ActivateOrganization(string organizationId)
		{
			Organization organization = GetOrganization(organizationId);
			if (organization == null)
			{
				// An unknown id logs an error and returns without firing the event or raising the
				// flag.
				Debug.LogErrorFormat("Can't find organization:{0} to activate!", organizationId);
				return;
			}
			organization.Activate();
			OrganizationChangedState();
			isAnyOrganizationChanged = true;
		}

		public void IgnoreOrganization(string organizationId)
		{
			Organization organization = GetOrganization(organizationId);
			if (organization == null)
			{
				// Unlike ActivateOrganization, an unknown id returns without logging.
				return;
			}
			organization.Ignore();
			OrganizationChangedState();
			isAnyOrganizationChanged = true;
		}


		public void OrganizationChangedState()
		{
			if (onOrganizationStateChange != null)
			{
				onOrganizationStateChange();
			}
		}

		public Organization GetOrganization(string organizationId)
		{
			// Returns the first organization with a matching id, or null when none matches.
			Organization foundOrganization = Organizations.Find(organization => organization.organizationId == organizationId);
			return foundOrganization;
		}

		public bool GetIsAnyOrganizationActive()
		{
			for (int i = 0; i < Organizations.Count; i++)
			{
				if (Organizations[i].OrganizationState == Organization.EOrganizationState.ACTIVE)
				{
					return true;
				}
			}
			return false;
		}

		public Organization GetRandomOrganizationByState(Organization.EOrganizationState organizationState)
		{
			List<Organization> organizationsWithPickedState = Organizations.FindAll(organization => organization.OrganizationState == organizationState);
			// Needs at least one organization in the state: with none, Range(0, 0) yields 0 and
			// indexing the empty list throws.
			return organizationsWithPickedState[UnityEngine.Random.Range(0, organizationsWithPickedState.Count)];
		}

		public void Tick()
		{
			if (isNgoDisabled)
			{
				return;
			}
			Timer timer = GlobalManager.Instance.timer;
			for (int i = 0; i < Organizations.Count; i++)
			{
				// Passes each organization whether today is the last day of the month, along with
				// the current time.
				Organizations[i].DailyUpdate(timer.CurrDayIsLastInTheMonth, timer.CurrTime);
			}
		}

		public void InitializeEvents()
		{
			for (int i = 0; i < CommonOrganizationEvents.Count; i++)
			{
				// Adds each common event manager's trigger and random lists to the global pools,
				// which Refresh clears before calling this.
				GlobalManager.Instance.events.AddNgoTriggerEventsRange(CommonOrganizationEvents[i].triggeredEventsList);
				GlobalManager.Instance.events.AddNgoRandomEventsRange(CommonOrganizationEvents[i].randomEventsList);
			}
		}
		#region SaveData

		public NgoManagerState GetNgoManagerState()
		{
			// The returned state has no saved entries; GetOrganizationSavedState needs LoadObject
			// or the serialization constructor to fill them first.
			NgoManagerState state = new NgoManagerState();
			return state;
		}

		internal void SaveObject(System.IO.BinaryWriter writer)
		{
			// A fresh state is enough, because NgoManagerState.SaveObject reads organizations from
			// Instance and not from its own fields.
			NgoManagerState ngoManagerState = new NgoManagerState();
			ngoManagerState.SaveObject(writer);
		}

		internal NgoManagerState LoadObject( System.IO.BinaryReader reader)
		{
			NgoManagerState result = new NgoManagerState();
			// Reads the per-organization blocks in the current Organizations order; the result is
			// meant for LoadValues.
			result.LoadObject(reader);
			return result;
		}
		#endregion
		private void OnDestroy()
		{
		}

		public void ReloadOrganizations()
		{
			for (int i = 0; i < Organizations.Count; i++)
			{
				Organizations[i].ReloadOrganization();
			}
		}

	}
}
