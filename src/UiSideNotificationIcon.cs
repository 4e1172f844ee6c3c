using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One icon of the side notification bar, showing a GameNotification.
/// </summary>
public class UiSideNotificationIcon : UiBasicView
{
    [SerializeField]
    private Image notificationImage;

    protected string[] tooltipLines;

    public GameNotification CurrentNotification { get; protected set; }

    public IconNotificationSettings.SingleIconSettings IconSettings { get; protected set; }

    public Image NotificationImage { get { return notificationImage; } }

    public LanguageManager Localizer { get { return LanguageManager.Instance; } }

    public GlobalPlayer HumanPlayer { get { return GlobalManager.Instance.Player; } }

    public virtual void SetNotification(GameNotification notification)
    {
        throw new NotImplementedException();
    }

    public virtual void NotificationAction()
    {
        throw new NotImplementedException();
    }

    protected void SetTooltipsLines(string[] lines)
    {
        throw new NotImplementedException();
    }
}
