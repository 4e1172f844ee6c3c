/// <summary>
/// Window for buying units (used in liberation); UiSpawner keeps the context menu behind it.
/// </summary>
public class UiMilitaryUnitBuyWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.UnitBuyWindow = this;
    }
}
