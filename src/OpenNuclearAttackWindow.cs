/*
 * Action that opens the nuclear attack result window with the attacker, defender, outcome and
 * effect values stored in a popup record, then marks its notification expired.
 */
using UnityEngine;

public class OpenNuclearAttackWindow : BaseAction
{
	private NuclearAttackBase.NuclearAttackPopup currentPopup;

	public NuclearAttackBase.NuclearAttackPopup CurrentPopup {
		get {
			return currentPopup;
		}
		private set {
			currentPopup = value;
		}
	}

	private PopupNotification CurrentNotification { get; set; }

	public OpenNuclearAttackWindow () : base ()
	{
	} 

	public OpenNuclearAttackWindow (NuclearAttackBase.NuclearAttackPopup popupToShow, 
	                                PopupNotification notification) : this ()
	{
		// The popup record and notification are kept until Execute runs.
		CurrentPopup = popupToShow;
		CurrentNotification = notification;
	}

	public override void Execute ()
	{
		// With no popup the window stays closed, but the notification below is still marked
		// expired.
		if (CurrentPopup != null) {
			// Reads the backing field directly; it always holds the same value as CurrentPopup.
			UnityUiRoot.Instance.NuclearAttackResultWindow.ShowWindow(currentPopup.attacker, 
			                                                          currentPopup.defender, 
			                                                          currentPopup.warmonger, 
			                                                          currentPopup.enviroment, 
			                                                          currentPopup.nuclearAttack, 
			                                                          currentPopup.attackWasSuccessful, 
			                                                          currentPopup.effectsValues);
		}
		CurrentNotification.HasExpired = true;
	}
}
