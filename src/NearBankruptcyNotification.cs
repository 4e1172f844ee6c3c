/// <summary>
/// Internal-info side notification that stays active while a player's debt-to-GDP ratio is close to
/// the maximum their political system allows, and that publishes the debt level at which bankruptcy
/// occurs.
/// </summary>
public class NearBankruptcyNotification : GameNotification
{
    public int DebtToBankrupt { get; set; }

    private NotificationCenter notificationCentre;

    public NearBankruptcyNotification(GlobalPlayer player) : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.INTERNAL_INFO, IconNotificationType.NEAR_BANKRUPTCY)
    {
        notificationCentre = GlobalManager.Instance.notificationCenter;
        TargetPlayer = player;
    }

    public override void UpdateState()
    {
        float maxDebtValue = GlobalManager.Instance.economy.debtMaxPercentOfGdp * TargetPlayer.PoliticSystem.possibleDeficitModifier;
        float currentDebtToGdpPercentage = TargetPlayer.Economy.DebtPercentage;
        DebtToBankrupt = (int)(maxDebtValue * TargetPlayer.Economy.GDP.ParameterValue);

        // Example: a max of 1.0 × modifier 0.8 gives 0.8; DebtPercentage 0.6 gives a ratio of
        // 0.75, so against a NearBankruptcy value of 0.9 it expires. With a GDP of 1000,
        // DebtToBankrupt is 800.
        HasExpired = (currentDebtToGdpPercentage / maxDebtValue) < notificationCentre.Conditions.NearBankruptcy;
    }
}
