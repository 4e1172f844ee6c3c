/*
 * The ignore/unignore button on an organization view stores the action to run, tints itself white
 * or gray from IsEnabled and builds a tooltip that names the action and, for a non-active
 * organization the player cannot afford, the action-point shortfall.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DLC.NGO
{
	public sealed class UiOrganizationStateButton : UiBasicView
	{
		public Organization Organization { get; set; }

		private bool isEnabled = true;

		public bool IsEnabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		[SerializeField]
		private Text dateLabel;

		[SerializeField]
		private string ignoreLocKey;

		[SerializeField]
		private string unignoreLocKey;

		private const string DAYS_WHEN_BE_READY = "DAYS_WHEN_BE_READY";

		private Button button;
		private Action onButtonAction;


		/// <summary>
		/// The flag chooses between the ignore and unignore tooltip keys set in the inspector.
		/// </summary>
		public void SetButtonAction(Action action, bool IsIgnoreAction)
		{
			onButtonAction = action;

			tooltipKey = IsIgnoreAction ? ignoreLocKey : unignoreLocKey;
		}

		/// <summary>
		/// IsEnabled is overwritten here from the day check alone, so it must run before
		/// EvaluateIsUnignoreAvailable, which only narrows it further.
		/// </summary>
		public void SetWhenUnignoreIsPossible(int whenUnignoreIsPossible)
		{
			// Example: unignore possible on day 12 with the timer at day 9 gives 3 days left, so
			// the button is disabled and the label reads "3" plus the localized suffix.
			int daysLeftToActivate = whenUnignoreIsPossible - GlobalManager.Instance.timer.CurrTime;
			IsEnabled = daysLeftToActivate <= 0;

			// exclusive or
			if (dateLabel.gameObject.activeInHierarchy == IsEnabled)
				dateLabel.gameObject.SetActive(!IsEnabled);

			// if there is still some days remaining then show it
			if (daysLeftToActivate > 0)
				dateLabel.text = $"{daysLeftToActivate} {LanguageManager.Instance.GetValue(DAYS_WHEN_BE_READY)}";
			else
				dateLabel.text = string.Empty;

			ToggleEnabled();
		}

		public void EvaluateIsUnignoreAvailable()
		{
			var playerAp = GlobalManager.Instance.Player.ActionPoints.ParameterValue;
			var unignoreApCost = Organization.unignoreApCost;

			// With 4 action points and a cost of 5 the button becomes disabled even when the day
			// check passed.
			IsEnabled = IsEnabled && playerAp >= unignoreApCost;

			ToggleEnabled();
		}

		protected override bool SetupTooltip()
		{
			CurrTooltip.Clear();

			// The first line is set to empty and the localized action name is appended after it.
			CurrTooltip.SetLine(string.Empty);
			CurrTooltip.AddLine(LanguageManager.Instance.GetValue(tooltipKey));

			if (Organization.OrganizationState == Organization.EOrganizationState.ACTIVE)
				return true;
			else
			{
				var lm = LanguageManager.Instance;
				var playerAp = GlobalManager.Instance.Player.ActionPoints.ParameterValue;
				var unignoreApCost = Organization.unignoreApCost;

				if (playerAp < unignoreApCost)
				{
					var apText = lm.GetValue(NgoManager.Instance.NoApKey);
					CurrTooltip.AddLine($"{apText} {playerAp} / {unignoreApCost}", NgoManager.Instance.NoApIcon, true);
				}
			}

			return true; 
		}
	
		/// <summary>
		/// A disabled button swallows the click, so the stored action runs only while IsEnabled is
		/// true.
		/// </summary>
		public void ButtonAction()
		{
			if (!IsEnabled)
				return;

			onButtonAction?.Invoke();
		}

		void ToggleEnabled()
		{
			// The Button is fetched lazily and cached on first use.
			if (button == null)
				button = GetComponent<Button>();

			if (IsEnabled)
				button.targetGraphic.color = Color.white;
			else
				button.targetGraphic.color = Color.gray;
		}
	}
}
