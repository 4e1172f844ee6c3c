/// <summary>
/// Side notification backed by an InfoNotificationSetting that exposes the setting and its id. It
/// never expires on its own and is closed by calling Remove.
/// </summary>
public class TriggeredInfoNotification : GameNotification
{

    private InfoNotificationSetting currSetting;

    #region Properties

    /// <summary>
    /// Reads through to the setting, so the setting must not be null.
    /// </summary>
    public string Id
    {
        get { return currSetting.Id; }
    }

    public InfoNotificationSetting CurrSetting
    {
        get { return currSetting; }
    }
    #endregion

    public TriggeredInfoNotification(InfoNotificationSetting setting, GameNotificationCategory category)
        : base(GameNotificationType.SIDE_NOTIFICATION, category, IconNotificationType.TRIGGERED_INFO)
    {
        currSetting = setting;
    }

    #region Methods

    public void Remove()
    {
        HasExpired = true;
    }
    #endregion
}
