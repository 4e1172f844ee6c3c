/*
 * Asks through a yes/no popup whether to cancel a warhead building task; confirming only sets the
 * task's CancelNow flag.
 */
using UnityEngine;

public class CancelWarheadTasksAction : BaseAction
{
	public PlayerNuclearPotential.WarheadBuildingTask CurrentTask { get; private set; }

	public NuclearWarheadsManager WarheadsManager { get; private set; }

	public UnityUiRoot UiRoot { get; private set; }

	public CancelWarheadTasksAction (PlayerNuclearPotential.WarheadBuildingTask currentTask,
	                                 NuclearWarheadsManager warheadsManager,
	                                 UnityUiRoot uiRoot) : base()
	{
		CurrentTask = currentTask;
		WarheadsManager = warheadsManager;
		UiRoot = uiRoot;
	}

    public override void Execute()
    {
        // The popup appears only when task, UI root and manager are all set; base.Execute runs
        // either way.
        if (CurrentTask != null && UiRoot != null && WarheadsManager != null) {
			// No decline callback is given, so declining does nothing.
			UiRoot.PopupWindow.ShowYesNoPopup(HandleConfirm, null, WarheadsManager.DoYouWantToCancelText, null, UiPopupSetupManager.PopupType.empty, true, null);
        }
        base.Execute();
    }

	private void HandleConfirm() {
		if (CurrentTask != null) {
			CurrentTask.CancelNow = true;
		}
	}
}
