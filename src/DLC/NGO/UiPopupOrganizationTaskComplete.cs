/*
 * The task-completed popup shows a task's title, formatted description, organization image and
 * relation gain. While one task is displayed, further completions are queued in two parallel
 * queues, and ClickOK hides the popup and shows the next queued pair. Showing pauses the game
 * timer when it was running and stacks the background blend, and hiding undoes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DLC.NGO
{
	public class UiPopupOrganizationTaskComplete : UiBaseWindow
	{
		private OrganizationTask CurrentTask { get; set; }
		private Organization CurrentOrganization { get; set; }
		[SerializeField]
		private Text title;
		[SerializeField]
		private Text description;
		[SerializeField]
		private Text relationText;
		[SerializeField]
		private Image organizationImage;
		[SerializeField]
		private UiBasicTooltip organizationBasicTooltip;

		/// <summary>
		/// Queue used to ensure if more tasks will be completed then they won't overlap.
		/// </summary>
		private Queue<OrganizationTask> tasksQueue = new Queue<OrganizationTask>();

		/// <summary>
		/// Queue used to ensure if more tasks will be completed then they won't overlap.
		/// </summary>
		private Queue<Organization> organizationQueue = new Queue<Organization>();

		bool WasPausedBeforeShown { get; set; }

		public override void OnSpawn()
		{
			UnityUiRoot.Instance.NgoTaskCompletePopup = this;

			// The high priority value is passed to the base window's display ordering.
			displayPriority = 1000;
		}

		public void ShowTaskCompleteWindow(OrganizationTask completeTask, Organization organization)
		{
			// if one task is already completed and player completed next one and the first one is pretty fast)
			if (CurrentTask != null && CurrentPlayer != null && CurrentOrganization != null)
			{
				tasksQueue.Enqueue(completeTask);
				organizationQueue.Enqueue(organization);
				return;
			}

			CurrentTask = completeTask;
			CurrentOrganization = organization;

			// The fields are assigned before this check, so a null argument leaves them set to
			// that argument and nothing is shown.
			if (CurrentTask == null || CurrentPlayer == null || CurrentOrganization == null)
				return;
			
			CurrentTask.LoadLocalization();

			var lm = LanguageManager.Instance;
			var titleText = CurrentTask.title;

			title.text = titleText;

			try
			{
				// A format failure skips the rest of this block, leaving the tooltip and image
				// from the previous task, while title and relation text are still updated.
				description.text = string.Format(CurrentTask.desctiption, CurrentTask.ConditionValuesList2.ToArray());
				organizationBasicTooltip.TooltipBasicText = lm.GetValue(organization.organizationNameKey);
				organizationBasicTooltip.SplitLines();
				organizationImage.sprite = organization.organizationRepresentativeSprite;
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.ToString());
			}

			var percentValue = CurrentTask.relationGainOnComplete;
			// The gain is shown as a percentage, e.g. 15 reads "+15%".
			relationText.text = $"+{percentValue}%";



			Show();
		}

		protected override void ShowWindowSound()
		{
			SoundsManager SM = GlobalManager.Instance.SoundManager;

			if (SM != null)
				SM.PlaySound(SM.SuccessTaskSound);
		}

		public void ClickOK()
		{
			// CurrentTask is cleared before showing the next pair so the call below displays it
			// instead of queueing it again.
			CurrentTask = null;
			HideWindow();

			if (tasksQueue.Count > 0 && organizationQueue.Count > 0)
			{
				ShowTaskCompleteWindow(tasksQueue.Dequeue(), organizationQueue.Dequeue());
			}
		}

		private void SetupRewardIcon(Text label, int value)
		{
			if (label.transform.parent != null)
				label.transform.parent.gameObject.SetActive(value != 0);
		}

		protected override void OnBeforeShowWindow()
		{
			if (UnityUiRoot.Instance.BackgroundBlend)
			{
				UnityUiRoot.Instance.BackgroundBlend.ShowStacked();
			}

			Timer timer = GlobalManager.Instance.timer;
			// Whether the timer was already paused is recorded, so hiding later unpauses only a
			// timer this popup paused itself.
			WasPausedBeforeShown = timer.IsPaused;

			if (!WasPausedBeforeShown)
			{
				timer.Pause();
			}
		}

		protected override void OnBeforeHideWindow()
		{
			if (UnityUiRoot.Instance.BackgroundBlend)
			{
				UnityUiRoot.Instance.BackgroundBlend.CloseStacked();
			}

			if (!WasPausedBeforeShown)
			{
				GlobalManager.Instance.timer.Unpause();
			}
			// The flag is reset after every hide so a later show records the timer state afresh.
			WasPausedBeforeShown = false;
		}
	}
}
