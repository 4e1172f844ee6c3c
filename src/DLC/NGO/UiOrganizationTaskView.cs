/*
 * Shows an organization's current task or, when there is none, a cooldown panel; the two panels
 * are always toggled opposite to each other.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DLC.NGO
{
	public class UiOrganizationTaskView : UiBasicView
	{
		public Text taskTitle;
		public Text taskDescription;
		public Text relationRewardText;
		public Text relationLossPunishmentText;
		public GameObject activeTaskPanel;
		public GameObject cooldownPanel;
		public Text cooldownLabel;
		/// <summary>
		/// Localization key for the cooldown text; being public, the inspector value can replace
		/// it.
		/// </summary>
		public string WAITING_FOR_NEW_TASK = "WAITING_FOR_NEW_TASK";
		private const string DAYS_WHEN_BE_READY = "DAYS_WHEN_BE_READY";
		public Task currentTask;

		public void LoadTask(OrganizationTask task)
		{
			// A null task means no active task, so the cooldown panel is shown instead.
			if (task == null )
			{
				SetActive(false);
				return;
			}

			currentTask = task;
			SetActive(true);
			task.LoadLocalization();
			try
			{
				// The description is a format string whose placeholders index the condition
				// values; with 3 values only {0} to {2} are valid.
				taskDescription.text = string.Format(task.desctiption, task.ConditionValuesList2.ToArray());
			}
			catch (Exception)
			{
				Debug.LogErrorFormat("taskId:{0}, Format Exception! You can have maximum: {1} index nr", task.uniqueId, task.ConditionValuesList2.Count - 1);

				for (int i = 0; i < task.ConditionValuesList2.Count; i++)
				{
					Debug.LogErrorFormat("{0}) {1}", i, task.ConditionValuesList2[i]);
				}

				// On a format failure the raw template is shown so the panel still has text.
				taskDescription.text = task.desctiption;
			}
			
			taskTitle.text = task.title;
			relationRewardText.text = $"{task.relationGainOnComplete.ToString()}";
			// The loss is shown with a leading minus, so a loss of 10 reads "-10".
			relationLossPunishmentText.text = $"-{task.relationLossOnResign.ToString()}";

			
		}

		public void SetActive(bool active)
		{
			activeTaskPanel.SetActive(active);
			cooldownPanel.SetActive(!active);
		}

		/// <summary>
		/// The label is set to the localized waiting text in both branches, whatever the cooldown
		/// value.
		/// </summary>
		public void UpdateCooldownTime(int cooldownTime)
		{
			if (cooldownTime > 0)
				cooldownLabel.text = $"{LanguageManager.Instance.GetValue(WAITING_FOR_NEW_TASK)}";
			else
				cooldownLabel.text = LanguageManager.Instance.GetValue(WAITING_FOR_NEW_TASK);
		}
	}
}
