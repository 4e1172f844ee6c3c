/*
 * Keeps one RelationMod for each unordered pair of players in a dictionary keyed by the two player
 * IDs, and fills in the modifiers stored on it. Create builds every pair, does a full recompute,
 * then applies the scenario's historical values and land connections. After Start registers it
 * with the global timer, each Tick refreshes a slice of pairs: the NGO "with all" modifier and
 * membership in the critical relations dictionary. The other modifiers change only on a full
 * update or through the UpdateRelationsAfterChange calls, which rerun a single check for every
 * pair that includes one player. Casus belli, friend and enemy tests, non-aggression pact odds and
 * cooldown, and binary or formatter-based saving are also handled here.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class RelationManager : MonoBehaviour, iSaver, ITick
{
    #region Enums
    static readonly int DaysInMonth = 30;
    static TimerLoop.Type timerLoopType = TimerLoop.Type.RelationUpdate;

    public enum EnemyFriend
    {
        Neutral,
        Friend,
        Enemy
    };
    #endregion

    #region Constants
    /// <summary>
    /// MIN_RELATION and MAX_RELATION also bound the non-aggression pact probability and its random
    /// roll, so that probability is read on a 0 to 100 scale.
    /// </summary>
    public const float MIN_RELATION = 0.0f;
    public const float MAX_RELATION = 100.0f;
    public const float BASE_RELATION = 50.0f;
    #endregion

    #region Public Properties
    /// <summary>
    /// AddNewPlayer sets this flag, the next Tick sees it and recomputes land connections, and
    /// UpdateLandConnections clears it again.
    /// </summary>
    public bool UpdateLandBorders { get; set; }
    
    public int WarmongerForProvinceLiberation
    {
        get { return warmongerForProvinceLiberation; }
    }

    public int PlayersNr
    {
        get { return playersNr; }
    }
       
    public int DayWhenPactWillBeAvailable
    {
        get { return dayWhenPactWillBeAvailable; }
    }

    public AnimationCurve CriticalRelationsEventProbability
    {
        get { return criticalRelationsEventProbability; }
    }

    public int CooldownBetweenPairEvent
    {
        get{ return cooldownBetweenPairEvent; }
    }

    #region Public Editor
    public List<PropertyCondition> CriticalRelationsConditions
    {
        get { return criticalRelationsConditions; }
        set { criticalRelationsConditions = value; }
    }

    public WorldEventOption CriticalRelationsOption
    {
        get { return criticalRelationsOption; }
        set { criticalRelationsOption = value; }
    }

    public WorldEvent CriticalRelationsEvent
    {
        get { return criticalRelationsEvent; }
        set { criticalRelationsEvent = value; }
    }
    #endregion Public Editor
    #endregion Public Properties

    #region Private Fields
    /// <summary>
    /// Player count cached by Create and AddNewPlayer. The loops use the indexes 0..playersNr-1
    /// directly as player IDs.
    /// </summary>
    private int playersNr;
    /// <summary>
    /// One entry per unordered player pair, stored under the key from HashReturn, so (a,b) and
    /// (b,a) share a RelationMod. Self pairs are never stored.
    /// </summary>
    private Dictionary<int, RelationMod> relations = new Dictionary<int, RelationMod>();
    public bool debugShowUnhappyBelowZero;    
    public float sameCulture;
    public float sameCivilization;
    public float haveRequestToCoreProvince;
    public float provinceUnheappyCulture;
    public float provinceUnheappyCivilization;
    public float joinLeaveBlockRelationsLeader;
    public float joinLeaveBlockRelationsMember;
    public float inWarRelation;
    public float alianceInWarRelation;
    public float enemyRelationLevel;
    public float friendRelationLevlel;
    public float enemyOfMyEnemyFirenOfMyFriend;
    public float enemyOfMyFriend;
    public float betweenBlockLeaders;
    public float betweenStockExchangeOwners;
    public float toCountryWhoLiberate;
    public float toCountryFromWitchWasLiberated;
    public int hightMilitarismLevel = 15;
    public float hightMilitarismRelationMod = 0.1f;    
    public int updateLandConnectionsInterval = 30;
    [SerializeField]    int warmongerForProvinceLiberation = -1;          
    /// <summary>
    /// Used to size the slice handled per Tick. Rows per tick = ceil(relationsUpdatePerTick /
    /// playersNr), so 1 with 10 players gives one row per tick.
    /// </summary>
    [SerializeField]   int relationsUpdatePerTick = 1;
    /// <summary>
    /// Scaled by MAX_RELATION in CheckBadBoyRelation, so combined warmonger modifiers with
    /// magnitude under 100 * 0.001 = 0.1 are dropped to zero.
    /// </summary>
    float minimumBadBoyRelation = 0.001f;
    /// <summary>
    /// Round-robin cursors for the partial update. currCountryUpdate is the row (first player
    /// index) and currRelationUpdate counts pair visits within that row. Clear resets both to zero.
    /// </summary>
    int currCountryUpdate;
    int currRelationUpdate;

    [SerializeField] float nonAggressionPactPlayerWarmongerFactor = 1.0f;
    [Space(10)]
    [Header("Non Aggression Pact")]
    [SerializeField] AnimationCurve armyPowerProportionNonAggressionPactProbability;
    [SerializeField] AnimationCurve relationNonAggressionPactProbability;
    [SerializeField] AnimationCurve playerWarmongerNonAggressionPactProbability;

    RelationManagerDefinition serializedDefinition;
    /// <summary>
    /// Compared with the timer's CurrTime in CanPact. EvaluateNonAggressionPactSuccess sets it, and
    /// it is saved and restored through the definition object.
    /// </summary>
    int dayWhenPactWillBeAvailable;                             // In Days
    RelationManagerCiritical criticalRelationManager;
    #endregion Private Fields

    #region Critical Relations
    [Header("Critical relations settings")]    
	[SerializeField] [Tooltip("If relations between players are lower or equal this value, both players will be tested by condition")]
	float criticalRelationsLimit = -1.0f;
    [Tooltip("X - relations (0 - 100), Y - Probability (0 - 1)")]
    [SerializeField] AnimationCurve criticalRelationsEventProbability = new AnimationCurve();
    [SerializeField] int cooldownBetweenPairEvent = 1500;
    [SerializeField] public List<string> debugCriticalRelationsList = new List<string>();
    [SerializeField] [HideInInspector] List<PropertyCondition> criticalRelationsConditions = new List<PropertyCondition>();
    [SerializeField] [HideInInspector] WorldEventOption criticalRelationsOption = new WorldEventOption();
    [SerializeField] [HideInInspector] WorldEvent criticalRelationsEvent = new WorldEvent();
    #endregion

    #region FockedByDebug
    [SerializeField] public bool showCriticalRelationsDebug;
    #endregion    

    #region Unity Engine
    void Awake()
    {
        serializedDefinition = new RelationManagerDefinition();
    }

    void Start()
    {
        // Made here, not in Awake: it registers with the day loop, which the timer builds in its own Awake.
        criticalRelationManager = new RelationManagerCiritical(this);
        // Without this registration Tick is never called. OnDestroy releases it with the same loop
        // type.
        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);

        // The options are cleared first, then filled with the configured option and a copy made by
        // GetCopyWithReferences.
        CriticalRelationsEvent.options.Clear();
        CriticalRelationsEvent.AddOption(CriticalRelationsOption);
        CriticalRelationsEvent.AddOption(CriticalRelationsOption.GetCopyWithReferences());

        // Raises checkingDuration to at least 2. A configured 0 or 1 becomes 2, while 5 stays 5.
        CriticalRelationsEvent.checkingDuration = Mathf.Max(2, CriticalRelationsEvent.checkingDuration);
        CriticalRelationsEvent.LoadLocalization();
    }

    void OnDestroy()
    {
        GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, timerLoopType);
    }

    void Update()
    {

    }

	#region ITick
	/// <summary>
	/// Runs only the light partial update: the NGO modifier and critical relations for the current
	/// slice of pairs. Land connections are recomputed for all pairs when a new player set the flag
	/// or the timer reports the configured interval.
	/// </summary>
	public void Tick()
	{
        UpdateRelation(false);
        // Land connections are refreshed when borders changed, and every interval of days.
        if (UpdateLandBorders || GlobalManager.Instance.timer.IsIntervalueHit(updateLandConnectionsInterval))
        {
            UpdateLandConnections();
        }
	}
	#endregion
    #endregion
    
    #region ILoader
    public void StartNew()
    {
        Create();
    }

    /// <summary>
    /// Removes every pair and rewinds the round-robin cursors, so the next partial update starts
    /// again at row 0.
    /// </summary>
    public void Clear()
    {
        relations.Clear();
        currCountryUpdate = 0;
        currRelationUpdate = 0;
    }

    /// <summary>
    /// Rebuilds every pair from the current player list through Create after wiping the old ones.
    /// </summary>
    public void ClearScenario()
    {
        Clear();
        Create();
    }
    #endregion

    #region Public
    /// <summary>
    /// Should be called when Relation must be updated over all player
    /// </summary>
    public void AddNewPlayer(GlobalPlayer player)
    {
        // playersNr is refreshed from the full list, which is expected to already contain the new
        // player. Pairing the player with itself is skipped inside AddPlayersRelation, and pairs
        // that already exist are not recreated. Passing true runs SetupStartRelation on each new
        // pair right away.
        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        playersNr = players.Count;
        for (int i = 0; i < playersNr; i++)
        {
            GlobalPlayer secondPlayer = players[i];
            AddPlayersRelation(player, secondPlayer, true);
        }
        // The new player's borders are not yet in any pair's IsConnectedByLand, so the next Tick
        // recomputes all land connections.
        UpdateLandBorders = true;
    }

    public void UpdateRelationsAfterChangeCulture(GlobalPlayer player)
    {        
        UpdateRelationsAfterEvent(player, SetupStartRelation);
    }

    public void UpdateRelationsAfterChangeCoreProvince(GlobalPlayer player)
    {
        UpdateRelationsAfterEvent(player, SetupStartRelation);
    }

    public void UpdateRelationsAfterChangeMilitarism(GlobalPlayer player)
    {
        UpdateRelationsAfterEvent(player, CheckMilitarismRelation);
    }

    public void UpdateRelationsAfterChangePoliticSystem(GlobalPlayer player)
    {
        UpdateRelationsAfterEvent(player, CheckDemocracyWithOtherSystemsRelation);
    }

    public void UpdateRelationsAfterChangeBlockLeader(GlobalPlayer player)
    {
        UpdateRelationsAfterEvent(player, CheckBlockLeadersRelation);
    }

    public void UpdateRelationsAfterChangeStockExchange(GlobalPlayer player)
    {
        UpdateRelationsAfterEvent(player, CheckStockExchangeRelations);
    }

    public void UpdateRelationsAfterChangeWarmonger(GlobalPlayer player)
    {
        UpdateRelationsAfterEvent(player, CheckBadBoyRelation);
    }

    /// <summary>
    /// A null player is ignored. For every other ID in 0..playersNr-1 it looks up the stored pair
    /// and runs the given check on it, skipping missing pairs or pairs with a missing side.
    /// </summary>
    public void UpdateRelationsAfterEvent(GlobalPlayer player, System.Action<GlobalPlayer, GlobalPlayer, RelationMod> action)
    {
        if (player == null) return;

        int playerId = player.ID;        
        for (int i = 0; i < playersNr; i++)
        {
            if (i != playerId)
            {
                RelationMod mod = GetRelationClass(i, playerId);
                if (mod == null)
                {
                    continue;
                }
                
                GlobalPlayer firstPlayer = mod.FirstPlayer;
                GlobalPlayer secondPlayer = mod.SecondPlayer;
                if(firstPlayer != null && secondPlayer != null)
                {
                    GlobalPlayer otherPlayer = firstPlayer == player ? secondPlayer : firstPlayer;
                    // The check receives the players in the order the RelationMod stores them, not
                    // with the changed player first. This is harmless because every check passed
                    // in reads both players symmetrically.
                    action(firstPlayer, secondPlayer, mod);
                }
            }
        }
    }

    public void GetPlayersWithCasusBelli(GlobalPlayer player, List<GlobalPlayer> casusBelliPlayers)
    {
        // The output list is cleared and refilled, so callers can reuse one list. The player
        // itself is never added.
        casusBelliPlayers.Clear();

        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        Country playerCountry = player.Country;
        for (int i = 0; i < players.Count; i++)
        {            
            GlobalPlayer otherPlayer = players[i];
            if (otherPlayer != player && CheckCasusBelli(player, otherPlayer))
            {
                casusBelliPlayers.Add(otherPlayer);
            }
        }
    }

    public bool CheckCasusBelli(GlobalPlayer initiatorPlayer, GlobalPlayer otherPlayer)
    {
        // Returns true as soon as any province owned by otherPlayer is a core province of the
        // initiator's country. Example: if the other player holds province 12 and 12 is in the
        // initiator's core, the result is true. Null or unresolved province entries are skipped,
        // and a player with no provinces gives false.
        if (initiatorPlayer == null || otherPlayer == null) return false;

        bool containCore = false;
        Country initiatorCountry = initiatorPlayer.Country;
        for (int j = 0; j < otherPlayer.Provinces.Count; j++)
        {
            PlayerProvince currOtherCountryProv = otherPlayer.Provinces[j];
            if (currOtherCountryProv == null || currOtherCountryProv.Prov == null)
            {
                continue;
            }

            bool tmpContain = initiatorCountry.ProvinceInCountryCore(currOtherCountryProv.Prov.id);
            if (tmpContain)
            {
                containCore = true;
                break;
            }
        }
        return containCore;
    }
    public bool IsFriend(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer)
    {
        // Both tests are strict and both players must be non-null. Comparing a player with itself
        // reads MAX_RELATION through GetRelation, so IsFriend is true for self whenever
        // friendRelationLevlel is below 100.
        return GetRelation(firstPlayer.ID, secondPlayer.ID) > friendRelationLevlel;
    }

    public bool IsEnemy(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer)
    {
        return GetRelation(firstPlayer.ID, secondPlayer.ID) < enemyRelationLevel;
    }

    public float GetPlayerRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer)
    {
        if (firstPlayer == null || secondPlayer == null)
        {
            // A null side gives 0, the same value GetRelation returns when a pair is not stored.
            return 0;
        }

        return GetRelation(firstPlayer.ID, secondPlayer.ID);
    }

    public string GetPlayerRelationString(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer)
    {
        if (firstPlayer != secondPlayer)
        {
            // Formatted with no decimals, so a relation of 57.6 is shown as "58".
            return GetPlayerRelation(firstPlayer, secondPlayer).ToString("F0");
        }
        else
        {
            // Relation with oneself is shown as an empty string instead of MAX_RELATION.
            return string.Empty;
        }
    }

    /// <summary>
    /// Add relation between two players
    /// </summary>
    public void AddPlayerRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, float value)
    {
        if (firstPlayer == null || secondPlayer == null)
        {
            return;
        }
        RelationMod mod = GetRelationClass(firstPlayer.ID, secondPlayer.ID);
        if (mod != null)
        {
            // Accumulates into the dynamic part: two calls with +5 and -2 leave RelationDyn 3
            // higher. Unknown pairs and null players are ignored.
            mod.RelationDyn += value;
        }
    }

    /// <summary>
    /// Add block relation between two players
    /// </summary>
    public void AddPlayerBlockRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, float value, bool isDynamic = false)
    {
        if (firstPlayer == null || secondPlayer == null)
        {
            return;
        }
        RelationMod mod = GetRelationClass(firstPlayer.ID, secondPlayer.ID);
        if (mod != null)
        {
            // The dynamic block value accumulates across calls, while the static value is
            // overwritten. Two static calls with 10 then 4 leave RelationBlock at 4.
            if (isDynamic)
            {
                mod.RelationBlockDynamic += value;
            }
            else
            {
                mod.RelationBlock = value;
            }
        }
    }
    public void ClearSpyBlockRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer)
    {
        if (firstPlayer == null || secondPlayer == null)
        {
            return;
        }
        RelationMod mod = GetRelationClass(firstPlayer.ID, secondPlayer.ID);
        if (mod != null)
        {
            // Resets only the spy part of the block relation. Other block values stay as they are.
            mod.BlockSpyOperation = 0.0f;
        }
    }

    public void AddPlayerSpyBlockRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, float value)
    {
        if (firstPlayer == null || secondPlayer == null)
        {
            return;
        }
        RelationMod mod = GetRelationClass(firstPlayer.ID, secondPlayer.ID);
        if (mod != null)
        {
            // Spy values add up until ClearSpyBlockRelation sets them back to zero.
            mod.BlockSpyOperation += value;
        }
    }
    #endregion

    #region Private 
    /// <summary>
    /// Get relaion by players ID in relation between First and Second player
    /// </summary>
    float GetRelation(int firstPLayerId, int secondPlayerId)
    {
        // The same ID on both sides always counts as the highest relation, because no self pair is
        // stored.
        if (firstPLayerId == secondPlayerId)
        {
            return MAX_RELATION;
        }

        RelationMod mod = GetRelationClass(firstPLayerId, secondPlayerId);
        if (mod != null)
        {
            return GetRelationClass(firstPLayerId, secondPlayerId).Relation;
        }
        // A pair that was never created reads as 0, the same value as MIN_RELATION.
        return 0;
    }
    #endregion

    #region Get/Set Relation 
    /// <summary>
    /// Orders the IDs so the key does not depend on argument order: (7,3) and (3,7) both give
    /// 3*1000+7 = 3007. The keys stay distinct only while IDs are below 1000.
    /// </summary>
    int HashReturn(int firstPlayerId, int secondPlayerId)
    {
        return Mathf.Min(firstPlayerId, secondPlayerId) * 1000 + Mathf.Max(firstPlayerId, secondPlayerId);
    }

    public RelationMod GetRelationClass(int firstPlayer, int secondPlayer)
    {
        // Returns null for a self pair or for a key that is not in the dictionary. TryGetValue
        // leaves mod null on a miss.
        if (firstPlayer == secondPlayer)
        {
            return null;
        }
        int hash = HashReturn(firstPlayer, secondPlayer);
		RelationMod mod = null;
		relations.TryGetValue (hash, out mod);
        return mod;
    }
    #endregion

    #region Relations Update
    /// <summary>
    /// With updateAll every pair gets the full recompute. Otherwise only the rows from the cursors
    /// onward get the light update, and the cursors move on for the next call.
    /// </summary>
    public void UpdateRelation(bool updateAll = true)
    {
        var playersNrF = playersNr;
        // Detect how many countries must be checked between together
        int playerUpdateStep = Mathf.CeilToInt((float)relationsUpdatePerTick / playersNr);

        int firstStart, firstEnd, secondStart, secondEnd;
        if (updateAll)
        {
            firstStart = 0;
            firstEnd = playersNr;
            secondStart = 0;
            secondEnd = playersNr;
        }
        else
        {
            // Trick to detect min and max for loops
            if (currRelationUpdate >= playersNr)
            {
                currCountryUpdate++;
                currRelationUpdate = 0;
            }

            secondStart = currRelationUpdate;
            secondEnd = Mathf.Min(secondStart + Mathf.Min(relationsUpdatePerTick, playersNrF), playersNrF);

            // After the last row the row cursor wraps to 0, so partial updates cycle through all
            // pairs over many ticks.
            if (currCountryUpdate >= playersNrF)
            {
                currCountryUpdate = 0;
            }

            firstStart = currCountryUpdate;
            firstEnd = Mathf.Min(firstStart + playerUpdateStep, playersNrF);
        }
        for (int i = firstStart; i < firstEnd; i++)
        {
            // Avoid duplicit relations. Begin rel loop with country which is after player which is updated
            for (int j = i; j < playersNr; j++)
            {                
                if (i != j)
                {
                    // Loop indexes serve as player IDs here. Because j starts at i and the key is
                    // order-free, each unordered pair is reached once per row sweep.
                    RelationMod mod = GetRelationClass(i, j);
                    if (mod != null)
                    {                        
                        GlobalPlayer firstPlayerInRelation = mod.FirstPlayer;
                        GlobalPlayer secondPlayerInRelation = mod.SecondPlayer;
                        if (firstPlayerInRelation != null && secondPlayerInRelation != null)
                        {
                            // Forwards updateAll, so a partial call skips the full set of checks
                            // and refreshes only the NGO modifier and critical relations.
                            UpdateRelatioBetweenCountries(mod, firstPlayerInRelation, secondPlayerInRelation, updateAll);
                        }
                    }

                }
                // Counts every visited j, including the diagonal. Starting from zero with 4
                // players, row 0 visits j = 0..3 and the counter reaches 4.
                currRelationUpdate++;
            }
            // When the counter reaches the player count, the row cursor moves on and the counter
            // restarts. In the 4-player case above, row 0 ends with the cursor on row 1 and the
            // counter at 0.
            if (currRelationUpdate >= playersNrF)
            {
                currCountryUpdate++;
                currRelationUpdate = 0;
            }
            secondStart = currRelationUpdate;
            secondEnd = Mathf.Min(secondStart + Mathf.Min(relationsUpdatePerTick, playersNrF), playersNrF);
            
            if (currRelationUpdate >= secondEnd)
            {
                break;
            }
            // A full update rewinds the counter after each row, so the partial cursor does not
            // decide where the next row stops.
            if (updateAll)
            {
                currRelationUpdate = 0;
            }
        }
    }

    public void UpdateLandConnections()
    {
        // Rechecks every stored pair against the current block membership and province adjacency.
        // It is O(players²) times the cost of CheckLandConnection.
        for (int i = 0; i < playersNr; i++)
        {
            // Avoid duplicit relations. Begin rel loop with country which is after player which is updated
            for (int j = i; j < playersNr; j++)
            {
                if (i != j)
                {
                    RelationMod mod = GetRelationClass(i, j);
                    if (mod == null)
                    {
                        continue;
                    }
                    GlobalPlayer firstPlayerInRelation = mod.FirstPlayer;
                    GlobalPlayer secondPlayerInRelation = mod.SecondPlayer;
                    if (firstPlayerInRelation != null && secondPlayerInRelation != null)
                    {
                        mod.IsConnectedByLand = CheckLandConnection(firstPlayerInRelation, secondPlayerInRelation);
                    }
                }
            }
        }

        // Cleared after the full pass, so Tick does not rerun this until a new player arrives or
        // the interval is hit again.
        UpdateLandBorders = false;
    }

    void Create()
    {
        // Every ordered (i,j) is offered, but AddPlayersRelation skips self pairs and the reverse
        // duplicates. With n players this leaves n(n-1)/2 entries.
        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        playersNr = players.Count;
        for (int i = 0; i < playersNr; i++)
        {
            for (int j = 0; j < playersNr; j++)
            {
                GlobalPlayer firstPlayer = players[i];
                GlobalPlayer secondPlayer = players[j];
                AddPlayersRelation(firstPlayer, secondPlayer, false);
            }
        }
        // Order matters: the full update computes the modifiers (including start relations, which
        // the false flag above skipped), then the historical values are applied, and last the land
        // connections, which also clear UpdateLandBorders.
        UpdateRelation(true);
        SetupHistoricalScenarioRelation();
        UpdateLandConnections();
    }

    void AddPlayersRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, bool newPlayer)
    {
        int hash = HashReturn(firstPlayer.ID, secondPlayer.ID);
        // Existing keys are left untouched, so calling this again for a known pair keeps its
        // stored modifiers.
        if (firstPlayer != secondPlayer && !relations.ContainsKey(hash))
        {
            RelationMod m = new RelationMod(firstPlayer, secondPlayer);
            relations.Add(hash, m);
            if (newPlayer)
            {
                // Only new players get start relations here. During Create the full UpdateRelation
                // computes them instead.
                SetupStartRelation(firstPlayer, secondPlayer, m);
            }
        }
    }

    void SetupHistoricalScenarioRelation()
    {
        CountriesProvider provider = GlobalManager.Instance.Countries;
        var scenario = GlobalManager.Instance.Scenario;
        var firstCountries = scenario.countriesForHistoricalRelation;
        for (int i = 0; i < firstCountries.Count; i++)
        {
            // Countries are resolved to players by country ID, and an entry whose country has no
            // player is skipped below.
            GlobalPlayer firstCountry = provider.GetPlayerFromCountryId(firstCountries[i].firstCountry);
            GlobalPlayer secondCountry = provider.GetPlayerFromCountryId(firstCountries[i].secondCountry);
            float currRelation = 0.0f;
            if (firstCountries[i].relationType == Scenario.HistoricRelationType.Friend)
            {
                currRelation = scenario.defaultHistoricFriendRelation;
            }
            else
            {
                currRelation = scenario.defaultHistoricEnemyRelation;
            }

            // A custom value replaces the scenario's default friend or enemy value. A relation
            // type other than Friend falls back to the enemy default.
            if (firstCountries[i].overrideRelation)
            {
                currRelation = firstCountries[i].cutomRelation;
            }

            if (firstCountry != null && secondCountry != null
                && firstCountry != secondCountry)
            {
                // Sets the historic modifier directly, so reapplying the scenario (as
                // LoadValuesFromDefinition does) overwrites any earlier value.
                RelationMod mod = GetRelationClass(firstCountry.ID, secondCountry.ID);
                mod.HistoricEnemyFriend = currRelation;
            }
        }
    }

    void SetupStartRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, RelationMod relationModifier)
    {
        if(firstPlayer == null || secondPlayer == null || relationModifier == null)
        {
            return;
        }

        float relationValue = RelationManager.BASE_RELATION;

        // These three modifiers are rebuilt from zero on each call, so repeated recomputes do not
        // stack.
        relationModifier.SameCultureMod = 0;
        relationModifier.SameCivilMod = 0;
        relationModifier.CoreToProvinceMod = 0;
		bool hasCommonCivilization			= false;
		bool hasCommonCulture				= false;
		for(int i = 0; i < firstPlayer.Country.CurrentCultures.Count; i++)
		{			
			if(NullCheck.IsNull(firstPlayer.Country.CurrentCultures[i], string.Format("Could not add relations. Culture in {0} is Null", firstPlayer.Country.interialName)))
			{         
				continue;
			}		
			// The culture bonus is added at most once, the first time the second country has any
			// of the first country's current cultures.
			if(hasCommonCulture == false) {
				if( secondPlayer.Country.CultureInCountry(firstPlayer.Country.CurrentCultures[i])) {
					relationValue			+= sameCulture;
					relationModifier.SameCultureMod	+= sameCulture;
					hasCommonCulture = true;
			    }
			}
			// The civilization bonus is likewise added at most once, taken from the civilization
			// of any of the first country's cultures.
			if(hasCommonCivilization == false) {
				if( secondPlayer.Country.CivilizationInCountry(firstPlayer.Country.CurrentCultures[i].CurrentCivilization)) {
					relationValue			+= sameCivilization;
					relationModifier.SameCivilMod	+= sameCivilization;
					hasCommonCivilization = true;
			    }
			}
			// Once both bonuses are found, the remaining cultures cannot change anything, so the
			// loop stops.
			if(hasCommonCivilization && hasCommonCulture)
				break;
		}           

        // Core claims add up per province in both directions. Example: with
        // haveRequestToCoreProvince = -5, two of the first player's provinces in the second's core
        // plus one the other way give CoreToProvinceMod = -15.
        for (int i = 0; i < firstPlayer.Provinces.Count; i++)
        {
            var provID = firstPlayer.Provinces[i];
            if (provID != null
                && secondPlayer.Country.ProvinceInCountryCore(provID.Prov.id))
            {
                relationValue += haveRequestToCoreProvince;
                relationModifier.CoreToProvinceMod += haveRequestToCoreProvince;
            }
        }

        for (int i = 0; i < secondPlayer.Provinces.Count; i++)
        {
            var provID = secondPlayer.Provinces[i];
            if (provID != null
                && firstPlayer.Country.ProvinceInCountryCore(provID.Prov.id))
            {
                relationValue += haveRequestToCoreProvince;
                relationModifier.CoreToProvinceMod += haveRequestToCoreProvince;
            }
        }
    }
    #endregion

    #region Serialization/Deserialization
    public void SaveState(BinaryWriter bw)
    {
        // Format: the pair count, then for each pair the two player IDs followed by the
        // RelationMod's own data. LoadState reads the same layout.
        bw.Write(relations.Count);
        foreach (KeyValuePair<int, RelationMod> item in relations)
        {
            bw.Write(item.Value.FirstPlayerID);
            bw.Write(item.Value.SecondPlayerID);
            int hash =  HashReturn(item.Value.FirstPlayerID, item.Value.SecondPlayerID);
            item.Value.SaveState(bw);
        }
    }

    public void LoadState(BinaryReader br)
    {
        // Each pair is rebuilt from its two IDs resolved through the player list, then its own
        // data is read. The players must therefore exist before loading.
        int nr = br.ReadInt32();
        for (int i = 0; i < nr; i++)
        {
            int firstPlayerId = br.ReadInt32();
            int secondPlayerId = br.ReadInt32();
            GlobalPlayer firstPlayer = GlobalManager.Instance.Countries.GetPlayerFromId(firstPlayerId);
            GlobalPlayer secondPlayer = GlobalManager.Instance.Countries.GetPlayerFromId(secondPlayerId);
            RelationMod newP = new RelationMod(firstPlayer, secondPlayer);
            newP.LoadState(br);
            int hash = HashReturn(newP.FirstPlayerID, newP.SecondPlayerID);
            // Dictionary.Add throws on a key that is already present, so relations must be emptied
            // (for example by Clear) before LoadState.
            relations.Add(hash, newP);
        }
    }
    #endregion

    #region Update Relation Helpers
    public void UpdateRelatioBetweenCountries(RelationMod relationModifier, GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, bool checkAllRelations)
    {
        // A full recompute rebuilds every static modifier from current player state. Each check
        // assigns its own field rather than adding, so running this twice gives the same values.
        if (checkAllRelations)
        {
            SetupStartRelation(firstPlayer, secondPlayer, relationModifier);
            CheckDemocracyWithOtherSystemsRelation(firstPlayer, secondPlayer, relationModifier);
            CheckMilitarismRelation(firstPlayer, secondPlayer, relationModifier);
            CheckBlockLeadersRelation(firstPlayer, secondPlayer, relationModifier);
            CheckStockExchangeRelations(firstPlayer, secondPlayer, relationModifier);
            CheckBadBoyRelation(firstPlayer, secondPlayer, relationModifier);

            CheckLiberatorRelation(firstPlayer, secondPlayer, relationModifier);
        }
        // Runs on both full and partial updates. It is the only modifier the per-tick pass keeps
        // fresh.
        CheckRelationsWithAll(firstPlayer, secondPlayer, relationModifier);

        //Must be last
        UpdateCriticalRelations (firstPlayer, secondPlayer, relationModifier);        
    }

    void UpdateCriticalRelations(GlobalPlayer player, GlobalPlayer otherPlayer, RelationMod relationMod)
    {
        // Pairs involving a human player are never tracked here.
        if(player == otherPlayer || player.IsHumanPlayer || otherPlayer.IsHumanPlayer || relationMod == null)
        {
            return;
        }
        if(relationMod.FirstPlayer == null || relationMod.SecondPlayer == null)
        {
            return;
        }

        Dictionary<int, RelationMod> critRelations = criticalRelationManager.CriticalRelations;
        int tmpHash = HashReturn(player.ID, otherPlayer.ID);
        RelationMod tmpModifier;
        bool contains = critRelations.TryGetValue(tmpHash, out tmpModifier);
        // A pair is a candidate when its Relation is at or below the limit. Example: with the
        // default limit -1.0, a Relation of -1.0 qualifies and 0.0 does not.
        bool checkCriticalRelation = relationMod.Relation <= criticalRelationsLimit;
        bool addToCritical = false;
        if(checkCriticalRelation)
        {
            // The second player's conditions are evaluated only when the first player passes.
            bool isUnderLimit = CheckConditions(player);
            bool isOtherPlayerUnderLimit = false;
            if(isUnderLimit)
            { 
                isOtherPlayerUnderLimit = CheckConditions(otherPlayer);
            }
            addToCritical = isUnderLimit && isOtherPlayerUnderLimit;
        }
        // A pair with a player that no longer exists is never kept. If it was tracked, the removal
        // branch below drops it.
        if(player.NoneExist || otherPlayer.NoneExist)
        {
            addToCritical = false;
        }
        // Keeps the shared critical dictionary in step: a pair is added when it starts qualifying
        // and removed when it stops. Otherwise nothing changes.
        if(addToCritical && contains == false)
        {            
            critRelations.Add(tmpHash, relationMod);
        }
        else if(addToCritical == false && contains)
        {
            critRelations.Remove(tmpHash);
        }        
    }

    bool CheckConditions(GlobalPlayer player)
    {
        bool result = true;
        bool isFirst = true;
        if(player == null || player.NoneExist)
        {
            return false;
        }
        // Conditions are folded strictly left to right, with no precedence. AND conditions are
        // combined with &&, the first non-AND condition replaces the starting value, and later
        // non-AND conditions are combined with ||. Example: (OR false), (AND true), (OR true)
        // gives false, then false, then true. An empty list gives true.
        for(int i = 0; i < CriticalRelationsConditions.Count; i++)
        {
            bool conditionResult = CriticalRelationsConditions[i].CheckCondition(player);
            if(CriticalRelationsConditions[i].ConditionConjunction == PropertyCondition.Conjunction.AND)
            {
                result = result && conditionResult;
            }
            else if(isFirst)
            {
                result = conditionResult;
            }
            else
            {
                result = result || conditionResult;
            }
            isFirst = false;
        }
        return result;
    }



    /// <summary>
    /// Check land border or disconect by sea (for warmong reason when strateg must ask for permision to enter to province)
    /// </summary>
    public bool CheckLandConnection(GlobalPlayer firstPlayer, GlobalPlayer otherPlayer)
    {
        bool connectionByLand = false;
        var firstPlayerInBlock = firstPlayer.PlayersInBlock;
        var otherPlayerInBlock = otherPlayer.PlayersInBlock;

        // Compares every block member of one side with every block member of the other. The break
        // leaves only the inner loop, but the result cannot turn false once it is true. Empty
        // block lists give false.
        for (int j = 0; j < firstPlayerInBlock.Count; j++)
        {
            GlobalPlayer fPayerBlock = firstPlayerInBlock[j];

            for (int k = 0; k < otherPlayerInBlock.Count; k++)
            {
                GlobalPlayer oPayerBlock = otherPlayerInBlock[k];

                if (fPayerBlock.HasAdjacentProvinces(oPayerBlock))
                {
                    connectionByLand = true;
                    break;
                }
            }
        }

        return connectionByLand;
    }

    void CheckDemocracyWithOtherSystemsRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, RelationMod relationModifier)
    {
        // Each flag is true when either player has that system, so the pair is treated the same in
        // both orders.
        bool isFirstDemocry     = firstPlayer.CurrentPoliticalSystem == PoliticSystem.Type.Democracy || secondPlayer.CurrentPoliticalSystem == PoliticSystem.Type.Democracy;
        bool isFirstAutoritar   = firstPlayer.CurrentPoliticalSystem == PoliticSystem.Type.Autoritarism || secondPlayer.CurrentPoliticalSystem == PoliticSystem.Type.Autoritarism;
        bool isFirstTotalitar   = firstPlayer.CurrentPoliticalSystem == PoliticSystem.Type.Totalitarim || secondPlayer.CurrentPoliticalSystem == PoliticSystem.Type.Totalitarim;

        relationModifier.DemocracyToOtherMod = 0;

        // Democracy paired with authoritarianism takes the modifier from politicSystems[1], and
        // democracy paired with totalitarianism takes it from politicSystems[2]. Any other mix,
        // including two democracies, leaves 0.
        if (isFirstDemocry && isFirstAutoritar)
        {
            float value = GlobalManager.Instance.voting.politicSystems[1].democraciesRelationModifier;
            relationModifier.DemocracyToOtherMod = value;
        }
        else if (isFirstDemocry && isFirstTotalitar)
        {
            float value = GlobalManager.Instance.voting.politicSystems[2].democraciesRelationModifier;
            relationModifier.DemocracyToOtherMod = value;
        }
    }

    void CheckMilitarismRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, RelationMod relationModifer)
    {
        relationModifer.HightMilitarismMod = 0;
        // The threshold is strict and either player suffices. With the default level 15, a clamped
        // militarism of 15 does not trigger the modifier and 16 does.
        if (firstPlayer.Militarism.ParameterValueClamped > hightMilitarismLevel
            || secondPlayer.Militarism.ParameterValueClamped > hightMilitarismLevel)
        {
            relationModifer.HightMilitarismMod = hightMilitarismRelationMod;
        }
    }

    void CheckBadBoyRelation(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, RelationMod relationModifier)
    {
        relationModifier.HightBadBoyMod = 0;
        float firstPlayerMod = firstPlayer.BadBoy.GetRelationFormWarmonger(secondPlayer);
        float secondPlayerMod = secondPlayer.BadBoy.GetRelationFormWarmonger(firstPlayer);
        float finalResult = firstPlayerMod + secondPlayerMod;
        // Small combined values are dropped. Example: 0.05 + 0.03 = 0.08 is below 100 * 0.001 =
        // 0.1, so the modifier becomes 0.
        if (Mathf.Abs(finalResult) < RelationManager.MAX_RELATION * minimumBadBoyRelation)
        {
            finalResult = 0;
        }
        relationModifier.HightBadBoyMod = finalResult;
    }

    void CheckStockExchangeRelations(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, RelationMod relationModifier)
    {
        // The bonus applies only when both players have an open stock exchange. Otherwise the
        // modifier is reset to 0.
        bool stockExchange = firstPlayer.Economy.StockExchange.IsStockExchangeOpen && secondPlayer.Economy.StockExchange.IsStockExchangeOpen;
        relationModifier.StockExchangeMod = stockExchange ? betweenStockExchangeOwners : 0;
    }

    void CheckBlockLeadersRelation(GlobalPlayer firstPLayer, GlobalPlayer secondPlayer,
        RelationMod relationModifier)
    {
        relationModifier.BetweenBlockLeadersMod = 0;        
        // Both players must lead their own blocks and the blocks must differ. Two members of the
        // same block, or a leader and a plain member, get 0.
        if (firstPLayer.MemberOfBlock != null
            && secondPlayer.MemberOfBlock != null
            && (firstPLayer.MemberOfBlock != secondPlayer.MemberOfBlock)
            && firstPLayer.MemberOfBlock.IsPlayerLeader(firstPLayer)
            && secondPlayer.MemberOfBlock.IsPlayerLeader(secondPlayer))
        {
            relationModifier.BetweenBlockLeadersMod = betweenBlockLeaders;
        }
    }

    public void CheckLiberatorRelation(GlobalPlayer firstPLayer, GlobalPlayer secondPlayer, RelationMod relationModifier)
    {
        // The liberator bonus needs the flag on the liberated side. The old-owner modifier below
        // does not check any flag.
        if ((firstPLayer.PlayerLiberator == secondPlayer && firstPLayer.WasRelationSetToLiberator)
            || (secondPlayer.PlayerLiberator == firstPLayer && secondPlayer.WasRelationSetToLiberator))
        {
            relationModifier.ToCountryLiberator = toCountryWhoLiberate;
        }
        else
        {
            relationModifier.ToCountryLiberator = 0;
        }

        if ((firstPLayer.PlayerOldOwner == secondPlayer) || (secondPlayer.PlayerOldOwner == firstPLayer))
        {
            relationModifier.ToLiberatedCountryOldOwner = toCountryFromWitchWasLiberated;
        }
        else
        {
            relationModifier.ToLiberatedCountryOldOwner = 0;
        }
    }

    void CheckRelationsWithAll(GlobalPlayer firstPlayer, GlobalPlayer secondPlayer, RelationMod relationModifier)
    {
        // Overwritten with the sum of both players' NGO modifiers. Example: 2 and -5 give -3.
        relationModifier.RelationWithAll = firstPlayer.RelationModificators.NgoRelationModifierWithAll + secondPlayer.RelationModificators.NgoRelationModifierWithAll;
    }

    public float GetNonAggressionPactSuccessProbability(GlobalPlayer humanPlayer, GlobalPlayer otherPlayer)
    {
        float result = 0.0f;

        // Army powers are truncated to whole numbers before dividing, so 300.9 and 200.4 give 300
        // / 200 = 1.5.
        float humanPlayerArmyPowerInt = (int)humanPlayer.Army.ArmyPower;
        float otherPlayerArmyPowerInt = (int)otherPlayer.Army.ArmyPower;
        // When the other army's power is 1 or less, the human player's raw power is used as the
        // proportion, which avoids dividing by zero.
        float armyProportion = otherPlayerArmyPowerInt > 1 ? humanPlayerArmyPowerInt / otherPlayerArmyPowerInt : humanPlayerArmyPowerInt;
        result += armyPowerProportionNonAggressionPactProbability.Evaluate(armyProportion);
        
        float relation = humanPlayer.RelationWith(otherPlayer);
        result += relationNonAggressionPactProbability.Evaluate(relation);
        
        // The warmonger value is scaled and clamped to 0..1 before the curve lookup, so any scaled
        // value above 1 reads the curve at 1.
        float warmongerValue = humanPlayer.BadBoy.ParameterValue * nonAggressionPactPlayerWarmongerFactor;
        warmongerValue = Mathf.Clamp01(warmongerValue);
        result += playerWarmongerNonAggressionPactProbability.Evaluate(warmongerValue);

        // The three curve outputs are summed and clamped to 0..100.
        // CheckNonAggressionPactForSuccess treats that sum as a percentage.
        result = Mathf.Clamp(result, RelationManager.MIN_RELATION, RelationManager.MAX_RELATION);
        return result;
    }

    public bool CheckNonAggressionPactForSuccess(GlobalPlayer humanPlayer, GlobalPlayer otherPlayer)
    {
        float probability = GetNonAggressionPactSuccessProbability(humanPlayer, otherPlayer);
        // The roll is uniform over 0..100 and succeeds at or below the probability, so a
        // probability of 30 succeeds about 30% of the time.
        float check = UnityEngine.Random.Range(RelationManager.MIN_RELATION, RelationManager.MAX_RELATION);
        return check <= probability;        
    }

    public bool CanPact()
    {
        // Pacts are available once the current time has reached the stored day. Until
        // EvaluateNonAggressionPactSuccess first runs, the day is 0.
        return DayWhenPactWillBeAvailable <= GlobalManager.Instance.timer.CurrTime;
    }

    public void EvaluateNonAggressionPactSuccess(bool success)
    {
        var pactProgram = GlobalManager.Instance.programs.GetProgram(Program.ProgramType.nonAggressionPact);
        // The cooldown is counted from now and depends on the outcome. Example: at time 200 with a
        // 90-day success cooldown, pacts become available again at 290.
        dayWhenPactWillBeAvailable = GlobalManager.Instance.timer.CurrTime;
        dayWhenPactWillBeAvailable += success ? pactProgram.ColdownTime : pactProgram.CooldownWhenFailed;
    }
    #endregion Update Relation Helpers

    #region ISerialize Interfaces
    internal void LoadObject(BinaryReader reader)
    {
        // The definition is read first and then applied to the live pairs, so the relations must
        // already exist.
        serializedDefinition.LoadObject(reader);
        LoadValuesFromDefinition();
    }

    internal void SaveObject(BinaryWriter writer)
    {
        // The live values are pushed into the definition first, so what is written reflects the
        // current state.
        CopyValuesToDefinition();
        serializedDefinition.SaveObject(writer);
    }

    public void Serialize(FileStream stream, System.Runtime.Serialization.IFormatter formatter)
    {
        CopyValuesToDefinition();
        formatter.Serialize(stream, serializedDefinition);
    }

    public void Deserialize(FileStream stream, System.Runtime.Serialization.IFormatter formatter)
    {
        // Replaces the definition object created in Awake, then applies its values to the live
        // pairs.
        serializedDefinition = ((RelationManagerDefinition)(formatter.Deserialize(stream)));
        LoadValuesFromDefinition();
    }

    void CopyValuesToDefinition()
    {
        List<RelationMod> deserializableRelations = serializedDefinition.DeserializedRelations;
        int count = 0;
        // Writes the live RelationMod objects into the definition's list in dictionary enumeration
        // order. Existing slots are overwritten and extra items are appended.
        foreach (RelationMod item in relations.Values)
        {
            if (count + 1 > deserializableRelations.Count)
            {
                deserializableRelations.Add(item);
            }
            else
            {
                deserializableRelations[count] = item;
            }
            count++;
        }
        serializedDefinition.DayWhenPactWillBeAvailable = DayWhenPactWillBeAvailable;
    }

    void LoadValuesFromDefinition()
    {
        List<RelationMod> deserializableRelations = serializedDefinition.DeserializedRelations;
        for (int i = 0; i < deserializableRelations.Count; i++)
        {
            // Each stored entry is matched to a live pair by its two player IDs. CopyTo is called
            // on the live pair with the stored entry, and stored entries with no live pair are
            // skipped.
            RelationMod mod = GetRelationClass(deserializableRelations[i].FirstPlayerID, deserializableRelations[i].SecondPlayerID);
            if (mod != null)
            {
                mod.CopyTo(deserializableRelations[i]);
            }
        }
        dayWhenPactWillBeAvailable = serializedDefinition.DayWhenPactWillBeAvailable;
        // A full recompute follows, rebuilding every derived modifier from current player state.
        // The historical values are then applied again, because the full recompute does not set
        // them.
        UpdateRelation(true);
        SetupHistoricalScenarioRelation();
    }
    #endregion
}
