/*
 * Rotates score rankings on the game's daily timer. StartNewManager loads every configured
 * ranking, splits them into available and cooldown lists, registers for daily ticks and picks a
 * random current ranking. Each Tick counts DaysLeft down. At zero it deactivates the previous
 * ranking's rewards, activates the current ranking so that it becomes the previous one, and draws
 * a new current ranking. GetManagerSaveState and LoadValues carry the counters, lists and winners
 * through ScoreRankingSaveState, which stores rankings only by UniqueId, so loading maps ids back
 * to configured instances.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using UnityEngine;

public class ScoreRankingManager : MonoBehaviour, ITick
{
    // Window
    [SerializeField]
    [Header("Window title settings")]
    private string infoWindowTitle = "SCORE_RANKING";

    [SerializeField]
    private string finalWindowTitle = "SCORE_RANKING";

    // Settings
    [SerializeField]
    [Header("Ranking settings")]
    private int rankingInterval = 300;

    /// <summary>
    /// Days between progress popups; DaysToShowPopup restarts from this value.
    /// </summary>
    [SerializeField]
    private int progressPopupInterval = 60;

    /// <summary>
    /// When true the curve value is itself the bonus; when false it is a factor applied to the
    /// current score growth.
    /// </summary>
    [SerializeField]
    private bool useAsRawValues = false;

    /// <summary>
    /// Evaluated at the rank index in GetScoreModifierByRank.
    /// </summary>
    [SerializeField]
    private AnimationCurve scoreModifierByRank = new AnimationCurve();

    // Manager
    [SerializeField]
    private List<ScoreRanking> rankingsList = new List<ScoreRanking>();

    // Only available in timer course
    private List<ScoreRanking> availableRankingsList = new List<ScoreRanking>();
    /// <summary>
    /// Holds rankings already drawn in the current cycle; SetNewRanking moves them all back to the
    /// available list once that list is empty.
    /// </summary>
    private List<ScoreRanking> cooldownRankingsList = new List<ScoreRanking>();
    
    #region PROPERTIES
    
    public List<ScoreRanking> RankingsList 
    {
        get { return rankingsList; }
        set { rankingsList = value; }
    }

    public List<ScoreRanking> AvailableRankingsList
    { 
        get { return availableRankingsList; } 
    }

    public List<ScoreRanking> CooldownRankingsList
    {
        get { return cooldownRankingsList; } 
    }

    public ScoreRanking CurrentRanking { get; private set; }
    public ScoreRanking PreviousRanking { get; private set; }
    
    public int DaysLeft { get; private set; }
    public int DaysToShowPopup { get; private set; }
    public string DateWhenNextInterval { get; private set; }
    /// <summary>
    /// Share of the current interval already elapsed. With an interval of 300 and 75 days left the
    /// result is 1 - 75/300 = 0.75. An interval of 0 returns 0 instead of dividing by zero.
    /// </summary>
    public float CurrentProgress
    {
        get
        {
            if(RankingInterval == 0)
                return 0f;
            return (1f - (float)DaysLeft / rankingInterval);
        }
    }

    public int RankingInterval
    {
        get { return rankingInterval; }
        private set { rankingInterval = value; }
    }

    public CountriesProvider CountriesManager { get { return GlobalManager.Instance.Countries; } }

    #endregion
    /// <summary>
    /// Returns 0 until the countries provider reports that its score calculation is done. With raw
    /// values off, a growth of 100, a curve value of 0.5 at the rank and a timeline multiplier of
    /// 1.2 give RoundToInt(100 * 0.5 * 1.2) = 60. With raw values on the growth is ignored, and a
    /// curve value of 5 gives RoundToInt(5 * 1.2) = 6.
    /// </summary>
    public int GetScoreModifierByRank(int rank, int currentScoreGrowth)
    {
        if (CountriesManager.ScoreCalculationDone)
        {
            float timelineMultiplier = GlobalManager.Instance.Countries.ScoreTimelineMultiplier;

            if (!useAsRawValues)
            {
                // In the relative mode, zero or negative growth earns no bonus.
                if (currentScoreGrowth <= 0f)
                    return 0;

                float modifier = scoreModifierByRank.Evaluate(rank);
                int finalModifier = Mathf.RoundToInt(currentScoreGrowth * modifier * timelineMultiplier);
                return finalModifier;
            }
            else
            {
                int finalModifier = Mathf.RoundToInt(scoreModifierByRank.Evaluate(rank) * timelineMultiplier);
                return finalModifier;
            }
        }
        else
            return 0;
    }

    // Start is called just after the Load, in fresh start or when reach timeline
    // 1 - Set remaining days
    // 2 - Set list
    // 3 - Activate new ranking
    public void StartNewManager(bool addToTimer = true)
    {
        // Restarts both counters at full length and recomputes the end date.
        ResetTimers();

        // Setup ranking lists
        AvailableRankingsList.Clear();
        // Walks backwards so that RemoveAt on a null entry does not shift entries not yet visited;
        // as a result, available rankings end up in reverse configured order.
        for (int i = RankingsList.Count - 1; i >= 0; i--)
        {
            var r = RankingsList[i];

            if (r == null)
            {
                RankingsList.RemoveAt(i);
            }
            else
            {
                // Every remaining ranking is loaded, including the ones left out of the available
                // list because they are in cooldown.
                r.Load();
                if (!CooldownRankingsList.Contains(r))
                    AvailableRankingsList.Add(r);
            }
        }

        //Set new ranking and manager interval
        if (AvailableRankingsList.Count > 0)
        {
            // Registration for daily ticks needs at least one available ranking and addToTimer set
            // to true.
            if (addToTimer)
            {
                GlobalManager.Instance.timer.AddObjectToUpdate(this, TimerLoop.Type.DailyUpdate);
            }


            // A current ranking that is already set, for example by LoadValues, is kept; a new one
            // is drawn only when none exists.
            if (CurrentRanking == null)
                SetNewRanking();
        }
    }
    
    // Receives information from Timer only on Daily update
    public void Tick()
    {
        // Runs once per in-game day; both counters drop by one on each tick.
        DaysLeft--;
        DaysToShowPopup--;
        
	    bool isNewRanking = false;
	    
        // Order matters here. ResetTimers restarts the interval, DeactivatePrevious removes the
        // old winners' rewards, and ActivateCurrent rewards the current ranking and makes it the
        // previous one. Only then does SetNewRanking draw the next current ranking. With an
        // interval of 300 this happens on every 300th tick.
        if (DaysLeft <= 0)
        {
            // Reset interval counters and activates new ranking
            ResetTimers();
            DeactivatePrevious();
            isNewRanking = ActivateCurrent();
            SetNewRanking();
        }

        // Reset info counter, show info popup and set new ranking
        if (DaysToShowPopup <= 0)
        {
        	// On a rotation tick ActivateCurrent has already shown the final window, so the
        	// progress window is skipped.
        	if(!isNewRanking)
            	ShowWindow();
            DaysToShowPopup = progressPopupInterval;
        }
        
        // Counts down the remaining reward duration of the previous ranking and stops at 0.
        if (PreviousRanking != null && PreviousRanking.Duration > 0)
        {
            PreviousRanking.Duration--;
        }
    }
    
    public void ResetTimers()
    {
        // Reset interval counters
        DaysLeft = RankingInterval;
        DaysToShowPopup = progressPopupInterval;
        SetDateWhenNextInterval();
    }

    private void SetDateWhenNextInterval()
    {
        var timer = GlobalManager.Instance.timer;
        // The end date is the current timer day plus DaysLeft, formatted by the timer, so it must
        // be recomputed whenever DaysLeft is replaced.
        DateWhenNextInterval = timer.GetDateInSpecificDay(timer.GetCurentTime() + DaysLeft);
    }
    
    private void SetNewRanking()
    {
        // When every ranking has been drawn, the whole cooldown list is recycled, so each ranking
        // is drawn once per cycle before any ranking repeats.
        if (AvailableRankingsList.Count == 0)
        {
            AvailableRankingsList.AddRange(CooldownRankingsList);
            CooldownRankingsList.Clear();
        }

        // If both lists are empty there is nothing to draw, and CurrentRanking keeps its old
        // value.
        if (AvailableRankingsList.Count == 0)
            return;

        // Get new ranking randomly
        int randomIndex = UnityEngine.Random.Range(0, AvailableRankingsList.Count);
        var newRanking = AvailableRankingsList[randomIndex];
        CurrentRanking = newRanking;
        // The drawn ranking leaves the available list and goes to cooldown, even right after a
        // recycle, so it cannot be drawn again until the next recycle.
        AvailableRankingsList.RemoveAt(randomIndex);

        // Move to cooldown
        CooldownRankingsList.Add(newRanking);
    }

    private void DeactivatePrevious()
    {
        if (PreviousRanking == null)
            return;

        // Removes every reward the previous ranking handed out and clears its winner record before
        // the reference is dropped.
        PreviousRanking.DeactivateRewards();
        PreviousRanking = null;

    }

    /// <returns>Returns if a ranking was activated or not</returns>
    private bool ActivateCurrent()
    {
        if (CurrentRanking == null)
            return false;

        // Rewards last RankingInterval days, the same span as one ranking.
        CurrentRanking.ActivateRewards(RankingInterval);
        ShowWindow(true);

        // From here on, this ranking's winners are the ones DeactivatePrevious removes at the next
        // rotation and the ones written into saves.
        PreviousRanking = CurrentRanking;
        return true;
    }

    public void ShowWindow(bool asInfoPopup = false)
    {
        // On the first game time, auto simulation end after the first interval
        if (CurrentRanking == null)
            return;

        // asInfoPopup true selects finalWindowTitle and false selects infoWindowTitle; the chosen
        // key is then resolved through LanguageManager.
        string windowTitleKey = asInfoPopup ? finalWindowTitle : infoWindowTitle;
        string windowTitle = LanguageManager.Instance.GetValue(windowTitleKey);

        var rankingWindow = UnityUiRoot.Instance.RankingWindow;
        // Nothing is shown when the UI root has no ranking window.
        if (rankingWindow != null)
        {
            rankingWindow.LoadScoreRanking(CurrentRanking, windowTitle, asInfoPopup);
            rankingWindow.Show();
        }
    }
    
    private ScoreRanking GetScoreRanking(string rankingId)
    {
        // Returns the first configured ranking whose UniqueId matches, or null if none does;
        // because ids need not be unique, a duplicate id resolves to the earliest entry.
        return RankingsList.Find((ScoreRanking tmpRank) =>
        {
            return (tmpRank.UniqueId == rankingId);
        });
    }
    
    /// <summary>
    /// Restores state from a save whose rankings are placeholders carrying only UniqueId and
    /// Duration. Each placeholder is replaced by the configured ranking with the same id, and ids
    /// with no match are dropped. PreviousRanking must be resolved before LoadWinners, which does
    /// nothing without it.
    /// </summary>
    public void LoadValues(ScoreRankingSaveState source)
    {
        DaysLeft = source.DaysLeft;
        DaysToShowPopup = source.DaysToShowPopup;

        var sourceScoreRanking = source.CurrentRanking;
        if (sourceScoreRanking != null)
        {
            // An id with no configured match sets CurrentRanking to null; a save without a current
            // ranking leaves the existing value untouched.
            CurrentRanking = GetScoreRanking(sourceScoreRanking.UniqueId);
        }

        sourceScoreRanking = source.PreviousRanking;
        if (sourceScoreRanking != null)
        {
            // Duration is copied from the saved placeholder onto the configured instance.
            PreviousRanking = GetScoreRanking(sourceScoreRanking.UniqueId);
            if (PreviousRanking != null)
                PreviousRanking.Duration = sourceScoreRanking.Duration;
        }

        //Get available and then move to cooldown
        AvailableRankingsList.Clear();
        // Both lists are rebuilt from scratch so that entries from an earlier StartNewManager do
        // not survive the load.
        CooldownRankingsList.Clear();
        TransferList(source.AvailableScoreRankingList, AvailableRankingsList);
        TransferList(source.CooldownScoreRankingList, CooldownRankingsList);

        //Reset previous rewards list
        LoadWinners(PreviousRanking, source);
        // Recomputed because DaysLeft was just replaced by the saved value.
        SetDateWhenNextInterval();
    }

    /// <summary>
    /// Rebuilds the previous ranking's winners. Existing rewards are removed first so that
    /// Dictionary.Add in ActivateRewardOnPlayer cannot hit a duplicate. Each saved id and rank pair
    /// is then reapplied with the restored Duration and ignoreApplyOnce set, and players the
    /// countries provider cannot find are skipped.
    /// </summary>
    private void LoadWinners(ScoreRanking ranking, ScoreRankingSaveState source)
    {
        if (ranking == null) return;
        
        ranking.DeactivateRewards();
        
        var countryManager = GlobalManager.Instance.Countries;
        var sourceWinners = source.WinnersList;
        for (int i = 0; i < sourceWinners.Count; i++)
        {
            GlobalPlayer player = countryManager.GetPlayerFromId(sourceWinners[i].Key);
            if (player != null)
            {
                ranking.ActivateRewardOnPlayer(player, ranking.Duration, sourceWinners[i].Value, true);
            }
        }
    }

    /// <summary>
    /// Appends, in source order, the configured ranking for each saved id; unknown ids are skipped.
    /// </summary>
    private void TransferList(List<ScoreRanking> sourceList, List<ScoreRanking> destinationList)
    {
        for (int i = 0; i < sourceList.Count; i++)
        {
            ScoreRanking r = GetScoreRanking(sourceList[i].UniqueId);

            if (r != null)
            {
                destinationList.Add(r);
            }
        }
    }

    /// <summary>
    /// The lists are copied into new lists, but the ranking objects themselves are shared, so
    /// winners are read from PreviousRanking.WinnersDictionary when the state is written, not when
    /// this method runs.
    /// </summary>
    public ScoreRankingSaveState GetManagerSaveState()
    {
        ScoreRankingSaveState saveState = new ScoreRankingSaveState(); 
        saveState.DaysLeft = DaysLeft;
        saveState.DaysToShowPopup = DaysToShowPopup;

        saveState.availableScoreRankingList = new List<ScoreRanking>(AvailableRankingsList);
        saveState.cooldownScoreRankingList= new List<ScoreRanking>(CooldownRankingsList);
        saveState.PreviousRanking = PreviousRanking;
        saveState.CurrentRanking = CurrentRanking;



        return saveState;
    }

    /// <summary>
    /// Reads a ScoreRankingSaveState in the binary layout SaveObject writes; it does not change the
    /// manager, since applying the state is the job of LoadValues.
    /// </summary>
    internal ScoreRankingSaveState LoadObject(System.IO.BinaryReader reader)
    {
        ScoreRankingSaveState saveState = new ScoreRankingSaveState();
        saveState.LoadObject(reader);
        return saveState;
    }

    /// <summary>
    /// Reads the winner count and then one id and rank pair per winner, matching the layout of
    /// SaveRewardsReceivers; nothing is read when there is no previous ranking.
    /// </summary>
    private void LoadWinners(System.IO.BinaryReader reader)
    {
        if (PreviousRanking == null)
            return;

        int winnerCount = reader.ReadInt32();
        for (int i = 0; i < winnerCount; i++)
        {
            string currentIndex = i.ToString();
            int id = reader.ReadInt32();
            int rank = reader.ReadInt32();

            Pair<int, int> pair = new Pair<int, int>();
            pair.Key = id;
            pair.Value = rank;
        }
    }

    /// <summary>
    /// Reads the active flag and, if it is set, the id and duration into a placeholder ScoreRanking
    /// with no rewards or texts; otherwise returns null.
    /// </summary>
    private ScoreRanking LoadRanking(System.IO.BinaryReader reader)
    {
        bool isActive = reader.ReadBoolean();
        if (isActive)
        {
            ScoreRanking loadedRanking = new ScoreRanking();
            loadedRanking.UniqueId = reader.ReadString();
            loadedRanking.Duration = reader.ReadInt32();
            return loadedRanking;
        }
        return null;
    }

    /// <summary>
    /// Builds a fresh save state and writes it in the binary layout of
    /// ScoreRankingSaveState.SaveObject.
    /// </summary>
    internal void SaveObject(System.IO.BinaryWriter writer)
    {
        ScoreRankingSaveState saveState = GetManagerSaveState();
        saveState.SaveObject(writer);
    }

    /// <summary>
    /// Writes the active flag, followed by id, duration and winners only when a previous ranking
    /// exists, so a reader must check the flag before reading them.
    /// </summary>
    private void SavePreviousRanking(System.IO.BinaryWriter writer)
    {
        var isActive = PreviousRanking != null;
        writer.Write(isActive);
        if (isActive)
        {
            writer.Write(PreviousRanking.UniqueId);
            writer.Write(PreviousRanking.Duration);

            SaveRewardsReceivers(PreviousRanking, writer);
        }
    }

    /// <summary>
    /// Writes the winner count, followed by each winner's player ID and tier rank in the
    /// dictionary's key enumeration order.
    /// </summary>
    private void SaveRewardsReceivers(ScoreRanking ranking, System.IO.BinaryWriter writer)
    {
        var winnersDictionary = ranking.WinnersDictionary;

        var winnersList = new List<GlobalPlayer>(winnersDictionary.Keys);
        int winnerCount = winnersList.Count;
        writer.Write(winnerCount);

        for (int i = 0; i < winnerCount; i++)
        {
            var player = winnersList[i];
            var rewards = winnersDictionary[player];

            int rank = rewards.Rank;

            writer.Write(player.ID);
            writer.Write(rank);
        }
    }

    /// <summary>
    /// Save snapshot of the manager with two encodings: keyed values for ISerializable and a
    /// sequential binary stream. Rankings are written as UniqueId and Duration and read back as
    /// bare placeholders. The binary order is DaysLeft, DaysToShowPopup, the current flag with id
    /// and duration, the previous flag with id, duration and winners, then the available and
    /// cooldown lists as a count plus ids. Reads must follow exactly that order.
    /// </summary>
    [System.Serializable]
    public class ScoreRankingSaveState : ISerializable
    {
        /// <summary>
        /// Key templates filled with AVAILABLE or COOLDOWN and an index, for example
        /// COOLDOWN_SCORE_RANKING_2.
        /// </summary>
        const string RANKING_COUNT = "{0}_SCORE_RANKING_COUNT";
        const string SCORE_RANKING = "{0}_SCORE_RANKING_{1}";
        const string AVAILABLE = "AVAILABLE";
        const string COOLDOWN = "COOLDOWN";
        
        // Player prefs
        const string DAYS_LEFT = "SCORE_RANKING_DAYS_LEFT";
        const string DAYS_TO_POPUP = "SCORE_RANKING_DAYS_TO_POPUP";
        const string IS_RANKING_ACTIVE = "IS_RANKING_ACTIVE";
        const string CURRENT_RANKING = "CURRENT_RANKING";
        const string RANKING_DURATION = "RANKING_DURATION";
        const string IS_PREVIOUS_ACTIVE = "IS_PREVIOUS_ACTIVE";
        const string PREVIOUS_RANKING = "PREVIOUS_RANKING";
        const string PREVIOUS_RANKING_DURATION = "PREVIOUS_RANKING_DURATION";
        
        const string WINNERS_COUNT = "WINNERS_COUNT";
        /// <summary>
        /// Filled with the winner index, giving WINNER_ID_0, WINNER_RANK_0 and so on; they are
        /// written only when a previous ranking exists.
        /// </summary>
        const string WINNER_ID = "WINNER_ID_{0}";
        const string WINNER_RANK = "WINNER_RANK_{0}";

        public List<ScoreRanking> availableScoreRankingList = null;
        public List<ScoreRanking> cooldownScoreRankingList = null;
        
        public List<ScoreRanking> AvailableScoreRankingList
        {
            get { return availableScoreRankingList; }
        }
        
        public List<ScoreRanking> CooldownScoreRankingList
        {
            get { return cooldownScoreRankingList; }
        }
        
        public List<Pair<int ,int>> WinnersList
        {
            get { return winnersList; }
        }
        
        public int DaysLeft { get; set; }
        public int DaysToShowPopup { get; set; }
        public ScoreRanking CurrentRanking { get; set; }
        public ScoreRanking PreviousRanking { get; set; }



        /// <summary>
        /// Pairs of player ID (Key) and tier rank (Value) for the previous ranking's winners.
        /// </summary>
        public List<Pair<int, int>> winnersList = null;





        public ScoreRankingSaveState()
        {
            this.availableScoreRankingList = new List<ScoreRanking>();
            this.cooldownScoreRankingList = new List<ScoreRanking>();
            this.winnersList = new List<Pair<int, int>>();
        }


        /// <summary>
        /// Deserialization constructor for ISerializable. PreviousRanking is read before
        /// LoadWinners because the winner keys exist only when a previous ranking was active.
        /// </summary>
        public ScoreRankingSaveState(SerializationInfo info, StreamingContext context)
        {
            this.availableScoreRankingList = new List<ScoreRanking>();
            this.cooldownScoreRankingList = new List<ScoreRanking>();
            this.winnersList = new List<Pair<int, int>>();

            DaysLeft = info.GetInt32(DAYS_LEFT);
            DaysToShowPopup = info.GetInt32(DAYS_TO_POPUP);
            CurrentRanking = LoadRanking(IS_RANKING_ACTIVE, CURRENT_RANKING, RANKING_DURATION, info);
            PreviousRanking = LoadRanking(IS_PREVIOUS_ACTIVE, PREVIOUS_RANKING, PREVIOUS_RANKING_DURATION, info);
            LoadWinners(info);


            GetRankingList(availableScoreRankingList, AVAILABLE, info);
            GetRankingList(cooldownScoreRankingList, COOLDOWN, info);
        }

        /// <summary>
        /// Replaces all lists and reads the fields in the exact order SaveObject writes them.
        /// </summary>
        internal void LoadObject(System.IO.BinaryReader reader)
        {
            this.availableScoreRankingList = new List<ScoreRanking>();
            this.cooldownScoreRankingList = new List<ScoreRanking>();
            this.winnersList = new List<Pair<int, int>>();

            DaysLeft = reader.ReadInt32();
            DaysToShowPopup = reader.ReadInt32();
            CurrentRanking = LoadRanking(reader);
            PreviousRanking = LoadRanking(reader);
            LoadWinners(reader);


            GetRankingList(availableScoreRankingList, reader);
            GetRankingList(cooldownScoreRankingList, reader);
        }



        /// <summary>
        /// The current ranking's id and duration are stored only behind its active flag; the
        /// winners are written inside SavePreviousRanking.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(DAYS_LEFT, DaysLeft);
            info.AddValue(DAYS_TO_POPUP, DaysToShowPopup);
            
            var isActive = CurrentRanking != null; 
            
            info.AddValue(IS_RANKING_ACTIVE, isActive);
            if(isActive)
            {
                info.AddValue(CURRENT_RANKING, CurrentRanking.UniqueId);
                info.AddValue(RANKING_DURATION, CurrentRanking.Duration);
            }
            
            SavePreviousRanking(info);

            SaveList(AVAILABLE, AvailableScoreRankingList, info);
            SaveList(COOLDOWN, CooldownScoreRankingList, info);
        }

        internal void SaveObject(System.IO.BinaryWriter writer)
        {
            writer.Write(DaysLeft);
            writer.Write(DaysToShowPopup);

            var isActive = CurrentRanking != null;

            writer.Write(isActive);
            if (isActive)
            {
                writer.Write(CurrentRanking.UniqueId);
                writer.Write(CurrentRanking.Duration);
            }

            SavePreviousRanking(writer);

            SaveList(AvailableScoreRankingList, writer);
            SaveList(CooldownScoreRankingList, writer);
        }

        /// <summary>
        /// In the stream, winners follow the previous ranking's data and appear only when it was
        /// active, so this must run right after PreviousRanking is read.
        /// </summary>
        private void LoadWinners(System.IO.BinaryReader reader)
        {
            if (PreviousRanking == null)
                return;
            
            int winnerCount = reader.ReadInt32();
            for (int i = 0; i < winnerCount; i++)
            {
                string currentIndex = i.ToString();
                int id = reader.ReadInt32();
                int rank = reader.ReadInt32();
                
                Pair<int, int> pair = new Pair<int, int> ();
                pair.Key = id;
                pair.Value = rank;
                WinnersList.Add(pair);
            }
        }

        private void LoadWinners(SerializationInfo info)
        {
            if (PreviousRanking == null)
                return;
                
            int winnerCount = info.GetInt32(WINNERS_COUNT);
            for (int i = 0; i < winnerCount; i++)
            {
                string currentIndex = i.ToString();
                int id = info.GetInt32(string.Format(WINNER_ID, currentIndex));
                int rank = info.GetInt32(string.Format(WINNER_RANK, currentIndex));
                
                Pair<int, int> pair = new Pair<int, int> ();
                pair.Key = id;
                pair.Value = rank;
                WinnersList.Add(pair);
            }
        }

        /// <summary>
        /// Builds a placeholder holding only UniqueId and Duration; the manager later swaps it for
        /// the configured ranking with the same id.
        /// </summary>
        private ScoreRanking LoadRanking(string isRankingActive, string rankingName, string durationString, SerializationInfo info)
        {
            bool isActive = info.GetBoolean(isRankingActive);
            if (isActive)
            {
                ScoreRanking previousScoreRanking = new ScoreRanking();
                previousScoreRanking.UniqueId = info.GetString(rankingName);
                previousScoreRanking.Duration = info.GetInt32(durationString);
                return previousScoreRanking;
            }
            return null;
        }

        private ScoreRanking LoadRanking(System.IO.BinaryReader reader)
        {
            bool isActive = reader.ReadBoolean();
            if (isActive)
            {
                ScoreRanking previousScoreRanking = new ScoreRanking();
                previousScoreRanking.UniqueId = reader.ReadString();
                previousScoreRanking.Duration = reader.ReadInt32();
                return previousScoreRanking;
            }
            return null;
        }

        private void SavePreviousRanking(SerializationInfo info)
        {
            var isActive = PreviousRanking != null;
            info.AddValue(IS_PREVIOUS_ACTIVE, isActive);
            if(isActive)
            {
                info.AddValue(PREVIOUS_RANKING, PreviousRanking.UniqueId);
                info.AddValue(PREVIOUS_RANKING_DURATION, PreviousRanking.Duration);

                SaveRewardsReceivers(PreviousRanking, info);
            }
        }

        private void SavePreviousRanking(System.IO.BinaryWriter writer)
        {
            var isActive = PreviousRanking != null;
            writer.Write(isActive);
            if (isActive)
            {
                writer.Write(PreviousRanking.UniqueId);
                writer.Write(PreviousRanking.Duration);

                SaveRewardsReceivers(PreviousRanking, writer);
            }
        }

        private void SaveRewardsReceivers(ScoreRanking ranking, System.IO.BinaryWriter writer)
        {
            var winnersDictionary = ranking.WinnersDictionary;

            var winnersList = new List<GlobalPlayer>(winnersDictionary.Keys);
            int winnerCount = winnersList.Count;
            writer.Write(winnerCount);

            for (int i = 0; i < winnerCount; i++)
            {
                var player = winnersList[i];
                var rewards = winnersDictionary[player];

                int rank = rewards.Rank;

                string currentIndex = i.ToString();
                writer.Write(player.ID);
                writer.Write(rank);
            }
        }

        /// <summary>
        /// Uses the loop index in both keys, so the ID and rank of winner i share the same suffix.
        /// </summary>
        private void SaveRewardsReceivers(ScoreRanking ranking, SerializationInfo info)
        {
            var winnersDictionary = ranking.WinnersDictionary;

            var winnersList = new List<GlobalPlayer>(winnersDictionary.Keys);
            var winnerCount = winnersList.Count;
            info.AddValue(WINNERS_COUNT, winnerCount);

            for (int i = 0; i < winnerCount; i++)
            {
                var player = winnersList[i];
                var rewards = winnersDictionary[player];

                int rank = rewards.Rank;

                string currentIndex = i.ToString();
                info.AddValue(string.Format(WINNER_ID, currentIndex), player.ID);
                info.AddValue(string.Format(WINNER_RANK, currentIndex), rank);
            }
        }

        /// <summary>
        /// Stores the count under a list-named key, for example AVAILABLE_SCORE_RANKING_COUNT, then
        /// one UniqueId per index.
        /// </summary>
        private void SaveList(string listName, List<ScoreRanking> rankingList, SerializationInfo info)
        {
            int rankingCount = rankingList.Count;
            info.AddValue(string.Format(RANKING_COUNT, listName), rankingCount);
            for (int i = 0; i < rankingCount; i++)
            {
                info.AddValue(string.Format(SCORE_RANKING, listName, i.ToString()), rankingList[i].UniqueId);
            }
        }

        private void SaveList(List<ScoreRanking> rankingList, System.IO.BinaryWriter writer)
        {
            int rankingCount = rankingList.Count;
            writer.Write(rankingCount);
            for (int i = 0; i < rankingCount; i++)
            {
                writer.Write(rankingList[i].UniqueId);
            }
        }

        /// <summary>
        /// Reads back what SaveList wrote; each entry becomes a placeholder that carries only its
        /// UniqueId.
        /// </summary>
        private void GetRankingList(List<ScoreRanking> list, string listName, SerializationInfo info)
        {
            int rankingCount = info.GetInt32(string.Format(RANKING_COUNT, listName));
            for (int i = 0; i < rankingCount; i++)
            {
                string id = info.GetString(string.Format(SCORE_RANKING, listName, i.ToString()));
                ScoreRanking ranking = new ScoreRanking();
                ranking.UniqueId = id;
                list.Add(ranking);
            }
        }

        /// <summary>
        /// Binary counterpart of the keyed reader: a count followed by that many id strings.
        /// </summary>
        private void GetRankingList(List<ScoreRanking> list, System.IO.BinaryReader reader)
        {
            int rankingCount = reader.ReadInt32();
            for (int i = 0; i < rankingCount; i++)
            {
                string id = reader.ReadString();
                ScoreRanking ranking = new ScoreRanking();
                ranking.UniqueId = id;
                list.Add(ranking);
            }
        }
    }
}
