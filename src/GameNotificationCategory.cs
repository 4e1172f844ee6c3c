/// <summary>
/// The group a notification belongs to.
/// </summary>
public enum GameNotificationCategory
{
	DIPLOMATIC,
	HINT,
	INTERNAL_INFO,
	POPUPS,
	PROGRAM,
	WAR
}
