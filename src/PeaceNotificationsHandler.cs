/*
 * Each daily tick has the peace handler fill runningPeaceList with the human player's peaces, then
 * pushes one notification for each peace not yet in the dictionary. A peace that already has a
 * notification is dropped from the dictionary once its PeaceExpired flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using ProjectUV.Enums.Country;

public class PeaceNotificationsHandler : NotificationHandlerBase
{
	private List<PeaceHandler.Peace> runningPeaceList = new List<PeaceHandler.Peace>();

	private Dictionary<PeaceHandler.Peace, PeaceNotification> peaceNotificationsDictionary =
		new Dictionary<PeaceHandler.Peace, PeaceNotification>();

	#region Init
	public PeaceNotificationsHandler()
	{
		SetReferences();
	}
	#endregion

	public override void DailyUpdate()
	{
		TogglePeaceNotifications();
	}

	private void TogglePeaceNotifications()
	{
		CurrentPeaceHandler.GetPlayerPeace(HumanPlayer, runningPeaceList);

		for (int i = 0; i < runningPeaceList.Count; ++i)
		{
			if (!peaceNotificationsDictionary.ContainsKey(runningPeaceList[i]))
			{
				PeaceNotification notification = new PeaceNotification(runningPeaceList[i]);
				// AFTER_WAR peaces show PEACE_PROPOSAL; every other peace type shows
				// PEACE_CONFERENCE_PROPOSAL.
				notification.NotificationIconType =
					(runningPeaceList[i].PeaceType == PeaceHandler.EPeaceType.AFTER_WAR
						? IconNotificationType.PEACE_PROPOSAL
						: IconNotificationType.PEACE_CONFERENCE_PROPOSAL);
				CurrentNotificationCenter.PushNotification(notification);
				peaceNotificationsDictionary.Add(runningPeaceList[i], notification);
			}
			else if (runningPeaceList[i].PeaceExpired)
			{
				peaceNotificationsDictionary.Remove(runningPeaceList[i]);
			}
		}
	}
}
