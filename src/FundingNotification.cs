/// <summary>
/// Diplomatic side notification for one GlobalFunding; clicking it opens that funding's window, and
/// it expires once the funding reports FundingFinished.
/// </summary>
public class FundingNotification : GameNotification
{
    public GlobalFunding CurrentFunding { get; private set; }

    public FundingNotification(GlobalFunding funding) : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.DIPLOMATIC, IconNotificationType.GLOBAL_FUNDING)
    {
        CurrentFunding = funding;
        NotificationAction = new ShowFundingWindowAction(CurrentFunding);
    }

    public override void UpdateState()
    {
        HasExpired = CurrentFunding.FundingFinished;
    }
}
