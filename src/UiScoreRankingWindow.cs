using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window showing a score ranking, its rewards and its results.
/// </summary>
public class UiScoreRankingWindow : UiBaseWindow
{
    [SerializeField]
    private Text windowTitleLabel;
    [SerializeField]
    private Text rankingTitleLabel;
    [SerializeField]
    private Text descriptionLabel;
    [SerializeField]
    private Text rewardDescriptionLabel;
    [SerializeField]
    private Text dateLabel;
    [SerializeField]
    private Text playerRankLabel;
    [SerializeField]
    private Image rankingIcon;

    /// <summary>
    /// One row per rewarded rank, with the children Rank, Country and Score (Text).
    /// </summary>
    [SerializeField]
    private GameObject rankRowPrefab;
    [SerializeField]
    private Transform ranksList;

    private List<GameObject> rows = new List<GameObject>();

    public ScoreRanking CurrentRanking { get; private set; }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.RankingWindow = this;
    }

    /// <summary>
    /// Shows the ranking and the players at its rewarded ranks. As a progress popup it shows the
    /// date the ranking ends; as the result popup (asInfoPopup) that date is already past.
    /// </summary>
    public void LoadScoreRanking(ScoreRanking ranking, string windowTitle, bool asInfoPopup)
    {
        CurrentRanking = ranking;
        windowTitleLabel.text = windowTitle;
        rankingTitleLabel.text = ranking.Title;
        descriptionLabel.text = ranking.Description;
        rewardDescriptionLabel.text = ranking.DescriptionReward;
        rankingIcon.sprite = ranking.RankingIcon;
        dateLabel.text = asInfoPopup ? string.Empty : GlobalManager.Instance.RankingManager.DateWhenNextInterval;

        ranking.RefreshPlayersRanking();
        List<GlobalPlayer> players = ranking.GetPlayersRanking();

        for (int i = 0; i < rows.Count; i++)
        {
            Destroy(rows[i]);
        }
        rows.Clear();

        for (int i = 0; i < ranking.RewardsCount && i < players.Count; i++)
        {
            GameObject row = Instantiate(rankRowPrefab, ranksList);
            row.transform.Find("Rank").GetComponent<Text>().text = (i + 1).ToString();
            row.transform.Find("Country").GetComponent<Text>().text = players[i].Country.interialName;
            row.transform.Find("Score").GetComponent<Text>().text = players[i].ScorePoints.ParameterValue.ToString();
            rows.Add(row);
        }

        playerRankLabel.text = HumanPlayer.CurrentScoreRank.ToString();
    }

    public void ClickOK()
    {
        HideWindow();
    }
}
