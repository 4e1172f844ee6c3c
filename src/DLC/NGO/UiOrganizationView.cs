/*
 * Displays one organization inside the scrolling list. LoadElement rebuilds the modifier icons
 * only when the organization changes, and Reload then applies the hidden, active or ignored state
 * to panels, title, height, state button, relation bar and task view. The state button gets
 * IgnoreOrganization or UnignoreOrganization as its action, and each opens a yes/no popup whose
 * confirmation calls NgoManager. Reload also runs on OnEnable and stores this view on the
 * organization.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DLC.NGO
{
	public class UiOrganizationView : UiScrollingElement<Organization>
	{
		public Organization CurrentOrganization { get; private set; }

		[SerializeField]
		private Text organizationDescriptionText;
		[SerializeField]
		private Image organizationRepresentativeImage;
		[SerializeField]
		private GameObject organizationHiddenSheet;
		[SerializeField]
		private GameObject organizationViewMainPanel;
		[SerializeField]
		private Image organizationIgnoreSheet;
		[SerializeField]
		private Image relationProgressBar;
		[SerializeField]
		private Text relationProgressText;
		[SerializeField]
		private UiModifierIconBar modifiersBar;

		[SerializeField]
		private UiOrganizationViewTitle organizationTitle;
		[SerializeField]
		private UiOrganizationStateButton organizationStateButton;
		[SerializeField]
		private Image organizationStateButtonImage;

		[SerializeField]
		private Sprite ignoreOrganizationSprite;
		[SerializeField]
		private Sprite unignoreOrganizationSprite;

		[SerializeField]
		private UiOrganizationTaskView organizationTaskView;

		[SerializeField]
		private LayoutElement layoutElement;

		[SerializeField]
		private int hiddenOrganizationViewHeight;

		[SerializeField]
		private int activeAndIgnoredOrganizationViewHeight;


		public override void LoadElement(Organization newElement)
		{
			// Reloading the same organization is skipped so its modifier icons are not destroyed
			// and recreated.
			if (CurrElement == newElement)
				return;

			base.LoadElement(newElement);


			// The bar is cleared first because AddModifierIcons only appends.
			modifiersBar.ClearIcons();
			modifiersBar.AddModifierIcons(CurrElement.organizationModifiers.ToArray());



			Reload();
		}

		public override void Reload()
		{
			if (CurrElement == null)
				return;

			var lm = LanguageManager.Instance;

			// A hidden organization shows "?" instead of its localized name.
			var organizationName = CurrElement.OrganizationState == Organization.EOrganizationState.HIDDEN
				? "?"
				: lm.GetValue(CurrElement.organizationNameKey);

			organizationTitle.SetOrganizationTitle(organizationName);

			HandleOrganizationState();


			organizationDescriptionText.text = lm.GetValue(CurrElement.organizationDescriptionKey);
			organizationRepresentativeImage.sprite = CurrElement.organizationRepresentativeSprite;


			relationProgressBar.fillAmount = CurrElement.RelationWithPlayerNormalized;
			// The normalized relation is scaled to a percentage, so 0.5 is shown as 50.
			relationProgressText.text = $"{CurrElement.RelationWithPlayerNormalized * 100}";
			

			organizationStateButton.Organization = CurrElement;
			// This resets the button's enabled state from the unignore day before the ignored
			// branch narrows it by action points.
			organizationStateButton.SetWhenUnignoreIsPossible(CurrElement.DayWhenUnignoreIsPossible);


			if (CurrElement.OrganizationState == Organization.EOrganizationState.IGNORED)
			{
				organizationStateButton.EvaluateIsUnignoreAvailable();
				// An active organization's button stays enabled or disabled purely from the day
				// check, since the action-point check runs only for ignored ones.
				organizationStateButtonImage.sprite = unignoreOrganizationSprite;
			}
			else if (CurrElement.OrganizationState == Organization.EOrganizationState.ACTIVE)
			{
				organizationStateButtonImage.sprite = ignoreOrganizationSprite;
			}

			organizationStateButton.UpdateTooltip();

			OrganizationTask currentTask = null;
			// Days until the next task can be picked, computed before the lookup and passed on
			// only when there is no active task.
			var taskCooldown = CurrElement.DayWhenNextTaskPickIsAvailable - GlobalManager.Instance.timer.CurrTime;


			// TryGetValue leaves currentTask null when the organization has no active task, which
			// LoadTask treats as showing the cooldown panel.
			NgoTaskManager.Instance.ActiveNgoTasksDictionary.TryGetValue(CurrElement, out currentTask);

			organizationTaskView.LoadTask(currentTask);
			organizationTaskView.SetActive(currentTask != null);


			if (currentTask == null)
				organizationTaskView.UpdateCooldownTime(taskCooldown);

			// The organization keeps a reference to the view that last displayed it.
			CurrElement.OrganizationView = this;
		}

		private void HandleOrganizationState()
		{
			// Hidden organizations show only the hidden sheet; the state button and main panel
			// appear for active and ignored ones, the task view only for active ones and the
			// ignore sheet only for ignored ones.
			organizationHiddenSheet.SetActive(CurrElement.OrganizationState == Organization.EOrganizationState.HIDDEN);
			organizationStateButton.gameObject.SetActive(CurrElement.OrganizationState != Organization.EOrganizationState.HIDDEN);
			organizationViewMainPanel.gameObject.SetActive(CurrElement.OrganizationState != Organization.EOrganizationState.HIDDEN);
			organizationTitle.SetOrganizationActive(CurrElement.OrganizationState == Organization.EOrganizationState.ACTIVE);
			organizationTaskView.gameObject.SetActive(CurrElement.OrganizationState == Organization.EOrganizationState.ACTIVE);
			organizationIgnoreSheet.gameObject.SetActive(CurrElement.OrganizationState == Organization.EOrganizationState.IGNORED);

			// The layout height follows the state, so hidden entries take the smaller
			// inspector-set height.
			var height = CurrElement.OrganizationState == Organization.EOrganizationState.HIDDEN ?
				hiddenOrganizationViewHeight :
				activeAndIgnoredOrganizationViewHeight;

			layoutElement.preferredHeight = height;
			layoutElement.minHeight = height;

			// A hidden organization gets no new button action, but its button is already
			// deactivated above.
			if (CurrElement.OrganizationState == Organization.EOrganizationState.ACTIVE)
				organizationStateButton.SetButtonAction(IgnoreOrganization, true);
			else if (CurrElement.OrganizationState == Organization.EOrganizationState.IGNORED)
				organizationStateButton.SetButtonAction(UnignoreOrganization, false);
		}


		public void OnEnable()
		{
			Reload();
		}


		/// <summary>
		/// Method used to call resignation from NgoTaskManager
		/// </summary>
		public void TaskResign()
		{
			if (CurrElement == null)
				return;

			NgoTaskManager.Instance.ResignTask(CurrElement, false);
		}


		/// <summary>
		/// Method asks player if they're sure about ignoring selected organization
		/// </summary>
		private void IgnoreOrganization()
		{
			if (CurrElement == null)
				return;

			// A second ignore popup is not opened while any popup is visible.
			if (UnityUiRoot.Instance.PopupWindow.IsWindowVisible)
				return;

			var lm = LanguageManager.Instance;


			UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(() =>
			{
				// CurrElement is read when the player confirms, not when the popup opens.
				NgoManager.Instance.IgnoreOrganization(CurrElement.organizationId);
			},
			null,
			lm.GetValue(NgoManager.Instance.DoYouWantToIgnoreKey),
			lm.GetValue(NgoManager.Instance.AreYouSureKey),
			UiPopupSetupManager.PopupType.organizationIgnore,
			true,
			null);
		}


		/// <summary>
		/// Method shows popup asking player if they're sure about unignoring organization
		/// </summary>
		private void UnignoreOrganization()
		{
			if (CurrElement == null)
				return;

			var lm = LanguageManager.Instance;


			// The message joins the localized prefix, the action-point cost and the localized
			// unit, e.g. a cost of 5 is placed between the two texts.
			var messageKey = $"{lm.GetValue(NgoManager.Instance.YouWillLoseKey)} {CurrElement.unignoreApCost} {lm.GetValue(NgoManager.Instance.ActionPointsKey)}";

			UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(() =>
			{
				// Action points are deducted before the organization is activated, both only after
				// the player confirms.
				GlobalManager.Instance.Player.ActionPoints.ParameterValue -= CurrElement.unignoreApCost;
				NgoManager.Instance.ActivateOrganization(CurrElement.organizationId);
			},
			null,
			lm.GetValue(NgoManager.Instance.DoYouWantToUnignoreKey),
			messageKey,
			UiPopupSetupManager.PopupType.organizationUnignore,
			true,
			null);			
		}
	}
}
