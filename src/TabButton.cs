/// <summary>
/// A tab of the older NGUI statistics window: the same two-state tab as UITabButton.
/// </summary>
public class TabButton : UITabButton
{
}
