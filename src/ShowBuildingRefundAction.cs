/// <summary>
/// Clicking a building's notification opens the building window on its refund view.
/// </summary>
public class ShowBuildingRefundAction : BaseAction
{
	public ProvinceBuildingProcess CurrentProcess { get; private set; }

	public ShowBuildingRefundAction(ProvinceBuildingProcess process) : base()
	{
		CurrentProcess = process;
	}

	public override void Execute()
	{
		UnityUiRoot.Instance.ProvinceBuildingWindow.ShowRefundWindow(CurrentProcess);
	}
}
