using System.Runtime.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Player's funder
/// </summary>
public class Funder : ICustomSerializable
{
    /// <summary>
    /// Funding key string
    /// </summary>
    private const string FUNDER_ID = "FUNDER_ID_{0}_{1}";
    /// <summary>
    /// Times funded key string
    /// </summary>
    private const string TIMES_FUNDED = "TIMES_FUNDED_{0}_{1}";
    /// <summary>
    /// Final position key string
    /// </summary>
    private const string FINAL_POSITION = "FINAL_POSITION_{0}_{1}";
    /// <summary>
    /// Cooldown key string
    /// </summary>
    private const string COOLDOWN = "COOLDOWN_{0}_{1}";

    #region public properties
    public Funder(GlobalPlayer player, GlobalFunding funding) 
    {
        Player = player;
        PlayerId = player.ID;
        Funding = funding;
        TimesFunded = 0;
    }
    public Funder() 
    {
    }

    /// <summary>
    /// Player instance
    /// </summary>
    public GlobalPlayer Player {
        get;
        set;
    }
    /// <summary>
    /// Player Id
    /// </summary>
    public int PlayerId {
        get;
        set;
    }
    /// <summary>
    /// Global Funding instance
    /// </summary>
    public GlobalFunding Funding {
        get;
        set;
    }
    /// <summary>
    /// Times funded
    /// </summary>
    public int TimesFunded {
        get;
        private set;
    }
    /// <summary>
    /// Money cost
    /// </summary>
    public int MoneyCost {
        get
        {
            return Funding.FundingMoneyCost;
        }
    }
    /// <summary>
    /// how to serialize local data
    /// </summary>
    public string SerializationPrefix {
        get;
        set;
    }
    /// <summary>
    /// Action Points cost
    /// </summary>
    public int ActionPointsCost
    {
        get
        {
            return Funding.FundingActionPointsCost;
        }
    }
    /// <summary>
    /// Final Position
    /// </summary>
    public int FinalPosition {
        get;
        set;
    }
    /// <summary>
    /// Fundign Rewards
    /// </summary>
    public GlobalFunding.FundingRewards Rewards {
        get;
        set;
    }
    /// <summary>
    /// Funder cooldown
    /// </summary>
    public int CurrentCooldown {
        get;
        private set;
    }
    /// <summary>
    /// Participation %
    /// </summary>
    public float ParticipationPercentage
    {
        get
        {
            // This is this funder's share of all contributions. Example: 3 of 12 gives 0.25. It
            // returns 0 before anyone has funded.
            if (Funding.GlobalFunds != 0)
            {
                return (float)TimesFunded / Funding.GlobalFunds;
            }
            return 0.0f;
        }
    }
    #endregion

    #region public methods
    /// <summary>
    /// Next day. Reduce cooldown to 0 if greater than 0
    /// </summary>
    public bool NextDay()
    {
        CurrentCooldown--;
        if (CurrentCooldown <= 0)
        {
            CurrentCooldown = 0;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Funds the pojects
    /// </summary>
    public bool Fund()
    {
        // Affordability checks action points only. Money is deducted without checking whether the
        // balance is enough.
        if (!IsOnCooldown() && CanPlayerAfford())
        {
            Player.Economy.Money.ParameterValue -= MoneyCost;
            Player.ActionPoints.ParameterValue -= ActionPointsCost;
            TimesFunded++;
            Funding.GlobalFunds++;
            // The cooldown starts at FundingCooldown. With a cooldown of 1, the next NextDay call
            // clears it.
            CurrentCooldown = Funding.FundingCooldown;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Is player already funded and on cooldown
    /// </summary>
    public bool IsOnCooldown()
    {
        return CurrentCooldown > 0;
    }

    /// <summary>
    /// Can player afford funding this
    /// </summary>
    public bool CanPlayerAfford()
    {
        return Player.ActionPoints.ParameterValue >= ActionPointsCost;
    }
    #endregion

    #region serialization
    /// <summary>
    /// Keys are FUNDER-style templates filled with the prefix and index, so SerializationPrefix
    /// must be set before this is called.
    /// </summary>
    public void DeserializeMe(int index, SerializationInfo info)
    {
        string index_s = index.ToString();
        PlayerId = info.GetInt32(string.Format(FUNDER_ID, SerializationPrefix, index_s));
        TimesFunded = info.GetInt32(string.Format(TIMES_FUNDED, SerializationPrefix, index_s));
        FinalPosition = info.GetInt32(string.Format(FINAL_POSITION, SerializationPrefix, index_s));
        CurrentCooldown = info.GetInt32(string.Format(COOLDOWN, SerializationPrefix, index_s));
    }
    public void SerializeMe(int index, SerializationInfo info)
    {
        string index_s = index.ToString();
        info.AddValue(string.Format(FUNDER_ID, SerializationPrefix, index_s), PlayerId);
        info.AddValue(string.Format(TIMES_FUNDED, SerializationPrefix, index_s), TimesFunded);
        info.AddValue(string.Format(FINAL_POSITION, SerializationPrefix, index_s), FinalPosition);
        info.AddValue(string.Format(COOLDOWN, SerializationPrefix, index_s), CurrentCooldown);
    }

    /// <summary>
    /// Saves this object in binary format
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(TimesFunded);
        writer.Write(FinalPosition);
        writer.Write(CurrentCooldown);
    }

    /// <summary>
    /// Loads this object in binary format
    /// </summary>
    internal void LoadObject(BinaryReader reader)
    {
        PlayerId = reader.ReadInt32();
        TimesFunded = reader.ReadInt32();
        FinalPosition = reader.ReadInt32();
        CurrentCooldown = reader.ReadInt32();
    }
    #endregion
}
/// <summary>
/// Global funding object for funding the elections
/// </summary>
[System.Serializable]
public class GlobalFunding : IElementWithEffects, ISerializable
{
    [System.Serializable]
    /// <summary>
    /// Funding rewards definition, declaring the rewards from position and depending on the ex aequo settings.
    /// If ex aequo disabled, the better result is then choosen. If enable the most popular player is chose.
    /// </summary>
    public class FundingRewards 
    {
        /// <summary>
        /// Effects applying from this rewards
        /// </summary>
        [SerializeField]
        private List<EffectValue> effectsList = new List<EffectValue>();

        public FundingRewards()
        {
        }

        /// <summary>
        /// Effects applying from this rewards
        /// </summary>
        public List<EffectValue> EffectsList
        {
            get
            {
                return effectsList;
            }
            set
            {
                effectsList = value;
            }
        }
        public bool ShowInEditor {
            get;
            set;
        }
    }

    #region private fields
    /// <summary>
    /// The unique id of this object - also determinate the file name on resources
    /// </summary>
    [SerializeField]
    private string uniqueId;
    /// <summary>
    /// Icon sprite
    /// </summary>
    [SerializeField]
    private Sprite iconSprite;
    /// <summary>
    /// Background texture
    /// </summary>
    [SerializeField]
    private Texture imageTexture;
    /// <summary>
    /// Funding name key
    /// </summary>
    [SerializeField]
    private string fundingNameKey;
    /// <summary>
    /// Funding text key
    /// </summary>
    [SerializeField]
    private string fundingTextKey;
    /// <summary>
    /// confirm button text key
    /// </summary>
    [SerializeField]
    private string confirmButtonTextKey;
    /// <summary>
    /// Action Points Cost
    /// </summary>
    [SerializeField]
    private int fundingActionPointsCost;
    /// <summary>
    /// Disable Ex Aequo
    /// </summary>
    [SerializeField]
    private bool disableExAequo;
    /// <summary>
    /// Money Cost
    /// </summary>
    [SerializeField]
    private int fundingMoneyCost;
    /// <summary>
    /// Cooldown
    /// </summary>
    [SerializeField]
    private int fundingCooldown;
    /// <summary>
    /// Duration of fundings
    /// </summary>
    [SerializeField]
    private int fundingDuration;
    /// <summary>
    /// Duration of effects
    /// </summary>
    [SerializeField]
    private int effectsDuration;
    #endregion

    #region effects fields
    /// <summary>
    /// Rewards definition for players
    /// </summary>
    [SerializeField]
    private List<FundingRewards> rewardEffects = new List<FundingRewards>();
    #endregion

    #region private - runtime values
    /// <summary>
    /// Funders list
    /// </summary>
    [NonSerialized]
    private List<Funder> fundersList = new List<Funder>();

    #region custom serialization values
    // unique id
    private const string elementTypeName = "Global Funding";
    private const string UNIQUE_ID = "UNIQUE_ID";
    private const string FUNDING_FINISHED = "FUNDING_FINISHED";
    private const string DAYS_TO_FINISH = "DAYS_TO_FINISH";

    //funders
    private const string FUNDERS_COUNT = "FUNDERS_COUNT";
    private const string FUNDER = "FUNDER_{0}";

    private const string DAY_WHEN_STARTED = "DAY_WHEN_STARTED";
    private const string FUNDER_LIST = "FUNDERS";

    //whiners
    private const string WINNERS_LIST = "WINNERS";
    private const string WINNERS_COUNT = "WINNERS_COUNT";
    private const string FUNDING_WINNER = "FUNDING_WINNER_{0}";

    private const string DAY_WHEN_CREATED = "DAY_WHEN_CREATED";
    #endregion

    /// <summary>
    /// Funders dictionary
    /// </summary>
    [NonSerialized]
    private Dictionary<GlobalPlayer, Funder> fundersDictionary = new Dictionary<GlobalPlayer, Funder>();
    /// <summary>
    /// Winners list
    /// </summary>
    [NonSerialized]
    private List<Funder> winnersList = new List<Funder>();

    #endregion

    #region constructors
    public GlobalFunding()
    {

    }
    public GlobalFunding(GlobalFundingManager fundingManager, GlobalFunding sourceFunding = null)
    {
        FundingManager = fundingManager;
        // A null source leaves all settings at their defaults.
        CopySettings(sourceFunding);
        LoadLocalization();
        if (GlobalManager.Instance != null && GlobalManager.Instance.Countries != null)
        {
            // This subscription is removed in OnDestroy. Without that call the handler keeps this
            // object referenced.
            GlobalManager.Instance.Countries.OnPlayerRemoved += OnPlayerDestroyed;
        }
        StartNew();
    }
    public GlobalFunding(SerializationInfo info, StreamingContext context)
    {
        // The definition is resolved from UniqueId first, so EffectsDuration and RewardEffects are
        // known before the winners are restored.
        UniqueId = info.GetString(UNIQUE_ID);

        GlobalFunding global=GlobalManager.Instance.FundingManager.GetFundingDefinition(UniqueId);
        if (global != null)
        {
            CopySettings(global);
            LoadLocalization();
        }
        FundingFinished = info.GetBoolean(FUNDING_FINISHED);        
        DaysToFinish = info.GetInt32(DAYS_TO_FINISH);
        DayWhenStarted = info.GetInt32(DAY_WHEN_STARTED);
        DayWhenCreated = info.GetInt32(DAY_WHEN_CREATED);
        // The end date is rebuilt from the configured FundingDuration, not from the saved
        // DaysToFinish.
        DateWhenEndString = GlobalManager.Instance.timer.GetDateInSpecificDay(DayWhenCreated+FundingDuration);

        // Funders are loaded before winners, because the winners lookup needs FundersList.
        LoadFundersList(info);
        LoadWinnersList(info);
    }
    #endregion

    #region properties
    public string UniqueId
    {
        get
        {
            return uniqueId;
        }
        set
        {
            uniqueId = value;
        }
    }
    /// <summary>
    /// Icon sprite
    /// </summary>
    public Sprite IconSprite
    {
        get
        {
            return iconSprite;
        }
        set
        {
            iconSprite = value;
        }
    }
    /// <summary>
    /// Background texture
    /// </summary>
    public Texture ImageTexture
    {
        get
        {
            return imageTexture;
        }
        set
        {
            imageTexture = value;
        }
    }
    /// <summary>
    /// Funding name key
    /// </summary>
    public string FundingNameKey
    {
        get
        {
            return fundingNameKey;
        }
        set
        {
            fundingNameKey = value;
        }
    }
    /// <summary>
    /// Funding name
    /// </summary>
    public string FundingName
    {
        get;
        private set;
    }
    /// <summary>
    /// Funding text key
    /// </summary>
    public string FundingTextKey
    {
        get
        {
            return fundingTextKey;
        }
        set
        {
            fundingTextKey = value;
        }
    }
    /// <summary>
    /// Funding text
    /// </summary>
    public string FundingText
    {
        get;
        private set;
    }
    /// <summary>
    /// ConfirmButtonTextKey
    /// </summary>
    public string ConfirmButtonTextKey
    {
        get
        {
            return confirmButtonTextKey;
        }
        set
        {
            confirmButtonTextKey = value;
        }
    }
    /// <summary>
    /// Confirm button text
    /// </summary>
    public string ConfirmButtonText
    {
        get;
        private set;
    }
    /// <summary>
    /// Action points cost for funding
    /// </summary>
    public int FundingActionPointsCost
    {
        get
        {
            return fundingActionPointsCost;
        }
        set
        {
            fundingActionPointsCost = value;
        }
    }
    /// <summary>
    /// Cost in money for funding
    /// </summary>
    public int FundingMoneyCost
    {
        get
        {
            return fundingMoneyCost;
        }
        set
        {
            fundingMoneyCost = value;
        }
    }
    /// <summary>
    /// Funder cooldown
    /// </summary>
    public int FundingCooldown
    {
        get
        {
            return fundingCooldown;
        }
        set
        {
            fundingCooldown = value;
        }
    }
    /// <summary>
    /// Duration of funding
    /// </summary>
    public int FundingDuration
    {
        get
        {
            return fundingDuration;
        }
        set
        {
            fundingDuration = value;
        }
    }
    /// <summary>
    /// Duration of effects
    /// </summary>
    public int EffectsDuration
    {
        get
        {
            return effectsDuration;
        }
        set
        {
            effectsDuration = value;
        }
    }
    /// <summary>
    /// Disable ex aequo
    /// </summary>
    public bool DisableExAequo
    {
        get
        {
            return disableExAequo;
        }
        set
        {
            disableExAequo = value;
        }
    }
    /// <summary>
    /// Rewards definition for players
    /// </summary>
    public List<FundingRewards> RewardEffects
    {
        get
        {
            return rewardEffects;
        }
        set
        {
            rewardEffects = value;
        }
    }
    /// <summary>
    /// Funders list
    /// </summary>
    public List<Funder> FundersList
    {
        get
        {
            return fundersList;
        }
        private set
        {
            fundersList = value;
        }
    }
    /// <summary>
    /// Funders dictionary
    /// </summary>
    public Dictionary<GlobalPlayer,Funder> FundersDictionary
    {
        get
        {
            return fundersDictionary;
        }
        private set
        {
            fundersDictionary = value;
        }
    }
    /// <summary>
    /// Winners list
    /// </summary>
    public List<Funder> WinnersList
    {
        get
        {
            return winnersList;
        }
        private set
        {
            winnersList = value;
        }
    }

    /// <summary>
    /// Day when funding was created
    /// </summary>
    public int DayWhenCreated
    {
        get;
        set;
    }
    /// <summary>
    /// Day when funding was started
    /// </summary>
    public int DayWhenStarted
    {
        get;
        set;
    }

    /// <summary>
    /// Funding manger instance for this object
    /// </summary>
    public GlobalFundingManager FundingManager
    {
        get;
        set;
    }
    /// <summary>
    /// total score
    /// </summary>
    public int GlobalFunds
    {
        get;
        set;
    }
    /// <summary>
    /// Declare the visiblity in global funding editor
    /// </summary>
    public bool IsVisibleInEditor
    {
        get;
        set;
    }
    /// <summary>
    /// Effects visibility in editor
    /// </summary>
    public bool EffectsVisibleInEditor {
        get;
        set;
    }
       /// <summary>
    /// Funding as finished
    /// </summary>
    public bool FundingFinished {
        get;
        private set;
    }
    /// <summary>
    /// Days to finish funding
    /// </summary>
    public int DaysToFinish {
        get;
        private set;
    }
    /// <summary>
    /// Date when funding will end
    /// </summary>
    public string DateWhenEndString {
        get;
        private set;
    }
    /// <summary>
    /// Element type name for effects
    /// </summary>
    public string ElementTypeName {
        get {
            return elementTypeName;
        }
    }
    /// <summary>
    /// Element name for effects
    /// </summary>
    public string ElementName {
        get {
            return UniqueId;
        }
    }
    /// <summary>
    /// Element effects, not implemented, so returns null
    /// </summary>
    public List<EffectValue> ElementEffects {
        get {
            return null;
        }
    }
    #endregion

    /// <summary>
    /// Called on node removed
    /// </summary>
    public void OnDestroy() {
        if (GlobalManager.Instance != null && GlobalManager.Instance.Countries != null)
        {
            GlobalManager.Instance.Countries.OnPlayerRemoved -= OnPlayerDestroyed;
        }
    }
    /// <summary>
    /// Loads the players for funding
    /// </summary>
    public void LoadPlayers()
    {
        CountriesProvider countries = GlobalManager.Instance.Countries;
        //backward loop
        for (int i = fundersList.Count-1; i >=0; i--)
        {
            Funder funder = fundersList[i];
            GlobalPlayer player = countries.GetPlayerFromId(funder.PlayerId);
            if (player != null)
            {
                funder.Funding = this;
                funder.Player = player;
            }
            else
            {
                fundersList.RemoveAt(i);
            }
        }
    }
    /// <summary>
    /// Next day methods
    /// </summary>
    public void NextDayOfFunding()
    {
        if (DaysToFinish > 0)
        {
            DaysToFinish--;

            //backward loop
            for (int i = fundersList.Count - 1; i >= 0; i--)
            {
                // The result of NextDay is ignored. It only reports whether the funder is still on
                // cooldown.
                fundersList[i].NextDay();
            }
        }
        else
        {
            FinishFunding();
        }
    }
    /// <summary>
    /// Next day til the end
    /// </summary>
    public void NextDayToEnd()
    {
        DaysToFinish--;
    }

    /// <summary>
    /// copy settings from source object
    /// </summary>
    public void CopySettings(GlobalFunding source)
    {
        if (source == null)
        {
            return;
        }
        UniqueId = source.UniqueId;
        FundingNameKey = source.FundingNameKey;
        FundingTextKey = source.FundingTextKey;
        ConfirmButtonTextKey = source.ConfirmButtonTextKey;
        IconSprite = source.IconSprite;
        DisableExAequo = source.DisableExAequo;
        ImageTexture = source.ImageTexture;
        FundingCooldown = source.FundingCooldown;
        FundingMoneyCost = source.FundingMoneyCost;
        FundingActionPointsCost = source.FundingActionPointsCost;
        FundingDuration = source.FundingDuration;
        EffectsDuration = source.EffectsDuration;
        // The reward list is shared with the source, not copied.
        RewardEffects = source.RewardEffects;
    }

    /// <summary>
    /// Starts new funding and resets all specific values
    /// </summary>
    public void StartNew()
    {
        GlobalFunds = 0;
        DaysToFinish = FundingDuration;
        FundingFinished = false;
        Timer timer = GlobalManager.Instance.timer;
        DayWhenCreated = timer.GetCurentTime();
        DateWhenEndString = timer.GetDateInSpecificDay(DayWhenCreated + DaysToFinish);
    }

    /// <summary>
    /// Gets a funder for player and create it if not exists on dictionary
    /// </summary>
    public Funder GetFunder(GlobalPlayer player)
    {
        Funder result;
        FundersDictionary.TryGetValue(player, out result);
        if (result == null)
        {
            result = new Funder(player, this);
            FundersDictionary.Add(player, result);
            FundersList.Add(result);
        }
        return result;
    }

    /// <summary>
    /// Loads the localization for funding
    /// </summary>
    public void LoadLocalization()
    {
        LanguageManager language = LanguageManager.Instance;
        FundingName = language.GetValue(FundingNameKey);
        FundingText = language.GetValue(FundingTextKey);
        ConfirmButtonText = language.GetValue(ConfirmButtonTextKey);
    }
    /// <summary>
    /// Finish the global funding and apply special effects or achivements for the best funder
    /// </summary>
    private void FinishFunding()
    {
        // Ranks funders before FundingFinished is set so that, even when nothing is rewarded,
        // FundersList is left in final order. CompareFunding puts higher TimesFunded first.
        FundersList.Sort(CompareFunding);
        FundingFinished = true;

        // With no funders or no contributions at all, no rewards are given, DaysToFinish is zeroed
        // and DayWhenStarted keeps its old value.
        if (FundersList.Count == 0 || GlobalFunds == 0)
        {
            DaysToFinish = 0;
            return;
        }

        //set days to effect enden
        DaysToFinish = EffectsDuration;
        DayWhenStarted = GlobalManager.Instance.timer.GetCurentTime();

        //rewards index to check fits the exaequo rules
        int rewardsIndex = 0;
        Funder nextFunder = null;
        for (int i = 0; i < FundersList.Count; i++)
        {
            //you need to loop trought all funders and ask if funded at lest one
            Funder funder = FundersList[i];
            // nextFunder is not reset on the last iteration, so for the last funder it still holds
            // that same funder. Its TimesFunded is then equal, which does not advance
            // rewardsIndex, but that is harmless because the loop ends.
            if (i + 1 < FundersList.Count)
            {
                nextFunder = FundersList[i + 1];
            }
            // Funders with zero contributions get no reward. Once every RewardEffects entry has
            // been used, the remaining funders get nothing. Example: with 2 rewards and counts
            // 5,5,3,1 and ex aequo on, both 5s get tier 1, the 3 gets tier 2, and the 1 gets
            // nothing.
            if (funder.TimesFunded > 0 && rewardsIndex < RewardEffects.Count)
            {
                funder.Rewards = CopyRewards(RewardEffects[rewardsIndex]);
                // FinalPosition is 1-based. The loaders subtract 1 to index RewardEffects again,
                // so the tier order must stay the same between save and load.
                funder.FinalPosition = rewardsIndex + 1;

                //activate rewards for player
                ActivateEffects(funder.Player, funder.Rewards.EffectsList);
                WinnersList.Add(funder);
                //if ex aequo is disable, or not ex aequo so enlarge the variable
                if (DisableExAequo || nextFunder == null || nextFunder.TimesFunded < funder.TimesFunded)
                {
                    rewardsIndex++;
                }
            }
        }

        // Only the top-ranked funder is checked, and only against the local player. Since
        // GlobalFunds is above zero here, the first funder has contributed at least once.
        if (FundersList.Count > 0 && AchievementsManager.Instance != null)
        {
            GlobalPlayer first = FundersList[0].Player;
            if (first != null)
            {
                if (first == GlobalManager.Instance.Player)
                {
                    AchievementsManager.Instance.CheckAchievement(AchievementsManager.Instance.SuccessfulFunding);
                }
            }
        }
    }
    /// <summary>
    /// Deactivates the effects from finshed funding
    /// </summary>
    public void FinishRewards()
    {
        for (int i = 0; i < WinnersList.Count; i++)
        {
            GlobalPlayer player = WinnersList[i].Player;
            if (player != null)
            {
                DeactivateEffects(player, WinnersList[i].Rewards.EffectsList);
            }
        }
    }

    /// <summary>
    /// A winner's own copy of a reward tier: the running modifiers live on the effect objects, so
    /// winners sharing the definition's effects would leave all but the last winner's modifiers in
    /// place when the rewards end.
    /// </summary>
    private FundingRewards CopyRewards(FundingRewards source)
    {
        FundingRewards copy = new FundingRewards();
        for (int i = 0; i < source.EffectsList.Count; i++)
        {
            copy.EffectsList.Add(source.EffectsList[i].GetCopy());
        }
        return copy;
    }
    /// <summary>
    /// Activate effects using global manager
    /// </summary>
    private void ActivateEffects(GlobalPlayer player, List<EffectValue> effectsList)
    {
        ActivateEffects(player, effectsList, EffectsDuration);
    }
    /// <summary>
    /// Actvates Effects using global manager
    /// </summary>
    private void ActivateEffects(GlobalPlayer player, List<EffectValue> effectsList, int duration, bool ignoreApplyOnce=false)
    {
        for (int i = 0; i < effectsList.Count; i++)
        {

            if (ignoreApplyOnce && effectsList[i].Behaviour == EffectValue.EffBehaviour.applyOnce)
            {
                continue;
            }

            effectsList[i].AppyCreate(player, null, duration, null, null, FundingName, null, IconSprite,null, this);
            effectsList[i].ApplyStart(player, null);
        }
    }
    /// <summary>
    /// Deactivates effects using global manager
    /// </summary>
    private void DeactivateEffects(GlobalPlayer player, List<EffectValue> effectsList)
    {
        for (int i = 0; i < effectsList.Count; i++)
        {
            effectsList[i].ApplyEnd(player, null);
        }
    }
    /// <summary>
    /// Called on any player destroyed
    /// </summary>
    private void OnPlayerDestroyed(GlobalPlayer player)
    {
        if (player != null)
        {
            // GetFunder creates a funder when none exists, so the null check always passes. A
            // player who never funded is briefly added and then removed.
            Funder funder = GetFunder(player);
            if (funder != null)
            {
                FundersDictionary.Remove(player);
                FundersList.Remove(funder);
                // The winner's rewards are not deactivated when the winner is removed.
                WinnersList.Remove(funder);
            }
        }
    }
    /// <summary>
    /// Compare function for ex aequo
    /// </summary>
    private int CompareFunding(Funder funder, Funder nextFunder)
    {
        // The arguments are reversed so the sort is descending by TimesFunded.
        int result = nextFunder.TimesFunded.CompareTo(funder.TimesFunded);
        // With ex aequo enabled, ties are left as equal, and List.Sort is not stable, so tied
        // funders keep no guaranteed order.
        if (!DisableExAequo)
        {
            return result;
        }

        GlobalPlayer player = funder.Player;
        GlobalPlayer next = nextFunder.Player;
        // Tie-break order: a human player comes first, then the higher GDP. If both are human,
        // or neither is, the higher GDP decides.
        if (result == 0)
        {
            if (player.IsHumanPlayer && !next.IsHumanPlayer)
            {
                return -1;
            }
            if (next.IsHumanPlayer && !player.IsHumanPlayer)
            {
                return 1;
            }
            return next.Economy.GDP.ParameterValue.CompareTo(player.Economy.GDP.ParameterValue);
        }
        else
        {
            return result;
        }
    }

    #region serialization
    /// <summary>
    /// The object serialization for funding
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(UNIQUE_ID, UniqueId);
        info.AddValue(FUNDING_FINISHED, FundingFinished);
        info.AddValue(DAYS_TO_FINISH, DaysToFinish);
        info.AddValue(DAY_WHEN_STARTED, DayWhenStarted);
        info.AddValue(DAY_WHEN_CREATED, DayWhenCreated);
        SaveFundersList(info);
        SaveWinnersList(info);
    }

    /// <summary>
    /// Loads this object in binary format
    /// </summary>
    internal void LoadObject(BinaryReader reader)
    {
        UniqueId = reader.ReadString();

        GlobalFunding global = GlobalManager.Instance.FundingManager.GetFundingDefinition(UniqueId);
        if (global != null)
        {
            CopySettings(global);
            LoadLocalization();
        }
        FundingFinished = reader.ReadBoolean();
        DaysToFinish = reader.ReadInt32();
        DayWhenStarted = reader.ReadInt32();
        DayWhenCreated = reader.ReadInt32();
        DateWhenEndString = GlobalManager.Instance.timer.GetDateInSpecificDay(DayWhenCreated + FundingDuration);

        LoadFundersList(reader);
        LoadWinnersList(reader);
        // Repeats localization even when no definition was found, using whatever keys are set.
        LoadLocalization();
    }

    /// <summary>
    /// Loads winners list
    /// </summary>
    private void LoadWinnersList(BinaryReader reader)
    {
        WinnersList.Clear();
        int count = reader.ReadInt32();
        int winnersCount = RewardEffects.Count;
        // processedDays counts from the start of the reward period. Example: EffectsDuration 10,
        // started on day 40, loaded on day 43, so the effects are reapplied for 7 more days.
        int processedDays = GlobalManager.Instance.timer.GetCurentTime() - DayWhenStarted;
        int daysToFinishEffects = EffectsDuration - processedDays;
        // When the reward period has already run out, winners are restored without reapplying
        // their effects.
        bool shouldActivateEffect = daysToFinishEffects > 0;
        for (int i = 0; i < count; i++)
        {
            int winnerId = reader.ReadInt32();
            // Only funders whose player still exists are in FundersList, so a winner whose player
            // is gone is dropped. This lookup uses Player.ID, not PlayerId.
            Funder funder = FundersList.Find(delegate(Funder tmpFunder) { return tmpFunder.Player.ID == winnerId; });

            //if founder is find
            if (funder != null)
            {
                int rewardId = funder.FinalPosition - 1;
                //and final position is win position
                // activate effects
                if (rewardId >= 0 && rewardId < winnersCount)
                {
                    funder.Rewards = CopyRewards(RewardEffects[rewardId]);
                    WinnersList.Add(funder);
                    if (shouldActivateEffect)
                    {
                        // Apply-once effects are skipped because they already took effect before
                        // the save. Only ongoing effects are recreated, for the remaining days.
                        ActivateEffects(funder.Player, funder.Rewards.EffectsList,daysToFinishEffects, true);
                    }
                }
            }
        }

    }
    /// <summary>
    /// Load funding list
    /// </summary>
    private void LoadFundersList(BinaryReader reader)
    {
        FundersList.Clear();
        FundersDictionary.Clear();
        CountriesProvider countries = GlobalManager.Instance.Countries;
        // GlobalFunds is not saved. It is rebuilt as the sum of each funder's TimesFunded,
        // counting funders whose player no longer exists.
        GlobalFunds = 0;
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            Funder funder = new Funder();
            funder.SerializationPrefix = FUNDER_LIST;
            funder.LoadObject(reader);
            funder.Funding = this;
            // Funders whose player cannot be resolved are left out of both the list and the
            // dictionary, which keeps the two collections in step.
            funder.Player = countries.GetPlayerFromId(funder.PlayerId);
            GlobalFunds += funder.TimesFunded;
            if (funder.Player != null)
            {
                FundersList.Add(funder);
                FundersDictionary.Add(funder.Player, funder);
            }
        }
    }
    /// <summary>
    /// Saves this object in binary format
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {
        // Field order here must match LoadObject exactly. The binary stream has no keys.
        writer.Write(UniqueId);
        writer.Write(FundingFinished);
        writer.Write(DaysToFinish);
        writer.Write(DayWhenStarted);
        writer.Write(DayWhenCreated);

        // Funders must be written before winners, because loading winners looks them up in the
        // already-restored FundersList.
        SaveFundersList(writer);
        SaveWinnersList(writer);
    }
    /// <summary>
    /// Save winners list
    /// </summary>
    private void SaveWinnersList(BinaryWriter writer)
    {
        int count = WinnersList.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            Funder funder = WinnersList[i];
            // Winners are stored by player ID only. Their FinalPosition travels with the funder
            // record.
            writer.Write(funder.Player.ID);
        }
    }
    /// <summary>
    /// Save funder list
    /// </summary>
    private void SaveFundersList(BinaryWriter writer)
    {
        int count = FundersList.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            Funder funder = FundersList[i];
            funder.SerializationPrefix = FUNDER_LIST;
            funder.SaveObject(writer);
        }
    }
    /// <summary>
    /// Load funding list
    /// </summary>
    private void LoadFundersList(SerializationInfo info)
    {
        FundersList.Clear();
        FundersDictionary.Clear();
        CountriesProvider countries = GlobalManager.Instance.Countries;
        GlobalFunds = 0;
        int count = info.GetInt32(FUNDERS_COUNT);
        for (int i = 0; i < count; i++)
        {
            Funder funder = new Funder();
            funder.SerializationPrefix = FUNDER_LIST;
            funder.DeserializeMe(i, info);
            funder.Funding = this;
            funder.Player = countries.GetPlayerFromId(funder.PlayerId);
            GlobalFunds += funder.TimesFunded;
            if (funder.Player != null)
            {
                FundersList.Add(funder);
                FundersDictionary.Add(funder.Player, funder);
            }
        }
    }
    /// <summary>
    /// Saves funding list
    /// </summary>
    private void SaveFundersList(SerializationInfo info)
    {
        int count = FundersList.Count;
        info.AddValue(FUNDERS_COUNT, count);
        for (int i = 0; i < count; i++)
        {
            Funder funder = FundersList[i];
            funder.SerializationPrefix = FUNDER_LIST;
            // Keys combine the prefix and the index, so every funder must use the same prefix on
            // save and load.
            funder.SerializeMe(i, info);
        }
    }
    /// <summary>
    /// Saves winners list
    /// </summary>
    private void SaveWinnersList(SerializationInfo info)
    {
        int count = WinnersList.Count;
        info.AddValue(WINNERS_COUNT, count);
        for (int i = 0; i < count; i++)
        {
            Funder funder = WinnersList[i];
            // The key index is the winner's position in WinnersList, read back in the same order
            // by LoadWinnersList.
            info.AddValue(string.Format(FUNDING_WINNER, i.ToString()), funder.Player.ID);
        }
    }
    /// <summary>
    /// Loads winners list
    /// </summary>
    private void LoadWinnersList(SerializationInfo info)
    {
        WinnersList.Clear();
        int count = info.GetInt32(WINNERS_COUNT);
        int winnersCount = RewardEffects.Count;
        int processedDays = GlobalManager.Instance.timer.GetCurentTime() - DayWhenStarted;
        int daysToFinishEffects = EffectsDuration - processedDays;
        bool shouldActivateEffect = daysToFinishEffects > 0;
        for (int i = 0; i < count; i++)
        {
            int winnerId= info.GetInt32(string.Format(FUNDING_WINNER, i.ToString()));
            Funder funder = FundersList.Find(delegate(Funder tmpFunder) { return tmpFunder.Player.ID == winnerId; });

            //if founder is find
            if (funder != null)
            {
                int rewardId = funder.FinalPosition - 1;
                //and final position is win position
                // activate effects
                if (rewardId >= 0 && rewardId < winnersCount)
                {
                    funder.Rewards = CopyRewards(RewardEffects[rewardId]);
                    WinnersList.Add(funder);
                    if (shouldActivateEffect)
                    {
                        ActivateEffects(funder.Player, funder.Rewards.EffectsList, daysToFinishEffects, true);
                    }
                }
            }
        }
    }
    #endregion
}
