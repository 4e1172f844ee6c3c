/// <summary>
/// Window listing what a project requires and forbids.
/// </summary>
public class UiProjectConstraintsWindow : UiBaseWindow
{
}
