using System;

/// <summary>
/// Window showing a score ranking, its rewards and its results.
/// </summary>
public class UiScoreRankingWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.RankingWindow = this;
    }

    public void LoadScoreRanking(ScoreRanking ranking, string windowTitle, bool asInfoPopup)
    {
        throw new NotImplementedException();
    }
}
