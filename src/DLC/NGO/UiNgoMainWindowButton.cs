/*
 * A blinking button that opens the NGO main window; it deactivates itself whenever the NGO DLC or
 * manager is unavailable or NGO is disabled, and it blinks while organizations changed and the
 * window is hidden.
 */
using DLC;
using UnityEngine;
using UnityEngine.UI;

namespace DLC.NGO
{
	public class UiNgoMainWindowButton : BlinkingButton
	{
		public void ShowNgoMainWindow()
		{
			UnityUiRoot.Instance.NgoMainWindow.Show();
		}

		protected override void Start()
		{
			base.Start();


			// Start and OnEnable both run this check, so the button stays hidden even when
			// something re-enables it.
			if (IsNgoAvailable() == false)
				gameObject.SetActive(false);
		}

		protected override void FixedUpdate()
		{
			// While the window exists and is hidden, a pending change makes the button blink;
			// otherwise (window visible or not yet registered) a pending change stops the blink.
			if ( UnityUiRoot.Instance.NgoMainWindow != null && !UnityUiRoot.Instance.NgoMainWindow.IsWindowVisible)
			{
				if(NgoManager.isAnyOrganizationChanged)
				 StartBlink();			
			}
			else if (NgoManager.isAnyOrganizationChanged)
				StopBlink();


			base.FixedUpdate();
		}

		protected override void StopBlink()
		{
			base.StopBlink();
			// Clearing the shared change flag here keeps the next FixedUpdate from starting the
			// blink again until NgoManager sets the flag anew.
			NgoManager.isAnyOrganizationChanged = false;
		}

		private bool IsNgoAvailable()
		{
			// The conditions short-circuit left to right, so the DLC check runs only when
			// DlcManager.instance exists.
			return DlcManager.instance != null && DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) && NgoManager.Instance != null && !NgoManager.IsNgoDisabled;
		}

		private void OnEnable()
		{
			if (IsNgoAvailable() == false)
				gameObject.SetActive(false);
		}
	}
}
