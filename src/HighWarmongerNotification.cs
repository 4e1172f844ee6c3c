/// <summary>
/// War side notification shown while a player's BadBoy value is at or above a warmongering
/// threshold; a null or non-existent player expires it at once.
/// </summary>
public class HighWarmongerNotification : GameNotification
{
    private NotificationCenter notificationCentre;

    public HighWarmongerNotification(GlobalPlayer player) : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.WAR, IconNotificationType.HIGH_WARMONGER)
    {
        notificationCentre = GlobalManager.Instance.notificationCenter;
        TargetPlayer = player;
    }

    public override void UpdateState()
    {
        if (TargetPlayer != null)
        {
            // Human players are measured against HighWarmonger and AI players against
            // HighWarmongerForAi. With a threshold of 50, a BadBoy of 49 expires the notice and 50
            // keeps it.
            int warMongerLvl = TargetPlayer.IsHumanPlayer ? notificationCentre.Conditions.HighWarmonger : notificationCentre.Conditions.HighWarmongerForAi;
            bool badBoyValueToSmall = TargetPlayer.BadBoy.ParameterValue < warMongerLvl;
            HasExpired = (TargetPlayer == null) || TargetPlayer.NoneExist || badBoyValueToSmall;
        }
        else
        {
            HasExpired = true;
        }
    }
}
