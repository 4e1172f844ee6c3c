/// <summary>
/// Map menu for choosing provinces to take or liberate in a peace proposition.
/// </summary>
public class UiPeaceNegotiationProvinceMenu : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.PeaceNegotiationProvinceMenu = this;
    }
}
