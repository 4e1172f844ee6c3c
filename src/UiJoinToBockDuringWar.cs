using System;

/// <summary>
/// Window shown when a country joins the human's block during a war that is going badly.
/// </summary>
public class UiJoinToBockDuringWar : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.JoinToBockDuringWar = this;
    }

    public void ShowWindow(GlobalPlayer newMember, Block block)
    {
        throw new NotImplementedException();
    }
}
