/*
 * Models one NGO organization whose state (hidden, active or ignored) and relation value live on
 * the OrganizationRelations object, while this class turns them into gameplay: while active, its
 * player modifiers are scaled by a curve evaluated at the relation divided by 100. Activate,
 * Ignore and LoadValues move it between states, register its events with the global EventManager,
 * queue it with NgoTaskManager for a task, and apply or end its modifiers. Tasks are built lazily
 * from copies of taskDataList, and finished unique tasks are dropped from that list.
 * SetModifiersDictionary must run before any modifier is activated, because base values are read
 * from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DLC.NGO
{
	[System.Serializable]
	public class Organization
	{
		/// <summary>
		/// Hidden organizations have no events registered, active ones hold modifiers and wait for
		/// tasks, and ignored ones keep their events but lose relation on the last day of each
		/// month.
		/// </summary>
		public enum EOrganizationState
		{
			HIDDEN,
			ACTIVE,
			IGNORED
		}

		public string organizationId;

		public string organizationName;
		public string organizationNameKey = "ORGANIZATION_NAME";

		public string organizationDescription;
		public string organizationDescriptionKey = "ORGANIZATION_DESC";

		public int unignoreCooldown;
		public int unignoreApCost;
		public int taskPickOnResignCooldown;
		public int taskPickOnCompleteCooldown;
		public int taskPickOnActivateCooldown;

		private string activeTaskId;
		public Sprite organizationRepresentativeSprite;

		public bool isAppearEventRandom;
		public NgoEvent appearEvent;

		/// <summary>
		/// Stays -1 until DiscoverOrganization or LoadValues sets it to a game day.
		/// </summary>
		private int dayWhenActivated = -1;

		public const float MIN_RELATION = 0f;
		public const float MAX_RELATION = 100f;

		/// <summary>
		/// Maps the normalized relation (0 to 1) to the multiplier applied to each modifier's base
		/// value.
		/// </summary>
		[SerializeField] private AnimationCurve modifierValueFactorByRelationsAnimationCurve;
		/// <summary>
		/// Both are absolute day numbers compared with timer.CurrTime, and they are set as the
		/// current time plus a cooldown.
		/// </summary>
		private int dayWhenUnignoreIsPossible;
		private int dayWhenNextTaskPickIsAvailable;
		private List<OrganizationTask> tasksList;

		public List<NgoTaskData> taskDataList;
		public List<EffectValue> organizationModifiers;
		public List<NgoEvent> triggeredEventsList; 
		public List<NgoEvent> randomEventsList;
		public List<NgoEvent> ignoredOrganizationEventsList;
		/// <summary>
		/// Ids of unique tasks already finished; they are saved so that LoadValues can remove the
		/// matching tasks from TaskList.
		/// </summary>
		private List<string> finishedUniqueTasksIds = new List<string>();
		public List<NgoEventManager> eventManagers = new List<NgoEventManager>();

		/// <summary>
		/// Holds each modifier's original Value, because ActivateModifiers overwrites Value with
		/// the scaled amount; rescaling from the stored base keeps repeated reloads from
		/// compounding.
		/// </summary>
		private Dictionary<EffectValue, float> modifiersBaseValueDictionary;

		public bool debugShowAvailableTaskCountOnPicks = false;

		public OrganizationRelations organizationRelations;

		/// <summary>
		/// organizationRelations is not created here, so it must be assigned before any state or
		/// relation property is read.
		/// </summary>
		public Organization()
		{
			organizationModifiers = new List<EffectValue>();
			taskDataList = new List<NgoTaskData>();
			eventManagers = new List<NgoEventManager>();
		}
		
		/// <summary>
		/// Copies the names, the sprite and three lists into new lists holding the same elements;
		/// id, cooldowns, event lists and relations keep their defaults.
		/// </summary>
		public Organization(Organization copy)
		{
			organizationName = copy.organizationName;
			organizationNameKey = copy.organizationNameKey;
			organizationDescription = copy.organizationDescription;
			organizationDescriptionKey = copy.organizationDescriptionKey;
			organizationRepresentativeSprite = copy.organizationRepresentativeSprite;
			organizationModifiers = new List<EffectValue>(copy.organizationModifiers);
			taskDataList = new List<NgoTaskData>(copy.taskDataList);
			eventManagers = new List<NgoEventManager>(copy.eventManagers);
		}

		public AnimationCurve ModifierValueFactorByRelationsAnimationCurve
		{
			get
			{
				// The curve is created on demand, so a missing serialized curve never yields null.
				if (modifierValueFactorByRelationsAnimationCurve == null)
				{
					modifierValueFactorByRelationsAnimationCurve = new AnimationCurve();
				}
				return modifierValueFactorByRelationsAnimationCurve;
			}
			set { modifierValueFactorByRelationsAnimationCurve = value; }
		}

        public UiOrganizationView OrganizationView { get; set; }

		public List<OrganizationTask> TaskList
		{
			get
			{
				// Built once, on first access: every source task is marked inactive, then the
				// tasks of a CreateCopy of each data entry are gathered, so removals from this
				// list leave taskDataList unchanged.
				if (tasksList == null)
				{
					tasksList = new List<OrganizationTask>();
					for (int taskDataIdx = 0; taskDataIdx < taskDataList.Count; taskDataIdx++)
					{
						for (int organizationTaskIdx = 0; organizationTaskIdx < taskDataList[taskDataIdx].organizationTasks.Count; organizationTaskIdx++)
						{
							taskDataList[taskDataIdx].organizationTasks[organizationTaskIdx].IsActive = false;
						}
						NgoTaskData taskData = ScriptableObject.CreateInstance<NgoTaskData>();
						taskData = taskDataList[taskDataIdx].CreateCopy();
						tasksList.AddRange(taskData.organizationTasks);
					}
				}
				return tasksList;
			}
		}

		public int DayWhenActivated
		{
			get { return dayWhenActivated; }
			set { dayWhenActivated = value; }
		}

		public List<string> FinishedUniqueTasksIds
		{
			get { return finishedUniqueTasksIds; }
		}

		public bool IsVisibleInEditor { get; set; }
		public bool IsModifiersSectionVisibleInEditor { get; set; }
		public bool IsTasksSectionVisibleInEditor { get; set; }
		public bool IsEventSectionVisibleInEditor { get; set; }
		public bool IsAppearEventVisibleInEditor { get; set; }

		public int DayWhenUnignoreIsPossible
		{
			get { return dayWhenUnignoreIsPossible; }
			set { dayWhenUnignoreIsPossible = value; }
		}

		public int DayWhenNextTaskPickIsAvailable
		{
			get { return dayWhenNextTaskPickIsAvailable; }
			set { dayWhenNextTaskPickIsAvailable = value; }
		}

		public float RelationWithPlayerNormalized
		{
			// Relation divided by 100, so the range 0 to 100 maps to 0 to 1 for the curve.
			get { return organizationRelations.ParameterValue / MAX_RELATION; }
		}

		public float RelationWithPlayer
		{
			get { return organizationRelations.ParameterValue; }
			set
			{
				// Outside ACTIVE only decreases are applied: with a relation of 40, a new value of
				// 50 is ignored while 35 is stored; equal values are ignored too.
				if ((organizationRelations.OrganizationState != EOrganizationState.ACTIVE) && (organizationRelations.ParameterValue <= value))
				{
					return;
				}

				// Clamped to 0..100, so 95 + 10 stores 100.
				organizationRelations.ParameterValue = Mathf.Clamp(value, MIN_RELATION, MAX_RELATION);

				// Modifiers scale with the relation, so an active organization rescales them at
				// once.
				if (organizationRelations.OrganizationState == EOrganizationState.ACTIVE)
				{
					ReloadModifiers();
				}
			}
		}

		public EOrganizationState OrganizationState
		{
			get { return organizationRelations.OrganizationState; }
			set { organizationRelations.OrganizationState = value; }
		}

		public void LoadValues(OrganizationSavedState savedState)
		{
			NgoManager ngoManager = NgoManager.Instance;

			OrganizationState = savedState.OrganizationState;

			// Reading TaskList builds it on first use, and each saved finished id removes at most
			// the first matching task.
			for (int i = 0; i < savedState.FinishedUniqueTasks.Count; ++i)
			{
				for (int j = 0; j < TaskList.Count; j++)
				{
					if (TaskList[j].uniqueId == savedState.FinishedUniqueTasks[i])
					{
						TaskList.Remove(TaskList[j]);
						break;
					}
				}
			}

			// An active organization either restores its saved task or waits in the queue for a
			// new one.
			if (OrganizationState == EOrganizationState.ACTIVE)
			{
				if (savedState.ActiveTask == null)
				{
					NgoTaskManager.Instance.OrganizationsAwaitingForNewTask.Add(this);
				}
				else
				{
					NgoTaskManager.Instance.LoadActiveTask(savedState.ActiveTask , this);
				}
			}

			// Events are first enabled on discovery, so every state other than HIDDEN registers
			// them again after loading.
			if (OrganizationState != EOrganizationState.HIDDEN)
			{
				EnableOrganizationEvents();
			}

			DayWhenActivated = savedState.DayWhenActivated;
			// Written straight to the relation, so the saved value is kept in every state and
			// modifiers are applied only later in EvaluateOrganizationStateAfterLoad.
			organizationRelations.ParameterValue = Mathf.Clamp(savedState.RelationWithPlayer, MIN_RELATION, MAX_RELATION);
			DayWhenNextTaskPickIsAvailable = savedState.DayWhenNextTaskPickIsAvailable;
			DayWhenUnignoreIsPossible = savedState.DayWhenUnignoreIsPossible;
			finishedUniqueTasksIds = new List<string>(savedState.FinishedUniqueTasks);

			organizationName = LanguageManager.Instance.GetValue(organizationNameKey);
			organizationDescription = LanguageManager.Instance.GetValue(organizationDescriptionKey);

			ReloadView();
		}

		/// <summary>
		/// Runs after LoadValues, which stores the relation without touching modifiers, and applies
		/// the modifiers for active organizations.
		/// </summary>
		public void EvaluateOrganizationStateAfterLoad()
		{
			if (OrganizationState == EOrganizationState.ACTIVE)
			{
				ActivateModifiers(true);
			}
		}

		public void InitializeEvents()
		{
			for(int managerIdx = 0; managerIdx < eventManagers.Count; managerIdx++)
			{
				InitializeEvents(eventManagers[managerIdx].triggeredEventsList);
				InitializeEvents(eventManagers[managerIdx].randomEventsList);
				InitializeEvents(eventManagers[managerIdx].ignoredOrganizationEventsList);
			}
		}

		/// <summary>
		/// Adds each event to the global EventManager list; EnableOrganizationEvents registers them
		/// separately as NGO events.
		/// </summary>
		private void InitializeEvents (List<NgoEvent> eventsToInitialize)
		{
			EventManager eventManager = GlobalManager.Instance.events;
			for (int eventsIdx = 0; eventsIdx < eventsToInitialize.Count; eventsIdx++)
			{
				eventManager.AddEventToGlobalList(eventsToInitialize[eventsIdx]);
			}
		}

		/// <summary>
		/// Applies one modifier the same way ActivateModifiers does, then refreshes relations
		/// whatever the modifier's parameter mapping.
		/// </summary>
		public void ActivateModifierLateHack(EffectValue modifier)
		{
			GlobalPlayer player = GlobalManager.Instance.Player;

			modifier.Value = modifiersBaseValueDictionary[modifier] * GetModifierFactorBasedOnRelations();
			modifier.Behaviour = EffectValue.EffBehaviour.resetOnEnd;
			modifier.AppyCreate(player, null, null, organizationName, modifier.SpriteValue);
			modifier.ApplyStart(player);
			GlobalManager.Instance.relations.UpdateRelation();
		}

		public void SetModifiersDictionary()
		{
			// Recreated from the current Values on each call, so calling it after modifiers were
			// scaled would store scaled values as bases; Add throws on a duplicate modifier.
			modifiersBaseValueDictionary = new Dictionary<EffectValue, float>();
			for (int modifierIdx = 0; modifierIdx < organizationModifiers.Count; modifierIdx++)
			{
				modifiersBaseValueDictionary.Add(organizationModifiers[modifierIdx], organizationModifiers[modifierIdx].Value);
			}
		}

		public void DailyUpdate(bool isLastDayOfTheMonth, int currDay)
		{
			// Monthly penalty for ignoring: a relation of 10 with a loss of 15 drops to 0 after
			// clamping.
			if (isLastDayOfTheMonth)
			{
				if (OrganizationState == EOrganizationState.IGNORED)
				{
					RelationWithPlayer -= NgoManager.Instance.RelationLossOnIgnore;
				}
			}

			if (UnityUiRoot.Instance.NgoMainWindow.IsWindowVisible)
			{
				ReloadView();
			}
		}

		public void ApplyTaskPickCooldown(bool wasResign)
		{
			// Example: on day 120 with a resign cooldown of 30, picks are blocked until day 150.
			DayWhenNextTaskPickIsAvailable = GlobalManager.Instance.timer.CurrTime + (wasResign ? taskPickOnResignCooldown : taskPickOnCompleteCooldown);
		}

		/// <summary>
		/// Records the id for saving and removes the task from TaskList.
		/// </summary>
		public void CompletedUniqueTask(OrganizationTask uniqueTask)
		{
			finishedUniqueTasksIds.Add(uniqueTask.uniqueId);
			TaskList.Remove(uniqueTask);
		}

		public void Activate()
		{
			if (organizationRelations.OrganizationState == EOrganizationState.ACTIVE)
			{
				return;
			}

			// Only a hidden organization is discovered; an ignored one that comes back keeps its
			// activation day and its already enabled events.
			if (organizationRelations.OrganizationState == EOrganizationState.HIDDEN)
			{
				DiscoverOrganization();
			}

			organizationRelations.OrganizationState = EOrganizationState.ACTIVE;
			DayWhenNextTaskPickIsAvailable = GlobalManager.Instance.timer.CurrTime + taskPickOnActivateCooldown;

			NgoTaskManager.Instance.OrganizationsAwaitingForNewTask.Add(this);
			ActivateModifiers();
			ReloadView();
		}

		public void ReloadView()
		{
			if (OrganizationView != null)
				{
					OrganizationView.Reload();
			}
		}

		public void Ignore()
		{
			// Only an active organization can be ignored; its modifiers end, the unignore day is
			// set and its task is resigned.
			if (organizationRelations.OrganizationState != EOrganizationState.ACTIVE)
			{
				return;
			}

			organizationRelations.OrganizationState = EOrganizationState.IGNORED;
			DeactivateModifiers();
			DayWhenUnignoreIsPossible = GlobalManager.Instance.timer.CurrTime + unignoreCooldown;
			ReloadView();
			NgoTaskManager.Instance.ResignTask(this , true);
		}
		
		internal void ReloadOrganization()
		{
			// Only an active organization has modifiers to refresh; other states do nothing.
			switch (OrganizationState)
			{
				case EOrganizationState.ACTIVE:
					ReloadModifiers();
					break;
			}
		}

		private void ReloadModifiers()
		{
			if (organizationRelations.OrganizationState != EOrganizationState.ACTIVE)
			{
				return;
			}
			// Ends the current effects before recreating them at the new scale.
			DeactivateModifiers();
			ActivateModifiers();
		}

		private void ActivateModifiers(bool isLoadGame = false)
		{
			GlobalPlayer player = GlobalManager.Instance.Player;
			string organizationName = LanguageManager.Instance.GetValue(organizationNameKey);
			for (int modifierIdx = 0; modifierIdx < organizationModifiers.Count; modifierIdx++)
			{
				// Value is rescaled from the stored base: a base of 10 with a curve value of 0.8
				// at relation 50 (0.5) gives 8.
				organizationModifiers[modifierIdx].Value = modifiersBaseValueDictionary[organizationModifiers[modifierIdx]] * GetModifierFactorBasedOnRelations();
				organizationModifiers[modifierIdx].Behaviour = EffectValue.EffBehaviour.resetOnEnd;
				// Each modifier is recreated under the organization's localized name and started
				// on the player, then the player values that depend on it are recalculated.
				organizationModifiers[modifierIdx].AppyCreate(player, null, null, organizationName, organizationModifiers[modifierIdx].SpriteValue);
				organizationModifiers[modifierIdx].ApplyStart(player);
				CheckForParameterUpdate(organizationModifiers[modifierIdx].ParameterMapping);
			}
		}

		private void DeactivateModifiers(bool checkForParameterUpdate = true)
		{
			GlobalPlayer player = GlobalManager.Instance.Player;
			for (int modifierIdx = 0; modifierIdx < organizationModifiers.Count; modifierIdx++)
			{
				// Ends each modifier on the player; when the flag is false, dependent values are
				// not recalculated.
				organizationModifiers[modifierIdx].ApplyEnd(player);
				if (checkForParameterUpdate)
				{
					CheckForParameterUpdate(organizationModifiers[modifierIdx].ParameterMapping);
				}
			}
		}

		private void CheckForParameterUpdate(ParameterProvider.ParameterMappingType parameterTypeToCheck)
		{
			GlobalPlayer player = GlobalManager.Instance.Player;
			// Only the money, resources and relation mappings trigger a recalculation; other
			// mappings do nothing here.
			switch (parameterTypeToCheck)
			{
				case ParameterProvider.ParameterMappingType.PLAYER_MONEY:
					player.Economy.Money.RecalculateGdpFromBlock();
					break;
				case ParameterProvider.ParameterMappingType.PLAYER_RESOURCES:
					player.Economy.NaturalResources.UpdateResources();
					break;
				case ParameterProvider.ParameterMappingType.PLAYER_RELATION:
					GlobalManager.Instance.relations.UpdateRelation();
					break;
			}
		}

		private void DiscoverOrganization()
		{
			DayWhenActivated = GlobalManager.Instance.timer.CurrTime;
			EnableOrganizationEvents();
		}

		private void EnableOrganizationEvents()
		{
			// Each event is stamped with this organization's id before it is registered; triggered
			// events go to the trigger list, while random and ignored-organization events both go
			// to the random list.
			for (int managerIdx = 0; managerIdx < eventManagers.Count; managerIdx++)
			{
				AddOrganizationIdToEvents(eventManagers[managerIdx].ignoredOrganizationEventsList);
				AddOrganizationIdToEvents(eventManagers[managerIdx].randomEventsList);
				AddOrganizationIdToEvents(eventManagers[managerIdx].triggeredEventsList);

				GlobalManager.Instance.events.AddNgoTriggerEventsRange(eventManagers[managerIdx].triggeredEventsList);
				GlobalManager.Instance.events.AddNgoRandomEventsRange(eventManagers[managerIdx].randomEventsList);
				GlobalManager.Instance.events.AddNgoRandomEventsRange(eventManagers[managerIdx].ignoredOrganizationEventsList);
			}
		}

		public float GetModifierFactorBasedOnRelations()
		{
			return ModifierValueFactorByRelationsAnimationCurve.Evaluate(RelationWithPlayerNormalized);
		}

		private void AddOrganizationIdToEvents(List<NgoEvent> eventsList)
		{
			for (int eventsIdx = 0; eventsIdx < eventsList.Count; eventsIdx++)
			{
				eventsList[eventsIdx].organizationId = organizationId;
			}
		}
	}
}
