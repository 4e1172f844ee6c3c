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

    /// <summary>
    /// Shows the notification with the icon settings of its icon type.
    /// </summary>
    public virtual void SetNotification(GameNotification notification)
    {
        CurrentNotification = notification;
        IconSettings = GlobalManager.Instance.notificationCenter.IconSettings.GetIconSettings(notification.NotificationIconType);
        notificationImage.sprite = IconSettings.iconSprite;
    }

    /// <summary>
    /// The icon's click: runs the notification's action, if it has one.
    /// </summary>
    public virtual void NotificationAction()
    {
        if (CurrentNotification != null)
        {
            CurrentNotification.ExecuteAction();
        }
    }

    public override void UpdateMe()
    {
        base.UpdateMe();
        UpdateTooltip();
    }

    /// <summary>
    /// The icon's text (its settings' key) line by line, then the notification's content.
    /// </summary>
    protected override bool SetupTooltip()
    {
        if (CurrentNotification == null)
        {
            return false;
        }

        CurrTooltip.Clear();
        tooltipLines = SplitLines(Localizer.GetValue(IconSettings.textKey));
        CurrTooltip.SetLine(string.Empty, null);
        SetTooltipsLines(tooltipLines);
        if (CurrentNotification.NotificationContent != null)
        {
            CurrTooltip.AddLine(CurrentNotification.NotificationContent);
        }
        return true;
    }

    /// <summary>
    /// Adds the lines to the tooltip; a "[s]" line puts a separator after the line before it.
    /// </summary>
    protected void SetTooltipsLines(string[] lines)
    {
        UiTooltipLine lastLine = null;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i] == SPEARATOR_LINE_KEYWORLD)
            {
                CurrTooltip.AddSeparator(lastLine);
            }
            else
            {
                lastLine = CurrTooltip.AddLine(lines[i], null, false);
            }
        }
    }
}
