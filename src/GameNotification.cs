/*
 * Holds the shared state of an in-game notification: type, category and icon fixed at
 * construction, optional title and text, flags for critical, seen and expired, an optional action
 * and a target player. Expiry works in one of two modes, chosen by HasTimeDuration: a plain stored
 * flag, or a countdown in TimeDuration that counts as expired at zero or below. Subclasses
 * override UpdateState to recompute HasExpired from the game object they track. ExecuteAction runs
 * the attached BaseAction only when one is set.
 */
using System;
using UnityEngine;

[Serializable]
public class GameNotification
{
    /// <summary>
    /// Only type, category and icon are set here; title and content start null, every flag false
    /// and TimeDuration 0.
    /// </summary>
    public GameNotification(GameNotificationType notificationType, GameNotificationCategory notificationCategory, IconNotificationType iconType)
    {
        this.NotificationType = notificationType;
        this.NotificationCategory = notificationCategory;
        this.NotificationIconType = iconType;
    }

    private GameNotificationType notificationType;

    /// <summary>
    /// The protected setter lets only subclasses change the type after construction;
    /// NotificationCategory works the same way.
    /// </summary>
    public GameNotificationType NotificationType
    {
        get { return this.notificationType; }
        protected set { notificationType = value; }
    }

    private GameNotificationCategory notificationCategory;

    public GameNotificationCategory NotificationCategory
    {
        get { return this.notificationCategory; }
        protected set { notificationCategory = value; }
    }

    private string notificationTitle;

    public string NotificationTitle
    {
        get { return this.notificationTitle; }
        set { this.notificationTitle = value; }
    }

    private string notificationContent;

    public string NotificationContent
    {
        get { return this.notificationContent; }
        set { notificationContent = value; }
    }

    private bool isCritical;

    public bool IsCritical
    {
        get { return this.isCritical; }
        set { this.isCritical = value; }
    }

    private bool hasTimeDuration;

    public bool HasTimeDuration
    {
        get { return this.hasTimeDuration; }
        set { this.hasTimeDuration = value; }
    }

    private int timeDuration;

    public int TimeDuration
    {
        get { return this.timeDuration; }
        // Writes are dropped unless HasTimeDuration is already true, so callers must set
        // HasTimeDuration first; with it false, assigning 30 leaves the value at 0.
        set
        {
            if (HasTimeDuration)
            {
                this.timeDuration = value;
            }
        }
    }

    private bool seenByPlayer;

    public bool SeenByPlayer
    {
        get { return this.seenByPlayer; }
        set { this.seenByPlayer = value; }
    }

    private bool hasExpired = false;

    public bool HasExpired
    {
        get
        {
            // In timed mode the stored flag is ignored: a TimeDuration of 5 reads as not expired,
            // while 0 or -3 reads as expired.
            if (HasTimeDuration)
            {
                return TimeDuration <= 0 || false;
            }
            return hasExpired;
        }
        set
        {
            // In timed mode only true has an effect: it forces TimeDuration to -1 so the getter
            // reports expiry, and false cannot revive a timed notification. In untimed mode the
            // value is stored as given.
            if (HasTimeDuration)
            {
                if (value == true)
                {
                    TimeDuration = -1;
                }
            }
            else
            {
                this.hasExpired = value;
            }
        }
    }

    private BaseAction notificationAction;

    public BaseAction NotificationAction
    {
        get { return this.notificationAction; }
        set { this.notificationAction = value; }
    }

    /// <summary>
    /// True exactly when an action object is attached.
    /// </summary>
    public bool HasAction
    {
        get { return NotificationAction != null; }
    }

    private IconNotificationType notificationIconType;

    public IconNotificationType NotificationIconType
    {
        get { return notificationIconType; }
        set { notificationIconType = value; }
    }

    public GlobalPlayer TargetPlayer { get; set; }

    public void ExecuteAction()
    {
        // Without an action the call does nothing.
        if (HasAction)
        {
            NotificationAction.Execute();
        }
    }

    /// <summary>
    /// Empty here; subclasses override it to set HasExpired from the state they track, and some
    /// call this base version first.
    /// </summary>
    public virtual void UpdateState()
    {
    }
}
