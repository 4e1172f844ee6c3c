/// <summary>
/// War-category side notification for a warhead building task whose action cancels warhead tasks,
/// and which expires when the task is gone, cancelled or out of days.
/// </summary>
public class WarheadNotification : GameNotification
{
    public WarheadNotification(PlayerNuclearPotential.WarheadBuildingTask currentTask)
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.WAR, IconNotificationType.WARHEAD_BUILDING)
    {
        CurrentTask = currentTask;
        // The task and its owner must be non-null here, because the owner's nuclear manager is
        // read to build the action.
        this.NotificationAction = new CancelWarheadTasksAction(CurrentTask, CurrentTask.Owner.NuclearPotential.NuclearManager, UnityUiRoot.Instance);
    }

    public PlayerNuclearPotential.WarheadBuildingTask CurrentTask { get; private set; }

    public override void UpdateState()
    {
        base.UpdateState();

        // The comparison binds before ==, so the last term means DaysLeft is 0 or less; DaysLeft 1
        // keeps the notification active, while 0 expires it.
        HasExpired = CurrentTask == null || CurrentTask.CancelNow || CurrentTask.DaysLeft > 0 == false;
    }

}
