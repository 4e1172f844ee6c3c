/// <summary>
/// Debug window that starts world events through EventStarter.
/// </summary>
public class DebugEventStarterWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.DebugEventStarterWindow = this;
    }
}
