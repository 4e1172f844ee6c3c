/// <summary>
/// Side notification for a province building process that offers a refund action and expires when
/// the process is gone, has finished, or its province owner is not a human player.
/// </summary>
public class ProvinceBuildingNotification : GameNotification
{
    public ProvinceBuildingNotification(ProvinceBuildingProcess buildingProcess)
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.PROGRAM, IconNotificationType.PROVINCE_BUILDING)
    {
        CurrentProcess = buildingProcess;
        NotificationAction = new ShowBuildingRefundAction(CurrentProcess);
    }

    public ProvinceBuildingProcess CurrentProcess { get; private set; }

    public override void UpdateState()
    {
        // While the process still has time left, a missing province or owner is logged and the
        // update returns, keeping the previous HasExpired; this also keeps the final line from
        // dereferencing a null.
        if (CurrentProcess != null && CurrentProcess.TimeToEnd > 0 && CurrentProcess.TargetProvince == null)
        {
            UnityEngine.Debug.LogError("CurrentProcess.TargetProvince is null");
            return;
        }

        if (CurrentProcess != null && CurrentProcess.TimeToEnd > 0 && CurrentProcess.TargetProvince.Owner == null)
        {
            UnityEngine.Debug.LogError("CurrentProcess.TargetProvince.Owner is null");
            return;
        }

        // A TimeToEnd of 0 or below expires the notification before the owner is read, because
        // evaluation short-circuits.
        HasExpired = CurrentProcess == null || CurrentProcess.TimeToEnd <= 0 || !CurrentProcess.TargetProvince.Owner.IsHumanPlayer;
    }
}
