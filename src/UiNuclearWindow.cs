/// <summary>
/// Window for building warheads and preparing nuclear attacks.
/// </summary>
public class UiNuclearWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.NuclearWindow = this;
    }
}
