using System;
using System.Collections.Generic;
using ProjectUV.Enums.Country;


[Serializable]
public class NotificationHandlerBase
{
	#region Properties
	public delegate bool CheckCondition();

	protected NotificationCenter CurrentNotificationCenter { get; private set; }
	protected NotificationConditions Conditions { get; private set; }
	protected GlobalManager CurrentGlobalManager { get; private set; }
	protected List<TerrorismManager> Terrorism { get; private set; }
	protected GlobalPlayer HumanPlayer { get; private set; }
	protected GlobalPlayerEconomy HumanEconomy { get; private set; }
	protected Timer GameTimer { get; private set; }
	protected PeaceHandler CurrentPeaceHandler { get; private set; }
	protected RelationManager CurrentRelationsManager { get; private set; }
	protected BlockManager CurrentBlockManager { get; private set; }
	#endregion

	protected Dictionary<IconNotificationType, GameNotification> singleNotificationsDictionary
		= new Dictionary<IconNotificationType, GameNotification>();

	/// <summary>
	/// Called when needed in FixedUpdate.
	/// </summary>
	public virtual void FastUpdate()
	{
	}

	/// <summary>
	/// Called when needed in DailyUpdate.
	/// </summary>
	public virtual void DailyUpdate()
	{
	}

	/// <summary>
	/// Sets the references, do have easier access to stuff.
	/// </summary>
	public void SetReferences()
	{
		CurrentGlobalManager = GlobalManager.Instance;
		CurrentNotificationCenter = GlobalManager.Instance.notificationCenter;
		// Reads the conditions through notificationCenter, so the notification center must be set
		// up before any handler is created.
		Conditions = GlobalManager.Instance.notificationCenter.Conditions;
		Terrorism = GlobalManager.Instance.terrorism;
		HumanPlayer = GlobalManager.Instance.Player;
		HumanEconomy = GlobalManager.Instance.Player.Economy;
		GameTimer = GlobalManager.Instance.timer;
		CurrentPeaceHandler = GlobalManager.Instance.war.peaceHandler;
		CurrentRelationsManager = GlobalManager.Instance.relations;
		CurrentBlockManager = GlobalManager.Instance.blocks;
	}

	/// <summary>
	/// Handles the notification of ginve type, check condition and push notification.
	/// </summary>
	/// <param name="category">Category of the notification .</param>
	/// <param name="iconType">Icon type of the notification.</param>
	/// <param name="conditionCheck">Condition to display.</param>  
	protected void HandleSingleNotification(GameNotificationCategory category, IconNotificationType iconType,
		CheckCondition conditionCheck)
	{
		GameNotification currentNotification = GetSingleNotification(iconType);
		// Icon settings can suppress an alert even while its condition holds. The condition is not
		// evaluated when the icon is disabled.
		bool shouldBeEnable = CurrentNotificationCenter.IconSettings.IsIconEnabledToShow(iconType) && conditionCheck();
		bool notificationNotExists = currentNotification == null;

		// The dictionary entry, not the center's list, decides whether the notification exists. A
		// notification that is seen but not expired stays here and blocks a new push.
		if (!shouldBeEnable && !notificationNotExists)
		{
			RemoveSingleNotification(currentNotification);
		}
		else if (shouldBeEnable && notificationNotExists)
		{
			currentNotification = CreateNotification(category, iconType);
			CurrentNotificationCenter.PushNotification(currentNotification);
		}
	}

	/// <summary>
	/// Gets current notification of given type. Otherwise <code>null</code>.
	/// </summary>
	/// <param name="notificationType">Notification type.</param>
	/// <returns>Notification of given type. Otherwise <code>null</code>.</returns>
	protected GameNotification GetSingleNotification(IconNotificationType notificationType)
	{
		GameNotification result = null;
		if(singleNotificationsDictionary.ContainsKey(notificationType))
		{
			result = singleNotificationsDictionary[notificationType];
		}
		return result;
	}

	/// <summary>
	/// Creates the notification.
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="notificationType">Notification type.</param>
	protected GameNotification CreateNotification(GameNotificationCategory category, IconNotificationType notificationType)
	{
		GameNotification notification
			= new GameNotification(GameNotificationType.SIDE_NOTIFICATION, category, notificationType);
		// Add throws if the type is already present, so this is only called after a null lookup.
		singleNotificationsDictionary.Add(notificationType, notification);
		return notification;
	}

	/// <summary>
	/// Removes the notification.
	/// </summary>
	/// <param name="notification">Notification.</param>
	protected void RemoveSingleNotification(GameNotification notification)
	{
		if (notification != null)
		{
			IconNotificationType notificationType = notification.NotificationIconType;
			singleNotificationsDictionary.Remove(notificationType);
			// Marking it expired lets the next NotificationCenter removal pass unlink it from the
			// list.
			notification.HasExpired = true;
		}
	}
}
