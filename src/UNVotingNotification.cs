/*
 * Timed popup-category notification for UN voting results, whose countdown starts at the
 * notification center's side-icon duration.
 */
using UnityEngine;

public class UNVotingNotification : GameNotification
{
    public UNVotingNotification()
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.POPUPS, IconNotificationType.UNITED_NATION_VOTING_RESULTS)
    {
        // HasTimeDuration must be true before TimeDuration is assigned, or the base setter drops
        // the value.
        HasTimeDuration = true;
        TimeDuration = GlobalManager.Instance.notificationCenter.TimeDurationToRemoveSideNotificationIcons;
    }
}
