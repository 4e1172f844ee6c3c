/*
 * Extends Task with NGO data: a uniqueness flag and the relation gained on completion or lost on
 * resign. CreateCopy builds a new task and CopyValuesFrom overwrites an existing one; both copy
 * the same set of fields one by one, and both condition lists go through
 * PropertyCondition.CopyConditions. ApplyRewardFormTask pays out the relation gain and queues the
 * win event.
 */
using System.Runtime.Serialization;
using UnityEngine;
using System;
using System.IO;

namespace DLC.NGO
{
	[System.Serializable]
	public class OrganizationTask : Task
	{
		/// <summary>
		/// Marks a task as unique; Organization tracks finished unique tasks by uniqueId.
		/// </summary>
		public bool isUnique;
		/// <summary>
		/// Added to the organization's relation by ApplyRewardFormTask.
		/// </summary>
		public int relationGainOnComplete;
		public int relationLossOnResign;
		public bool isSetCorrectly;

		public OrganizationTask()
		{
		}

		public bool IsVisibleInEditor { get; set; }
		public bool AreTriggerConditionsVisibleInEditor { get; set; }
		public bool AreSuccessConditionsVisibleInEditor { get; set; }

		public void ApplyRewardFormTask(Organization organization)
		{
			// The gain goes through RelationWithPlayer, so a positive gain applies only while the
			// organization is ACTIVE and is clamped to 100.
			organization.RelationWithPlayer += relationGainOnComplete;
			EventManager eventManager = GlobalManager.Instance.events;
			WorldEvent eventWhenWin = eventManager.GetEventById(eventIdWhenWin);
			// The win event fires only if it exists, for the player's country, with a delay of
			// max(0, eventStartDelay) + 1: a delay of -3 gives 1, and 2 gives 3.
			if (eventWhenWin != null)
			{
				eventManager.TriggerEvent(eventIdWhenWin, GlobalManager.Instance.Player.Country.id, Mathf.Max(0, eventStartDelay) + 1, true);
			}
		}

		public OrganizationTask CreateCopy()
		{
			// Fields are copied one by one, so a field missing from this list, or from
			// CopyValuesFrom, keeps its default in the copy.
			OrganizationTask copy = new OrganizationTask();
			copy.uniqueId = uniqueId;
			copy.title = title;
			copy.titlenKey = titlenKey;
			copy.desctiption = desctiption;
			copy.desctiptionKey = desctiptionKey;
			copy.eventIdWhenWin = eventIdWhenWin;
			copy.eventStartDelay = eventStartDelay;
			copy.isSetCorrectly = isSetCorrectly;
			copy.scoreWhenWin = scoreWhenWin;
			copy.scoreWhenResign = scoreWhenResign;
			copy.moneyWhenWin = moneyWhenWin;
			copy.actionPointsWhenWin = actionPointsWhenWin;
			copy.warmongerWhenWin = warmongerWhenWin;
			copy.eventStartDelay = eventStartDelay;
			copy.eventIdWhenWin = eventIdWhenWin;
			copy.TutorialToShow = TutorialToShow;
			copy.DisableResign = DisableResign;
			copy.ShowTasksWindow = ShowTasksWindow;
			copy.specificForCountry = specificForCountry;

			copy.TargetPlayerSelection = TargetPlayerSelection;
			copy.TargetPlayerSelectionId = TargetPlayerSelectionId;
			copy.TargetProvinceSelection = TargetProvinceSelection;
			copy.ExcludeCapitalProvinceSelection = ExcludeCapitalProvinceSelection;
			copy.TargetProvinceSelection = TargetProvinceSelection;

			// Both condition lists are rebuilt through PropertyCondition.CopyConditions, typed as
			// PropertyTaskCondition.
			copy.conditions = PropertyCondition.CopyConditions<PropertyTaskCondition>(conditions);
			copy.triggerConditions = PropertyCondition.CopyConditions<PropertyTaskCondition>(triggerConditions);

			copy.isUnique = isUnique;
			copy.relationGainOnComplete = relationGainOnComplete;
			copy.relationLossOnResign = relationLossOnResign;

			return copy;
		}

		/// <summary>
		/// Copies the same fields as CreateCopy but writes them into this existing instance, so
		/// references to it see the new values.
		/// </summary>
		public void CopyValuesFrom(OrganizationTask source)
		{
			uniqueId = source.uniqueId;
			title = source.title;
			titlenKey = source.titlenKey;
			desctiption = source.desctiption;
			desctiptionKey = source.desctiptionKey;
			eventIdWhenWin = source.eventIdWhenWin;
			eventStartDelay = source.eventStartDelay;
			isSetCorrectly = source.isSetCorrectly;
			scoreWhenWin = source.scoreWhenWin;
			scoreWhenResign = source.scoreWhenResign;
			moneyWhenWin = source.moneyWhenWin;
			actionPointsWhenWin = source.actionPointsWhenWin;
			warmongerWhenWin = source.warmongerWhenWin;
			eventStartDelay = source.eventStartDelay;
			eventIdWhenWin = source.eventIdWhenWin;
			TutorialToShow = source.TutorialToShow;
			DisableResign = source.DisableResign;
			ShowTasksWindow = source.ShowTasksWindow;
			specificForCountry = source.specificForCountry;

			TargetPlayerSelection = source.TargetPlayerSelection;
			TargetPlayerSelectionId = source.TargetPlayerSelectionId;
			TargetProvinceSelection = source.TargetProvinceSelection;
			ExcludeCapitalProvinceSelection = source.ExcludeCapitalProvinceSelection;
			TargetProvinceSelection = source.TargetProvinceSelection;

			conditions = PropertyCondition.CopyConditions<PropertyTaskCondition>(source.conditions);
			triggerConditions = PropertyCondition.CopyConditions<PropertyTaskCondition>(source.triggerConditions);
			isUnique = source.isUnique;
			relationGainOnComplete = source.relationGainOnComplete;
			relationLossOnResign = source.relationLossOnResign;
		}

		/// <summary>
		/// These four overrides only call the base versions, so they neither write nor read
		/// isUnique, the relation amounts or isSetCorrectly.
		/// </summary>
		public override void SerializeMe(string tag, int index, SerializationInfo info)
		{
			base.SerializeMe(tag, index, info);
		}

		public override void DeserializeMe(string tag, int index, SerializationInfo info)
		{
			base.DeserializeMe(tag, index, info);
		}

		public override void SaveObject(BinaryWriter writer)
		{
			base.SaveObject(writer);
		}

		public override void LoadObject(BinaryReader reader)
		{
			base.LoadObject(reader);
		}
	}
}
