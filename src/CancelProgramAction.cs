/*
 * Action that, when run for a running program, loads its refund details into the program window
 * and shows a confirm/decline popup, using the project variant when the program is a project.
 * Confirming dismisses the program from its owner's programs.
 */
using UnityEngine;

public class CancelProgramAction : BaseAction
{
	protected ProgramInProcess CurrentRunningProgram {
		get;
		set;
	}

	[SerializeField]
	private string confirmMessageKey = "DO_YOU_WANT_CANCEL";

	public CancelProgramAction (ProgramInProcess program) : base()
	{
		CurrentRunningProgram = program;
	}

	public override void Execute ()
	{
		if (CurrentRunningProgram != null) {
			Program program = CurrentRunningProgram.CurrentProgram;
			// The project path passes no other player or province, while the program refund needs
			// both.
			if (!program.IsProject) {
				UnityUiRoot.Instance.ProgramWindow.LoadProgramRefund(CurrentRunningProgram.Owner, 
			                                                 CurrentRunningProgram.OtherPlayer, 
			                                                 program, 
			                                                 CurrentRunningProgram.SelectedProvince);
				UnityUiRoot.Instance.ProgramWindow.ShowRefundPopup(HandleConfirm, HandleDecline);
			} else {
                Project project = CurrentRunningProgram.CurrentProgram as Project;
				UnityUiRoot.Instance.ProgramWindow.LoadProjectRefund(CurrentRunningProgram.Owner, project, true);
				UnityUiRoot.Instance.ProgramWindow.ShowRefundProjectPopup(HandleConfirm, HandleDecline);
			}
		}
	}

	public void HandleConfirm() {
		// Reads CurrentRunningProgram when the player confirms, not when the popup opened.
		CurrentRunningProgram.Owner.Programs.DismistProgram(CurrentRunningProgram.CurrentProgram, CurrentRunningProgram.OtherPlayer);
	}
	
	/// <summary>
	/// Passed as the decline callback; declining leaves the program running.
	/// </summary>
	public void HandleDecline() {

	}
}
