/// <summary>
/// War-category side notification for a terrorism preparation; its action confirms the attack, and
/// it expires once preparation reaches 100 or has been confirmed.
/// </summary>
public class TerroristsFoundNotification : GameNotification
{
    private TerrorismManager.TerrorismPreparation currentPreparation;

    public TerroristsFoundNotification(TerrorismManager.TerrorismPreparation preparation)
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.WAR, IconNotificationType.FOUND_TERROISTS)
    {
        CurrentPreparation = preparation;
        NotificationAction = new ConfirmTerrorismAttack(CurrentPreparation);
    }

    public TerrorismManager.TerrorismPreparation CurrentPreparation
    {
        get { return this.currentPreparation; }
        private set { this.currentPreparation = value; }
    }

    public override void UpdateState()
    {
        UpdateExpired();
    }

    /// <summary>
    /// Run by UpdateState on every update. Expires at 100 progress or once confirmed.
    /// </summary>
    public void UpdateExpired()
    {
        bool confirmed = true;
        // For example, progress 99.5 and unconfirmed keeps it active, while progress 100 or
        // Confirmed true expires it. The flag is recomputed on each call.
        HasExpired = CurrentPreparation.PreparationProgress >= 100.0f || CurrentPreparation.Confirmed == confirmed;
    }

}
