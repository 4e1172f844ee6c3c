/// <summary>
/// Options window: sound, music and graphics settings.
/// </summary>
public class UiOptionsWindow : UiBaseWindow
{
}
