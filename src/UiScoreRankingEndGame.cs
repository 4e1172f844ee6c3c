using System;

/// <summary>
/// Window shown when the game ends, won or lost.
/// </summary>
public class UiScoreRankingEndGame : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.ScoreRankEndgameWindow = this;
    }

    public void ShowEndgameWindow(EndGameSettings settings, bool isWin, bool flag)
    {
        throw new NotImplementedException();
    }
}
