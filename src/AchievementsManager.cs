using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the game's achievements and reports them to the achievements back end.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
    /// <summary>
    /// The last AchievementsManager to wake becomes Instance, and nothing here clears it.
    /// </summary>
    public static AchievementsManager Instance { get; private set; }

    [SerializeField]
    private Achievement scoreRankingRewardAchievement;
    public Achievement ScoreRankingRewardAchievement { get { return scoreRankingRewardAchievement; } }
    [SerializeField]
    private Achievement winWithTerrorism;
    public Achievement WinWithTerrorism { get { return winWithTerrorism; } }
    [SerializeField]
    private Achievement successfulFunding;
    public Achievement SuccessfulFunding { get { return successfulFunding; } }
    [SerializeField]
    private Achievement ignoredVotingAchievement;
    public Achievement IgnoredVotingAchievement { get { return ignoredVotingAchievement; } }
    [SerializeField]
    private Achievement successfulResolution;
    public Achievement SuccessfulResolution { get { return successfulResolution; } }
    [SerializeField]
    private Achievement declareWarAchievement;
    public Achievement DeclareWarAchievement { get { return declareWarAchievement; } }
    [SerializeField]
    private Achievement successfulSpyOperation;
    public Achievement SuccessfulSpyOperation { get { return successfulSpyOperation; } }
    [SerializeField]
    private Achievement successfulStockSpyOperation;
    public Achievement SuccessfulStockSpyOperation { get { return successfulStockSpyOperation; } }
    [SerializeField]
    private Achievement liberateProvinceNegotiationsAchievement;
    public Achievement LiberateProvinceNegotiationsAchievement { get { return liberateProvinceNegotiationsAchievement; } }
    [SerializeField]
    private Achievement acquireProvinceNegotiationsAchievement;
    public Achievement AcquireProvinceNegotiationsAchievement { get { return acquireProvinceNegotiationsAchievement; } }

    [SerializeField]
    private List<AchievementActiveBlockIntegrators> activeBlockIntegratorsAchievements = new List<AchievementActiveBlockIntegrators>();
    public List<AchievementActiveBlockIntegrators> ActiveBlockIntegratorsAchievements { get { return activeBlockIntegratorsAchievements; } }
    [SerializeField]
    private List<AchievementActiveProjects> activeProjectsAchievements = new List<AchievementActiveProjects>();
    public List<AchievementActiveProjects> ActiveProjectsAchievements { get { return activeProjectsAchievements; } }
    [SerializeField]
    private List<AchievementCreateBlock> createBlockAchievements = new List<AchievementCreateBlock>();
    public List<AchievementCreateBlock> CreateBlockAchievements { get { return createBlockAchievements; } }
    [SerializeField]
    private List<AchievementEventTriggered> triggeredEventsAchievements = new List<AchievementEventTriggered>();
    public List<AchievementEventTriggered> TriggeredEventsAchievements { get { return triggeredEventsAchievements; } }
    [SerializeField]
    private List<AchievementMiniScenarioSet> winMiniScenarioSetAchievements = new List<AchievementMiniScenarioSet>();
    public List<AchievementMiniScenarioSet> WinMiniScenarioSetAchievements { get { return winMiniScenarioSetAchievements; } }
    [SerializeField]
    private List<AchievementPlayScenarioToDate> playScenarioToDateAchievements = new List<AchievementPlayScenarioToDate>();
    public List<AchievementPlayScenarioToDate> PlayScenarioToDateAchievements { get { return playScenarioToDateAchievements; } }
    [SerializeField]
    private List<AchievementStockExchangeSlots> stockSlotsAchievements = new List<AchievementStockExchangeSlots>();
    public List<AchievementStockExchangeSlots> StockSlotsAchievements { get { return stockSlotsAchievements; } }
    [SerializeField]
    private List<AchievementUniqueProjectsCount> uniqueProjectsCountAchievements = new List<AchievementUniqueProjectsCount>();
    public List<AchievementUniqueProjectsCount> UniqueProjectsCountAchievements { get { return uniqueProjectsCountAchievements; } }
    [SerializeField]
    private List<AchievementWarLosesLevel> warLosesLevelAchievements = new List<AchievementWarLosesLevel>();
    public List<AchievementWarLosesLevel> WarLosesLevelAchievements { get { return warLosesLevelAchievements; } }
    [SerializeField]
    private List<AchievementWarmongerLevel> warmongerLevelAchievements = new List<AchievementWarmongerLevel>();
    public List<AchievementWarmongerLevel> WarmongerLevelAchievements { get { return warmongerLevelAchievements; } }

    /// <summary>Ids the back end has taken as unlocked, so they are not reported again.</summary>
    private HashSet<string> unlocked = new HashSet<string>();

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // The sign-in result is ignored. CheckAchievement still reports whether or not sign-in
        // succeeded.
        Social.localUser.Authenticate(success => { });
    }

    /// <summary>
    /// Reports the achievement to the back end as complete when the human has earned it.
    /// </summary>
    public void CheckAchievement(Achievement achievement)
    {
        GlobalPlayer player = GlobalManager.Instance.Player;
        // Returns without reporting when there is no achievement, no id or no human player. It
        // also returns when the back end has already confirmed the id, so only confirmed ids are
        // skipped. Two checks made before the first callback both report.
        if (achievement == null || string.IsNullOrEmpty(achievement.id) || player == null || unlocked.Contains(achievement.id))
        {
            return;
        }

        if (achievement.IsAchieved(player))
        {
            // The id is copied to a local so the callback records the id that was reported, even
            // if achievement.id changes later.
            string id = achievement.id;
            // Progress is a percentage for the social API, so 100.0 reports the achievement as
            // complete.
            Social.ReportProgress(id, 100.0, success =>
            {
                if (success)
                {
                    // Only a confirmed report is remembered. A failed report is sent again on the
                    // next check.
                    unlocked.Add(id);
                }
            });
        }
    }

    /// <summary>
    /// Checks entries in list order. Null entries are skipped by CheckAchievement, but a null list
    /// throws.
    /// </summary>
    public void CheckAchievementsList<T>(List<T> achievements) where T : Achievement
    {
        for (int i = 0; i < achievements.Count; i++)
        {
            CheckAchievement(achievements[i]);
        }
    }

    public void ShowAllAchievements()
    {
        Social.ShowAchievementsUI();
    }
}
