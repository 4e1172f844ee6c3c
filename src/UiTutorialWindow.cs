/// <summary>
/// Window showing the tutorial pages.
/// </summary>
public class UiTutorialWindow : UiBaseWindow
{
}
