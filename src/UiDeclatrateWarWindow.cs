using System;

/// <summary>
/// Window that shows the cost of declaring war and lets the player confirm it.
/// </summary>
public class UiDeclatrateWarWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.DeclarateWarWindow = this;
    }

    /// <summary>
    /// The war passed in is a not yet started one, used for distance-based costs.
    /// </summary>
    public void ShowDeclarateWarWindow(GlobalPlayer attackPlayer, GlobalPlayer defendPlayer, War war)
    {
        throw new NotImplementedException();
    }
}
