/// <summary>
/// War-category side notification that records its terrorism manager, with no action and no expiry
/// logic of its own.
/// </summary>
public class TerrorTriggerNotification : GameNotification
{
    public TerrorTriggerNotification(TerrorismManager terrorismManager)
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.WAR, IconNotificationType.TERRORISTS_TRIGGER)
    {
        CurrentTerrorManager = terrorismManager;
    }

    public TerrorismManager CurrentTerrorManager { get; private set;}
}
