using System;

/// <summary>
/// Window where the player commits units to a new theatre of war and accepts it.
/// </summary>
public class UiCreateTheatreWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.CreateTheatreWindow = this;
    }

    public void Show(TheatreOfWar theatre)
    {
        throw new NotImplementedException();
    }
}
