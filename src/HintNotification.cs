/// <summary>
/// Hint-panel notification with a title, one or two text arguments and a date suffix; it overrides
/// no UpdateState, so it only holds data for display.
/// </summary>
public class HintNotification : GameNotification
{
    private string firstString;
    private string secondString;
    private string dateString;
    private bool dontNeedLocalization;

    public HintNotification(string title, string firstString, string secondString = null) : base(GameNotificationType.HINTPANEL_NOTIFICAITON, GameNotificationCategory.HINT, IconNotificationType.NONE)
    {
        this.firstString = firstString;
        this.secondString = secondString;

        // The date is read once here with a leading space and parentheses, so it records when the
        // hint was created rather than when it is shown. The public setter can replace it later.
        DateString = string.Format(" ({0})", GameTime.CurrentDateString);   
        NotificationTitle = title;
    }

    public string FirstString
    {
        get { return firstString; }
    }

    public string SecondString
    {
        get { return secondString; }
    }

    public string DateString
    {
        get { return dateString; }
        set { dateString = value; }
    }

    /// <summary>
    /// Only stored here; nothing in this class reads it.
    /// </summary>
    public bool DontNeedLocalization
    {
        get { return dontNeedLocalization; }
        set { dontNeedLocalization = value; }
    }

    private Timer GameTime
    {
        get { return GlobalManager.Instance.timer; }
    }
}
