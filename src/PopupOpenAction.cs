/*
 * Action that queues a popup with the windows manager and expires its notification once the player
 * answers. The constructor wraps the popup's OK and No callbacks: it keeps the originals and
 * installs its own handlers, which call the original, if any, and then mark the notification
 * expired.
 */
using UnityEngine;

public class PopupOpenAction : BaseAction
{
	private UiWindowsManager.PopupDescription currentPopup;
	private System.Action popupActionYes;
	private System.Action popupActionNo;

	public UiWindowsManager.PopupDescription CurrentPopup {
		get {
			return currentPopup;
		}
		private set {
			currentPopup = value;
		}
	}

	private PopupNotification CurrentNotification { get; set; }

	public PopupOpenAction () : base ()
	{
	} 

	public PopupOpenAction (UiWindowsManager.PopupDescription popupToShow, 
	                        PopupNotification notification) : this ()
	{
		CurrentPopup = popupToShow;
		CurrentNotification = notification;
		popupActionYes = CurrentPopup.ActionAtPopupOk;
		popupActionNo = CurrentPopup.ActionAtPopupNo;
		CurrentPopup.ActionAtPopupOk = ClosePopupActionYes;
		CurrentPopup.ActionAtPopupNo = ClosePopupActionNo;
	}

	public override void Execute ()
	{
		if (CurrentPopup != null) {
			// The popup is queued rather than shown at once; the wrapped callbacks run whenever it
			// is answered.
			UnityUiRoot.Instance.WindowsManager.AddPopupToShow(CurrentPopup);
		}
	}

	private void ClosePopupActionYes() {
		if (popupActionYes != null) {
			popupActionYes.Invoke();
		}
		CurrentNotification.HasExpired = true;
	}

	private void ClosePopupActionNo() {
		if (popupActionNo != null) {
			popupActionNo.Invoke();
		}
		CurrentNotification.HasExpired = true;
	}
}
