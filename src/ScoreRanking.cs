/*
 * Describes one score ranking: its language keys, its icon and a list of reward tiers indexed by
 * rank. Load resolves the texts and sorts each tier's effects. ActivateRewards hands tier i to the
 * i-th player in the countries provider's score order and records each winner in
 * winnersDictionary. GetReward reads that record, and DeactivateRewards undoes every recorded
 * reward before emptying it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ScoreRanking
{
    // Doesn't has to be unique, will referencie other
    // scriptable objects by name
    [SerializeField]
    private string uniqueId = "New ranking";

    // Given description and rewards
    [SerializeField]
    private string titleKey;

    [SerializeField]
    private string descriptionKey;

    [SerializeField]
    private string descriptionRewardKey;

    // Rewards
    [HideInInspector]
    [SerializeField]
    private List<ScoreRankRewards> rewardsList = new List<ScoreRankRewards>();
    /// <summary>
    /// Runtime record of which player holds which tier; it is filled only by ActivateRewardOnPlayer
    /// and emptied by ActivateRewards and DeactivateRewards.
    /// </summary>
    private Dictionary<GlobalPlayer, ScoreRankRewards> winnersDictionary = new Dictionary<GlobalPlayer, ScoreRankRewards>();

    [SerializeField]
    private Sprite rankingIcon;
    
    #region PROPERTIES
    public string TitleKey
    {
        get { return titleKey; }
        set { titleKey = value; }
    }

    public string DescriptionKey
    {
        get { return descriptionKey; }
        set { descriptionKey = value; }
    }

    public int RewardsCount 
    { 
        get { return rewardsList.Count; }
    }
    
    public string UniqueId
    {
        get { return uniqueId; }
        set { uniqueId = value; }
    }
    
    public Sprite RankingIcon 
    { 
        get { return rankingIcon; } 
        set { rankingIcon = value; } 
    }

    public List<ScoreRankRewards> RewardsList
    { 
        get { return rewardsList; } 
        set { rewardsList = value; } 
    }

    public Dictionary<GlobalPlayer, ScoreRankRewards> WinnersDictionary
    {
        get { return winnersDictionary; }
        set { winnersDictionary = value; }
    }

    public int Duration { get; set; }
    public bool IsVisibleInEditor { get; set; }
    public bool IsRewardListVisibleInEditor { get; set; }

    /// <summary>
    /// In UPPER CASEs, all text are based on a language key
    /// </summary>
    public string Title { get; private set; }
    public string Description { get; private set; }
    public string DescriptionReward { get; private set; }
    #endregion
    /// <summary>
    /// Call this before activating rewards, because Title is passed to each reward and is only set
    /// here.
    /// </summary>
    public void Load()
    {
        var languageManager = LanguageManager.Instance;
        Title = languageManager.GetValue(titleKey);
        Description = languageManager.GetValue(descriptionKey);
        DescriptionReward = languageManager.GetValue(descriptionRewardKey);

        for (int i = 0; i < RewardsList.Count; i++)
        {
            // Sorts the effects inside each tier with EffectValue.EffectValueCompare; the tier
            // list itself keeps its rank order.
            RewardsList[i].RewardsList.Sort(EffectValue.EffectValueCompare);
        }
    }

    public ScoreRankRewards GetReward(GlobalPlayer player)
    {
        ScoreRankRewards r;
        // When the player holds no tier, TryGetValue leaves r at its default value, and that
        // default is what the caller receives.
        winnersDictionary.TryGetValue(player, out r);

        return r;
    }

    public void RefreshPlayersRanking()
    {
        // Will be requested again when needed
        GlobalManager.Instance.Countries.SimpleSortScoreRank();
    }

    public List<GlobalPlayer> GetPlayersRanking()
    {
        return GlobalManager.Instance.Countries.PlayersByScore;
    }

    public void ActivateRewards(int duration)
    {
        List<GlobalPlayer> orderedPlayers = GlobalManager.Instance.Countries.PlayersByScore;
        
        this.Duration = duration;

        // Cleared first because ActivateRewardOnPlayer uses Dictionary.Add, which throws if a
        // player already has an entry.
        winnersDictionary.Clear();
        // Stops at the shorter list. With 3 tiers and 5 players only ranks 0 to 2 are rewarded;
        // with 3 tiers and 2 players only ranks 0 and 1 are.
        for (int i = 0; i < rewardsList.Count && i < orderedPlayers.Count; i++)
        {
            var player = orderedPlayers[i];
            // the "i" here are being use as Rank
            ActivateRewardOnPlayer(player, duration, i);
        }
    }

    /// <summary>
    /// Rank is the index into rewardsList; a rank at or past the tier count, or a null player, is
    /// ignored. ignoreApplyOnce is passed to the tier unchanged.
    /// </summary>
    public void ActivateRewardOnPlayer(GlobalPlayer player, int duration, int rank, bool ignoreApplyOnce = false)
    {
        if (rank < rewardsList.Count && player != null)
        {
            var reward = RewardsList[rank];

            reward.ActivateOnPlayer(player, rank, duration, Title, RankingIcon, ignoreApplyOnce);
            winnersDictionary.Add(player, reward);

            // Achievement
            AchievementsManager achievementManager = AchievementsManager.Instance;
            // The achievement is checked only for human players and only when an
            // AchievementsManager instance exists.
            if (player.IsHumanPlayer && achievementManager != null)
            {
                achievementManager.CheckAchievement(achievementManager.ScoreRankingRewardAchievement);
            }
        }
    }

    public void DeactivateRewards()
    {
        // Each recorded tier is deactivated before the record is cleared, so GetReward returns the
        // default afterwards.
        foreach (var rewards in winnersDictionary.Values)
        {
            rewards.Deactivate();
        }
        winnersDictionary.Clear();
    }
}
