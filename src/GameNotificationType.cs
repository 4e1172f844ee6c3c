/// <summary>
/// Where a notification is shown.
/// </summary>
public enum GameNotificationType
{
	SIDE_NOTIFICATION,
	POPUP_NOTIFICATION,
	HINTPANEL_NOTIFICAITON
}
