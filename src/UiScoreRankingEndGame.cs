using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window shown when the game ends, won or lost.
/// </summary>
public class UiScoreRankingEndGame : UiBaseWindow
{
    [SerializeField]
    private Text titleLabel;
    [SerializeField]
    private Text textLabel;
    [SerializeField]
    private Text scoreLabel;
    [SerializeField]
    private Text rankLabel;
    [SerializeField]
    private Image scenarioIcon;

    public bool IsWin { get; private set; }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.ScoreRankEndgameWindow = this;
    }

    /// <summary>
    /// Shows the end texts of the settings for a win or a loss, with the human's score and rank,
    /// and stops the calendar.
    /// </summary>
    public void ShowEndgameWindow(EndGameSettings settings, bool isWin, bool flag)
    {
        IsWin = isWin;
        settings.LoadLocalization();
        titleLabel.text = isWin ? settings.SuccessTitle : settings.FailTitle;
        textLabel.text = isWin ? settings.SuccessText : settings.FailText;
        scenarioIcon.sprite = settings.ScenarioDefaultIcon;

        GlobalPlayer player = HumanPlayer;
        scoreLabel.text = player.ScorePoints.ParameterValue.ToString();
        rankLabel.text = player.CurrentScoreRank.ToString();

        GlobalManager.Instance.timer.Pause();
        Show();
    }

    /// <summary>
    /// Goes on playing after the end; the game stays finished, so it does not end again.
    /// </summary>
    public void ClickContinue()
    {
        HideWindow();
        GlobalManager.Instance.timer.Unpause();
    }

    public void ClickMainMenu()
    {
        HideWindow();
        UiWaitingScreen.Instance.Show();
        LoadingManager.Instance.GoToMenuScene();
    }
}
