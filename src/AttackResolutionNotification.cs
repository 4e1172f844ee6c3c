/// <summary>
/// Side notification in the diplomatic category about an attack resolution proposal aimed at a
/// target player. UpdateState marks it expired once that player is null or NoneExist, or once the
/// proposition reports ResolutionExpired.
/// </summary>
public class AttackResolutionNotification : GameNotification
{
    public ResolutionProposition Proposition { get; private set; }

    public AttackResolutionNotification(GlobalPlayer targetPlayer, ResolutionProposition proposition)
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.DIPLOMATIC, IconNotificationType.ATTACK_RESOLUTION)
    {
        TargetPlayer = targetPlayer;
        Proposition = proposition;
    }

    public GlobalPlayer HumanPlayer
    {
        get { return GlobalManager.Instance.Player; }
    }

    public override void UpdateState()
    {
        bool blockLeaderFired = false;
        if ((TargetPlayer == null) || TargetPlayer.NoneExist)
        {
            blockLeaderFired = true;
        }

        HasExpired = blockLeaderFired || Proposition.ResolutionExpired;
    }
}
