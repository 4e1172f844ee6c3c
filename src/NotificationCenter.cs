using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Central Notification System 
/// </summary>
public class NotificationCenter : MonoBehaviour, ITick
{
	public event Action<GameNotification> OnNewNotification;
	/// <summary>
	/// Raised only by RemoveNotifications, not when a notification is merely marked expired.
	/// </summary>
	public event Action<GameNotification> OnNotificationRemoved;

	#region Properties

	public LinkedList<GameNotification> HintNotifications
	{
		get { return hintNotifications; }
		protected set { hintNotifications = value; }
	}

	public LinkedList<GameNotification> SideNotifications
	{
		get { return sideNotifications; }
		protected set { sideNotifications = value; }
	}

	public LinkedList<GameNotification> PopupNotifications
	{
		get { return popupNotifications; }
		protected set { popupNotifications = value; }
	}

	public LinkedList<GameNotification> NotificationsWithDuration
	{
		get { return notificationsWithDuration; }
		protected set { notificationsWithDuration = value; }
	}

	/// <summary>
	/// Set while durations are being decremented, so the removal pass skips every node during that
	/// time.
	/// </summary>
	protected bool LockRemoval { get; set; }

	public int HintNotificationsLimit { get { return hintNotificationsLimit; } }

	public int TimeDurationToRemoveSideNotificationIcons { get { return timeDurationToRemoveSideNotificationIcons; } }

	public IconNotificationSettings IconSettings { get { return iconSettings; } }
	public NotificationConditions Conditions { get { return conditions; } }
	public HintsLocalization HintsLocalizationKeys { get { return hintsLocalizationKeys; } }
	private bool IsInitialized { get; set; }
	#endregion

	[SerializeField]
	private int hintNotificationsLimit = 30;
	[SerializeField]
	private int timeDurationToRemoveSideNotificationIcons = 30;

	[SerializeField]
	private IconNotificationSettings iconSettings;
	[SerializeField]
	private NotificationConditions conditions;
	[SerializeField]
	private HintsLocalization hintsLocalizationKeys;

	private LinkedList<GameNotification> hintNotifications = new LinkedList<GameNotification>();
	private LinkedList<GameNotification> sideNotifications = new LinkedList<GameNotification>();
	private LinkedList<GameNotification> popupNotifications = new LinkedList<GameNotification>();
	private LinkedList<GameNotification> notificationsWithDuration = new LinkedList<GameNotification>();
	/// <summary>
	/// Returned for unknown types so that callers never receive null. Adding to it would leak
	/// across calls.
	/// </summary>
	private LinkedList<GameNotification> emptyList = new LinkedList<GameNotification>();

	[Space]
	[SerializeField]
	private List<InfoNotificationSetting> triggeredInfoNotifications = new List<InfoNotificationSetting>();
	/// <summary>
	/// Only these Ids are written by GetSaveState and SaveObject.
	/// </summary>
	private List<TriggeredInfoNotification> triggeredRunningNotifications = new List<TriggeredInfoNotification>();

	protected void Start()
	{
		for (int i = 0; i < triggeredInfoNotifications.Count; ++i)
		{
			triggeredInfoNotifications[i].LoadLocalization();
		}
	}

	#region ITick
	public void Tick()
	{
		// Runs on the daily timer that FixedUpdate registers the first time it is called.
		// Notifications without a duration never age here.
		HandleNotificationsDuration(NotificationsWithDuration);
	}
	#endregion

	/// <summary>
	/// Central gate for all notifications that should be shown to player.
	/// Place, where they are added to proper lists and other triggers are performed.
	/// </summary>
	/// <param name="gameNotification">Notification provided for insertion to proper notification list.</param>
	public void PushNotification(GameNotification gameNotification)
	{
		// Notification types not listed in this switch are dropped without any signal or event.
		switch(gameNotification.NotificationType)
		{
			case GameNotificationType.SIDE_NOTIFICATION:
				AddToList(gameNotification, SideNotifications);
				break;
			case GameNotificationType.POPUP_NOTIFICATION:
				AddToList(gameNotification, PopupNotifications);
				break;
			case GameNotificationType.HINTPANEL_NOTIFICAITON:
				PushTopPanelNotification(gameNotification);
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Add notification to List which is responsible for HintPanel. It works from left to right way.
	/// 
	/// This gate was created to separate panel notification and popup which were previously in the
	/// same array.
	/// </summary>
	/// <param name="gameNotification">Notification provided for insertion to proper notification list.</param>
	private void PushTopPanelNotification(GameNotification gameNotification)
	{
		AddToList(gameNotification, HintNotifications);
		// Insertion happens at or near the head, so trimming the tail drops the oldest
		// non-critical entry. At most one entry is removed per push.
		RemoveLastNotificationIfOverLimit(HintNotifications, HintNotificationsLimit);

		SoundsManager soundsManager = GlobalManager.Instance.SoundManager;
		if(soundsManager != null)
		{
			soundsManager.PlaySound(soundsManager.TopNotifySound);
		}
	}

	/// <summary>
	/// Get first notification of specified type type
	/// </summary>
	/// <param name="notificationType">Type of notification.</param>
	/// <returns>First notification of specified type.</returns>
	public GameNotification GetFirstNotification(GameNotificationType notificationType)
	{
		GameNotification result = null;
		LinkedList<GameNotification> notifications = GetNotifications(notificationType);
		if(notifications.Count > 0)
		{
			result = notifications.First.Value;
		}
		return result;
	}

	/// <summary>
	/// Gets the notifications of given type and category.
	/// </summary>
	/// <param name="notificationType">Type of notification.</param>
	/// <param name="notificationCategory">Category of notification.</param>
	/// <returns>Notifications from given category.</returns>
	public LinkedList<GameNotification> GetNotifications(GameNotificationType notificationType, GameNotificationCategory notificationCategory)
	{
		LinkedList<GameNotification> result = new LinkedList<GameNotification>();
		foreach (GameNotification notification in GetNotifications(notificationType))
		{
			if (notification.NotificationCategory == notificationCategory)
			{
				result.AddLast(notification);
			}
		}
		return result;
	}

	/// <summary>
	/// Gets the notifications of given type.
	/// </summary>
	/// <param name="notificationType">Type of notification.</param>
	/// <returns>List of notifications of given type.</returns>
	public LinkedList<GameNotification> GetNotifications(GameNotificationType notificationType)
	{
		LinkedList<GameNotification> result = null;
		switch (notificationType)
		{
			case GameNotificationType.SIDE_NOTIFICATION:
				result = SideNotifications;
				break;
			case GameNotificationType.POPUP_NOTIFICATION:
				result = PopupNotifications;
				break;
			case GameNotificationType.HINTPANEL_NOTIFICAITON:
				result = HintNotifications;
				break;
			default:
				result = emptyList;
				break;
		}
		return result;
	}

	/// <summary>
	/// Triggers info notification.
	/// </summary>
	/// <param name="id">Id of notification.</param>
	public void TriggerInfoNotification(string id)
	{
		for (int i = 0; i < triggeredInfoNotifications.Count; ++i)
		{
			// Only the first matching template is used. An unknown Id does nothing. Triggering the
			// same Id twice creates two running entries.
			if(triggeredInfoNotifications[i].Id == id)
			{
				TriggeredInfoNotification notification
					= new TriggeredInfoNotification(triggeredInfoNotifications[i], triggeredInfoNotifications[i].Category);
				PushNotification(notification);
				triggeredRunningNotifications.Add(notification);
				break;
			}
		}
	}

	/// <summary>
	/// Removes the info notification.
	/// </summary>
	/// <param name="id">Id of notification.</param>
	/// <returns><code>true</code> if notifications exists, <code>false</code> otherwise.</returns>
	public bool RemoveInfoNotification(string id)
	{
		for (int i = 0; i < triggeredRunningNotifications.Count; ++i)
		{
			if(triggeredRunningNotifications[i].Id == id)
			{
				// Marks the notification for removal before the running list forgets it. Only the
				// first entry with this Id is removed.
				triggeredRunningNotifications[i].Remove();
				triggeredRunningNotifications.Remove(triggeredRunningNotifications[i]);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Notifies all existing notification after load.
	/// </summary>
	public void NotifyAfterLoad()
	{
		// Only side notifications are announced again. Popup and hint lists are not re-announced.
		foreach (GameNotification notification in SideNotifications)
		{
			NotifyOnNewNotification(notification);
		}
	}

	#region SpecialNotificationAdd
	/// <summary>
	/// Removes the last notification if over limit.
	/// </summary>
	/// <param name="notificationsList">Notifications list.</param>
	/// <param name="limit">Limit.</param>
	private void RemoveLastNotificationIfOverLimit(LinkedList<GameNotification> notificationsList, int limit)
	{
		if(notificationsList.Count > limit)
		{
			notificationsList.RemoveLast();
		}
	}
	#endregion

	#region SortingMethod
	/// <summary>
	/// 1st state of sort
	/// If gameNotification is critical, it will be added on top. If not it will be added to its
	/// respective place.
	/// </summary>
	/// <param name="gameNotification">GameNotification instance.</param>
	/// <param name="destinationList">Notification list.</param>
	private void AddToList(GameNotification gameNotification, LinkedList<GameNotification> destinationList)
	{
		// Order is kept as a run of criticals at the head, then the rest from newest to oldest. A
		// new critical always goes first.
		if (gameNotification.IsCritical)
		{
			destinationList.AddFirst(gameNotification);
		}
		else
		{
			AddNonCriticalToList(gameNotification, destinationList);
		}

		if (gameNotification.HasTimeDuration)
		{
			// Duration tracking is kept separately from the display lists. Entries are never
			// removed from it in this class.
			NotificationsWithDuration.AddLast(gameNotification);
		}

		NotifyOnNewNotification(gameNotification);
	}

	/// <summary>
	/// 2d state of sort. When non critical element is added, find last critical element, and 
	/// add it after.
	/// </summary>
	/// <param name="gameNotification">Notification which will be added.</param>
	/// <param name="destinationList">List in which notification will be added.</param>
	private void AddNonCriticalToList(GameNotification gameNotification, LinkedList<GameNotification> destinationList)
	{
		// With no critical at the head, the list has none at all, so the new item goes to the
		// front.
		if (destinationList.Count == 0 || !destinationList.First.Value.IsCritical)
		{
			destinationList.AddFirst(gameNotification);
		}
		else
		{
			// Walks the whole list. The last critical node found marks the end of the critical
			// block.
			LinkedListNode<GameNotification> lastCritical = GetLastCritical(destinationList);
			if (lastCritical != null)
			{
				destinationList.AddAfter(lastCritical, gameNotification);
			}
			else
			{
				destinationList.AddFirst(gameNotification);
			}
		}
	}

	/// <summary>
	/// Gets the last critical element in given list.
	/// </summary>
	/// <returns>The last critical.</returns>
	/// <param name="sourceList">Source list.</param>
	private LinkedListNode<GameNotification> GetLastCritical(LinkedList<GameNotification> sourceList)
	{
		LinkedListNode<GameNotification> lastCritical = null;
		for (LinkedListNode<GameNotification> node = sourceList.First; node != null; node = node.Next)
		{
			if (node.Value.IsCritical)
			{
				lastCritical = node;
			}
		}
		return lastCritical;
	}
	#endregion

	#region button_update
	/// <summary>
	/// Handles given list with notifications which have time duration.
	/// Some elements in this list have just special time duration parameter, rather than prygressive
	/// time duration.
	/// </summary>
	/// <param name="notificationsList">List of notifications.</param>
	private void HandleNotificationsDuration(LinkedList<GameNotification> notificationsList)
	{
		LockRemoval = true;
		foreach (GameNotification notification in notificationsList)
		{
			notification.TimeDuration--;
		}
		LockRemoval = false;
	}
	#endregion

	#region Remove
	/// <summary>
	/// Removes notification in each notification list that should be removed.
	/// </summary>
	private void FixedUpdate()
	{
		// The daily-timer registration is done lazily on the first FixedUpdate, not in Awake, and
		// happens only once.
		if (!IsInitialized)
		{
			IsInitialized = true;
			GlobalManager.Instance.timer.AddObjectToUpdate(this, TimerLoop.Type.DailyUpdate);
		}

		// Seen or expired items are removed on every physics step. Hint entries dropped by the
		// limit are never removed this way, and no removal event fires for them.
		RemoveNotifications(PopupNotifications);
		RemoveNotifications(SideNotifications);
		RemoveNotifications(HintNotifications);
	}

	/// <summary>
	/// Removes notification from given notification list that should be removed.
	/// </summary>
	/// <param name="notificationsList">Notification list.</param>
	private void RemoveNotifications(LinkedList<GameNotification> notificationsList)
	{
		LinkedListNode<GameNotification> nextNode;
		for (LinkedListNode<GameNotification> node = notificationsList.First; node != null; node = nextNode)
		{
			nextNode = node.Next;
			GameNotification notification = node.Value;
			if (LockRemoval)
			{
				// do nothing. Someone is using notification, so it should not be destroyed
			}
			else if (notification.HasExpired || notification.SeenByPlayer)
			{
				// can be destroyed in loop, beacuse this collection allows to delete a specific node
				notificationsList.Remove(node);
				NotifyNotificationRemoved(notification);
			}
		}
	}
	#endregion

	private void NotifyOnNewNotification(GameNotification newNotification)
	{
		if (OnNewNotification != null)
		{
			OnNewNotification(newNotification);
		}
	}

	private void NotifyNotificationRemoved(GameNotification removedNotification)
	{
		if (OnNotificationRemoved != null)
		{
			OnNotificationRemoved(removedNotification);
		}
	}

	#region Save_load_system

	public NotificationCentreSaveState GetSaveState()
	{
		NotificationCentreSaveState saveState = new NotificationCentreSaveState();

		for (int i = 0; i < triggeredRunningNotifications.Count; ++i)
		{
			saveState.TriggeredNotifications.Add(triggeredRunningNotifications[i].Id);
		}

		return saveState;
	}

	public void LoadValues(NotificationCentreSaveState source)
	{
		for (int i = 0; i < source.TriggeredNotifications.Count; ++i)
		{
			TriggerInfoNotification(source.TriggeredNotifications[i]);
		}
	}

	internal void SaveObject(BinaryWriter writer)
	{
		NotificationCentreSaveState saveState = new NotificationCentreSaveState();

		for (int i = 0; i < triggeredRunningNotifications.Count; ++i)
		{
			saveState.TriggeredNotifications.Add(triggeredRunningNotifications[i].Id);
		}

		saveState.SaveObject(writer);
	}

	/// <summary>
	/// Only reads the data. Callers must pass the result to LoadValues to trigger the notifications
	/// again.
	/// </summary>
	internal NotificationCentreSaveState LoadObject(BinaryReader reader)
	{
		NotificationCentreSaveState saveState = new NotificationCentreSaveState();
		saveState.LoadObject(reader);
		return saveState;
	}
	#endregion
}
