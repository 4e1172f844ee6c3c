/// <summary>
/// Window listing the human's provinces and their separatism.
/// </summary>
public class UiSeparatismWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.SeparatismWindow = this;
    }
}
