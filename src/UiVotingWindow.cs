using System;

/// <summary>
/// Window of election results, where the human accepts or revokes them.
/// </summary>
public class UiVotingWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.VotingWindow = this;
    }

    public void Show(GlobalPlayer player)
    {
        throw new NotImplementedException();
    }
}
