/// <summary>
/// Side notification for a newly raised popup, built from either a general popup description or a
/// nuclear attack popup. Exactly one of the two is set, depending on which constructor ran, and the
/// sprite and title getters read from whichever is set. Both constructors attach an action that
/// opens the matching window and give the icon a fixed lifetime taken from the notification centre.
/// </summary>
public class PopupNotification : GameNotification
{
    private UiWindowsManager.PopupDescription currentPopup;
    private NuclearAttackBase.NuclearAttackPopup nuclearPopup;

    public UiWindowsManager.PopupDescription CurrentPopup
    {
        get { return currentPopup; }
    }

    public NuclearAttackBase.NuclearAttackPopup NuclearPopup
    {
        get { return nuclearPopup; }
    }

    /// <summary>
    /// The nuclear branch is used whenever no general popup was supplied, so it requires the
    /// nuclear constructor to have run.
    /// </summary>
    public UnityEngine.Sprite PopupSprite
    {
        get
        {
            if (CurrentPopup != null)
            {
                return CurrentPopup.Icon;
            }
            else
            {
                return NuclearPopup.nuclearAttack.AtomicExplosionSprite;
            }
        }
    }

    public string PopupTitle
    {
        get
        {
            if (CurrentPopup != null)
            {
                return CurrentPopup.Title;
            }
            else
            {
                return NuclearPopup.nuclearAttack.AttackName;
            }
        }
    }

    public PopupNotification(UiWindowsManager.PopupDescription popupDescription, GameNotificationCategory category) : base(GameNotificationType.SIDE_NOTIFICATION, category, IconNotificationType.NEW_POPUP)
    {
        currentPopup = popupDescription;
        // The action gets this notification as well as the popup, so it can refer back to the icon
        // that triggered it.
        NotificationAction = new PopupOpenAction(CurrentPopup, this);
        HasTimeDuration = true;
        // The duration is read once at construction; a later change to the centre's setting does
        // not affect existing icons.
        TimeDuration = GlobalManager.Instance.notificationCenter.TimeDurationToRemoveSideNotificationIcons;
    }

    public PopupNotification(NuclearAttackBase.NuclearAttackPopup nuclearDescription, GameNotificationCategory category) : base(GameNotificationType.SIDE_NOTIFICATION, category, IconNotificationType.NEW_POPUP)
    {
        nuclearPopup = nuclearDescription;
        NotificationAction = new OpenNuclearAttackWindow(NuclearPopup, this);
        HasTimeDuration = true;
        TimeDuration = GlobalManager.Instance.notificationCenter.TimeDurationToRemoveSideNotificationIcons;
    }
}
