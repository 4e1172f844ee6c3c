/*
 * Side-bar notification icon tied to the block manager's current integrator. Each UpdateMe
 * refreshes a progress slider and the icon sprite from that integrator, and marks the notification
 * expired once no days remain. The tooltip and the click popup both read the same current
 * integrator. Confirming the popup passes it to SwitchBlockIntegrator, while cancelling only
 * closes the stacked background blend. The days-left suffix is localized on the first
 * SetNotification and reused after that.
 */
using UnityEngine;
using UnityEngine.UI;
public class UiBlockIntegratorNotificationIcon : UiSideNotificationIcon {

	[SerializeField]
	Slider progressSlider;
	/// <summary>
	/// The localisation key of the text in a popup window asking if to stop the integration
	/// </summary>
	[SerializeField]
	string popupTextKey = "BLOCK_INTEGRATOR_CANCEL_POPUP";

	private BlockManager CurrentBlockManager {
		get {
			return GlobalManager.Instance.blocks;
		}
	}

	private string dayLeftText;

	[SerializeField]
	string dayLeftKey = "DAYS_LEFT";

	public override void SetNotification(GameNotification notification) {
		base.SetNotification(notification);
		if(dayLeftText == null) {
			dayLeftText = LanguageManager.Instance.GetValue(dayLeftKey);
		}
	}

	public override void UpdateMe() {
		base.UpdateMe();
		var currIntegrator = CurrentBlockManager.CurrentBlockIntegrator;
		if(currIntegrator != null) {
			var daysLeft = currIntegrator.GetTimeToBeReady();
			// The slider shows the elapsed fraction: with a duration of 30 and 12 days left, it
			// reads 1 - 12/30 = 0.6. The float cast keeps the division fractional.
			progressSlider.value = 1f - (((float)daysLeft) / CurrentBlockManager.itegratorInplementationDuration);

			NotificationImage.overrideSprite = currIntegrator.spriteIcon;
			if(daysLeft <= 0 && CurrentNotification != null) {
				//if integration is over but the notification hasn't finished maybe, finish it
				CurrentNotification.HasExpired = true;
			}
		}
		// This runs even when there is no integrator, in which case SetupTooltip returns false.
		UpdateTooltip();
	}

    protected override bool SetupTooltip() {
		var currIntegrator = CurrentBlockManager.CurrentBlockIntegrator;
        if(currIntegrator != null) {

            var tooltip = CurrTooltip;
            tooltip.Clear();

            var key = IconSettings.textKey;

			// The localized text is a format string whose {0} receives the integrator's name.
			key = Localizer.GetValue(key);
			key = string.Format(key, currIntegrator.interialName);
			tooltipLines = SplitLines(key);


            tooltip.SetLine(string.Empty, null);
            SetTooltipsLines(tooltipLines);
            if(CurrentNotification.NotificationContent!= null) {
                tooltip.AddLine(CurrentNotification.NotificationContent);
            }

            // The last line is the days remaining followed by the localized suffix, for example
            // "12" plus the days-left text.
            CurrTooltip.AddLine(string.Format("{0} {1}", currIntegrator.GetTimeToBeReady(), dayLeftText));
            return true;

        }
        
        return false;
    }

	public override void NotificationAction()
	{
		base.NotificationAction();
		var currIntegrator = CurrentBlockManager.CurrentBlockIntegrator;
        if(currIntegrator!= null) {
			
			var popupInterialText = Localizer.GetValue(popupTextKey);
			popupInterialText = string.Format(popupInterialText, currIntegrator.interialName);
            UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(HandleConfirm, HandleCancel, currIntegrator.interialName, popupInterialText, UiPopupSetupManager.PopupType.blockIntegratorCancel, true, currIntegrator.spriteIcon);
		}
    }

	void HandleCancel() {
		UnityUiRoot.Instance.BackgroundBlend.CloseStacked();

	}

	/// <summary>
	/// The current integrator is read again when the player confirms, not taken from the moment the
	/// popup opened.
	/// </summary>
	void HandleConfirm() {
        var currIntegrator = CurrentBlockManager.CurrentBlockIntegrator;
        if(currIntegrator!= null) {
            CurrentBlockManager.SwitchBlockIntegrator(currIntegrator);
        }
    }

}
