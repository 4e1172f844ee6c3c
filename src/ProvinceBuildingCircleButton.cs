/// <summary>
/// Circle menu button for province buildings.
/// </summary>
public class ProvinceBuildingCircleButton : UiCircleMenuButton
{
}
