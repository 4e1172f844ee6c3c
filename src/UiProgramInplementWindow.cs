using System;

/// <summary>
/// Popup that shows the costs of starting a program, spy operation or project, or the refund of
/// cancelling one, and runs the confirm or decline action.
/// </summary>
public class UiProgramInplementWindow : UiBaseWindow
{
	public void LoadProgram(GlobalPlayer owner, GlobalPlayer otherPlayer, Program program, PlayerProvince province)
	{
		throw new NotImplementedException();
	}

	public void LoadSpyOperation(GlobalPlayer owner, GlobalPlayer otherPlayer, SpyOperation spyOperation, PlayerProvince province)
	{
		throw new NotImplementedException();
	}

	public void LoadProject(GlobalPlayer owner, Project project)
	{
		throw new NotImplementedException();
	}

	public void LoadProgramRefund(GlobalPlayer owner, GlobalPlayer otherPlayer, Program program, PlayerProvince province)
	{
		throw new NotImplementedException();
	}

	public void LoadProjectRefund(GlobalPlayer owner, Project project, bool fromNotification)
	{
		throw new NotImplementedException();
	}

	public void LoadUnitsRefund(GlobalPlayer owner, Program buildProgram)
	{
		throw new NotImplementedException();
	}

	public void ShowProgramPopup(bool allowConfirm, Action onConfirm, Action onDecline)
	{
		throw new NotImplementedException();
	}

	public void ShowProjectPopup(bool allowConfirm, Action onConfirm, Action onDecline)
	{
		throw new NotImplementedException();
	}

	public void ShowRefundPopup(Action onConfirm, Action onDecline)
	{
		throw new NotImplementedException();
	}

	public void ShowRefundProjectPopup(Action onConfirm, Action onDecline)
	{
		throw new NotImplementedException();
	}
}
