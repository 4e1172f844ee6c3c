/*
 * Keeps the list of running wars together with the tuning values for warfare, and coordinates how
 * a war is created, announced, ended, saved and restored. CreateWar fills both sides from the
 * players' blocks and rejects a second war between the same two leaders. It then registers the war
 * in runningWars and in the players' RunningWars lists, and charges warmonger points and shows
 * popups or notifications. EndWar and ClearAllWars undo that registration and raise OnWarEnded.
 * Queued theatre-creation windows are shown from Update one at a time, only while no other popup
 * is open. Persistence goes through WarManagerSaveState, which carries the war list and the shared
 * PeaceHandler; LoadValues rebuilds the wars and player links from it.
 */
using Assets.Map.Data;
using Assets.Script;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Assets.Script.Saving;
using UnityEngine;
using Assets.Script.Util;
using Assets.ProjectUV.Theatre;
using Assets.PrilalioLocalisation;


public class WarManager : MonoBehaviour, iSaver
{
    /// <summary>
    /// The same loop type is passed to AddObjectToUpdate in Start and to ReleaseObjectToUpdate in
    /// OnDestroy, so the peace handler leaves the loop it joined.
    /// </summary>
    private static TimerLoop.Type timerLoopType = default(TimerLoop.Type);

    public bool debugWarMode;

    [Space]
    public int badBoyMonthDecrease=1;
    public int badBoyPointFromBeginingOfWar=1;
    /// <summary>
    /// Evaluated at the target's current BadBoy value; GetWarmongerPointsForAttackWithoutCasusBelli
    /// rounds the result to whole points.
    /// </summary>
    [Tooltip("x - target's warmonger, y - badBoyPointFromWarWithoutCasusBeli")]
    public AnimationCurve badBoyPointFromWarWithoutCasusBeli = new AnimationCurve();
    [Tooltip("days per distance unit")]
    public float armyTravelSpeed=3;
    /// <summary>
    /// Multiplied by the war's MinimalDistanceBetween and rounded up in GetWarCreateCostInMoney.
    /// </summary>
    [Tooltip("cash per distance unit")]
    public float theatreStartMoneyCostPerDistance=50;
    /// <summary>
    /// Multiplied by the war's MinimalDistanceBetween, rounded up and capped at the action point
    /// limit in GetWarCreateCostInAP.
    /// </summary>
    [Tooltip("AP per distance unit")]
    public float theatreStartApCostPerDistance=3;

    [Space]
    public OperationImageSettings operationsImages;

    public int militaryBasicUnitNumber;
    public int militaryUnitNumberPerPopulation;
    public int maxUnitLimitFromPopulaiton = 300;

    public float unitMaintanceMoneyAttacker = 2.0f;
    public float unitMaintanceMoneyDeffender = 0.5f;
    public float unitMaintanceBlockMember = 0.5f;

    [SerializeField]
    private ProvinceScorePrice provinceScorePricing;

    public AnimationCurve WarExhaustionToUnhappy;

    public int chanceToRandomFight = 25;
    public int defaultUnitDamage = 5;
    public int changeProvinceMinDuration = 4;
    public int changeProvinceMaxDuration = 7;

    public float warEuxhautionUnitLoseMod = 1.0f;
    public float warEuxhautionDecreasedPerMonth = 1.0f;
    public float warDefenderToPopulationGrow = -0.5f;

    /// <summary>
    /// Rank-fraction thresholds read by GetPlayerMilitaryPartitionIndex; their count is also the
    /// highest star level, exposed as StarLevelsMax.
    /// </summary>
    [SerializeField]
    private float[] militaryStarLevels;

    public float operationFinalAttackState = 0.9f;
    public float operationFinalDefendState = 0.1f;

    /// <summary>
    /// Filled lazily by FinalOperationDefinition and reused after the first successful lookup.
    /// </summary>
    private Operation finalOperationDefinition;

    public float scoreMultiplyForWhitePeace = 2.0f;
    public float demilitarisationPercentLose = 0.1f;

    public int demilitarisationDuration = 14;
    public int badBoysFromAccqureProvince = 5;
    public int badBoyForAcquireProvinceNotInCore = 7;
    [SerializeField]
    private int forceAIWhitePeaceAfterTimeWithoutOffensiveOperations = 300;
    public int maxPeaceDuration = 30;

    public int badBoyForWarAfterPeace = 2;
    public int badBoyForWarAfterNonAggressionPact = 2;

    public int unitFightKillMaxRandomValue = 100;

    public string lackOfTransportUnits = "Transport unit required";
    public int lackOfTransportUnitsModifier = -1;
    public Texture lackOfTransportUnitsIcon;

    /// <summary>
    /// Localized in Start and looked up by type in GetPropositionOfPeace.
    /// </summary>
    public List<ProposeOfPeace> proposesOfPeace = new List<ProposeOfPeace>();

    [SerializeField] private string lostWarKey = "YOU_LOSE_THEATRE";
    [SerializeField] private string wonWarKey = "YOU_WIN_THEATRE";
    [SerializeField] private string wonAgainstRebels = "YOU_WON_AGAINST_REBELS";
    [SerializeField] private string lostAgainstRebels = "YOU_LOSE_AGAINST_REBELS";
    [SerializeField] private string theatreScoreChange = "THEATRE_SCORE_CHANGE";
    [SerializeField] private string operationAgainstCountryKey = "OPERATION_AGAINST_COUNTRY_MESSAGE";
    [SerializeField] private string theatreAgainstCountryKey = "THEATRE_AGAINST_COUNTRY_MESSAGE";

    [SerializeField] private AnimationCurve unitRecruitmentTimeModifierToHDI = new AnimationCurve();
    public string TheatreScoreChange { get { return theatreScoreChange; } }
    public string OperationAgainstCountryKey { get { return operationAgainstCountryKey; } }
    public string TheatreAgainstCountryKey { get { return theatreAgainstCountryKey; } }
    public AnimationCurve UnitRecruitmentTimeModifierToHDI { get { return unitRecruitmentTimeModifierToHDI; } }


    [SerializeField] private bool useArmyModifiersInAdvantageCalculation;

    public bool UseArmyModifiersInAdvantageCalculation{get{ return useArmyModifiersInAdvantageCalculation; }}



    public ProvinceScorePrice ProvinceScorePricing{get { return provinceScorePricing; }}

    [HideInInspector]
    public OperationAdvantage operationAdvantage = new OperationAdvantage();

    [SerializeField]
    private AnimationCurve whitePeaceScoreToGdpProposer = new AnimationCurve();
    [SerializeField]
    private AnimationCurve whitePeaceScoreToGdpReceiver = new AnimationCurve();
    public AnimationCurve WhitePeaceScoreToGdpProposer { get { return whitePeaceScoreToGdpProposer; } }
    public AnimationCurve WhitePeaceScoreToGdpReceiver { get { return whitePeaceScoreToGdpReceiver; } }

    /// <summary>
    /// Registered with the game timer in Start and released in OnDestroy. It holds the after-war
    /// and non-aggression peaces consulted when a war starts. Save states refer to this same
    /// instance rather than to a copy.
    /// </summary>
    [HideInInspector]
    public PeaceHandler peaceHandler = new PeaceHandler();

    public int cooldownAfterHummanPeacePropose;
    public int cooldownAfterAIPeacePropose;
    [SerializeField]
    private List<int> scoreChangePopupIntervalsHumanAI = new List<int>();
    public List<int> ScoreChangePopupIntervalsHumanAI { get { return scoreChangePopupIntervalsHumanAI; } }
    [SerializeField]
    private string eventIdToShowAfterWin=string.Empty;
    [SerializeField]
    private TheatreRiotSupportSettings riotSupportSettings = new TheatreRiotSupportSettings();
    public string EventIdToShowAfterWin { get { return eventIdToShowAfterWin; } }
    public TheatreRiotSupportSettings RiotSupportSettings { get { return riotSupportSettings; }}
    public event System.Action<War> OnNewWarStarted;
	public event System.Action<War> OnWarEnded;

    /// <summary>
    /// Authoritative list of wars; each entry is also referenced from the RunningWars lists of the
    /// players taking part.
    /// </summary>
    private List<War> runningWars = new List<War>();
    public List<Operation> operations = new List<Operation>();
    public GameData gameDataPrafab;

    /// <summary>
    /// Sorted strongest first by UpdateTopMilitaryList and searched by
    /// GetPlayerMilitaryPartitionIndex; assigning a new list replaces the one those methods use.
    /// </summary>
    public List<GlobalPlayer> PlayersByMilitary
    {
        get { return playersByMilitary; }
        set { playersByMilitary = value; }
    }

    public string LostWarKey{get{return lostWarKey;}}

	public string WonWarKey{get{return wonWarKey;}}

	public string WonAgainstRebels{get{return wonAgainstRebels;}}

	public string LostAgainstRebels{get{return lostAgainstRebels;}}



    /// <summary>
    /// Can be null, so every push below checks it first.
    /// </summary>
    private NotificationCenter GameNotifications
	{
		get{return GlobalManager.Instance.notificationCenter;}
	}

    public int ForceAIWhitePeaceAfterTimeWithoutOffensiveOperations 
    { 
        get 
        {
            return forceAIWhitePeaceAfterTimeWithoutOffensiveOperations;   
        } 
    }

    /// <summary>
    /// Scans the operation list without stopping at the first match, so the last operation flagged
    /// as final offensive wins. The result is cached; while no operation is flagged, the field
    /// stays null and each call scans again.
    /// </summary>
    public Operation FinalOperationDefinition
    {
        get
        {
            if (finalOperationDefinition == null)
            {
                List<Operation> allOperations = GlobalManager.Instance.war.operations;
                for (int i = 0; i < allOperations.Count;i++ )
                {
                    if (allOperations[i].isFinalOffensiveOperation)
                    {
                        finalOperationDefinition = allOperations[i];
                    }
                }
            }
            return finalOperationDefinition;
        }
    }

    /// <summary>
    /// A null target costs nothing. Otherwise the curve value is rounded to the nearest integer,
    /// for example 3.4 becomes 3.
    /// </summary>
    public int GetWarmongerPointsForAttackWithoutCasusBelli(GlobalPlayer target)
    {
        if (target == null)
        {
            return 0;
        }

        float actionPrice = badBoyPointFromWarWithoutCasusBeli.Evaluate(target.BadBoy.ParameterValue);
        int actionPricewithCoefficient = Mathf.RoundToInt(actionPrice);

        return actionPricewithCoefficient;
    }

    public int StarLevelsMax 
    { 
        get 
        {
            return militaryStarLevels.Length;
        }
    }

	// Use this for initialization
    void Awake()
    {
        // Runs before Start, so the component found here is the one Start hands to every
        // operation's SetupImages.
        operationsImages = GetComponent<OperationImageSettings>();
    }

	void Start ()
	{
		// Lets the peace handler advance with game time until OnDestroy releases it.
		GlobalManager.Instance.timer.AddObjectToUpdate(peaceHandler, timerLoopType);

        for (int i = 0; i < proposesOfPeace.Count; i++)
        {
            proposesOfPeace[i].LoadLocalization();
        }
        for (int i = 0; i< operations.Count;i++)
        {
            operations[i].LoadLocalization();
            operations[i].SetupImages(operationsImages);      
        }

        operationAdvantage.Localize();
	}


    List<GlobalPlayer> playersByMilitary = new List<GlobalPlayer>();

	// Update is called once per frame.
    void Update()
    {
        // The queue is read from its newest end, so the theatre queued last is handled first, and
        // at most one entry is handled per frame. An entry is removed even when it is not shown,
        // which happens once it is no longer JustCreated or is not a war of the human player.
        if (createTheatreWindowToShow.Count > 0)
        {
            UnityUiRoot unityUiRoot = UnityUiRoot.Instance;
            if (!unityUiRoot.CreateTheatreWindow.IsWindowVisible && unityUiRoot.WindowsManager.CurrentVisiblePopup == null)
            {
                TheatreOfWar theatre = createTheatreWindowToShow.Last.Value;
                if (theatre.War.IsPlayerWar && theatre.TheatreState == TheatreOfWar.State.JustCreated)
                {
                    unityUiRoot.CreateTheatreWindow.Show(theatre);
                    GlobalManager.Instance.SoundManager.SwitchToWarGamplayMusic();
                }
                createTheatreWindowToShow.RemoveLast();
            }
        }
    }

    /// <summary>
    /// Theatres waiting for their creation window; filled at end of frame by
    /// AddCreateTheatreWindowToShow and drained in Update.
    /// </summary>
    LinkedList<TheatreOfWar> createTheatreWindowToShow = new LinkedList<TheatreOfWar>();
    /// <summary>
    /// A theatre already waiting in the queue is not added again; a new one is appended only after
    /// the current frame ends.
    /// </summary>
    public void AddCerateTheatreWindowToShow(TheatreOfWar war)
    {
        if (!createTheatreWindowToShow.Contains(war))
        {
            StartCoroutine(AddCreateTheatreWindowToShow(war));
        }
    }

    /// <summary>
    /// Waiting for the end of the frame keeps the entry out of the queue until the following
    /// Update.
    /// </summary>
    IEnumerator AddCreateTheatreWindowToShow(TheatreOfWar war)
    {
        yield return new WaitForEndOfFrame();
        createTheatreWindowToShow.AddLast(war);
    }

    void OnDestroy()
    {
        GlobalManager.Instance.timer.ReleaseObjectToUpdate(peaceHandler, timerLoopType);
    }


    public void StartNew()
    {

    }

    /// <summary>
    /// Writes the war count followed by each war; LoadState reads in the same order.
    /// </summary>
    public void SaveState(BinaryWriter bw)
    {
        bw.Write(runningWars.Count);
        for (int i = 0; i < runningWars.Count; i++)
        {
            runningWars[i].SaveState(bw);
        }
    }

    /// <summary>
    /// Appends the read wars to runningWars without clearing it and without linking them to
    /// players.
    /// </summary>
    public void LoadState(BinaryReader br)
    {
        int warCount = br.ReadInt32();
        for (int i = 0; i < warCount; i++)
        {
            War war = new War();
            war.LoadState(br);
            runningWars.Add(war);
        }
    }

    /// <summary>
    /// Returns the first operation whose name equals the id, or null when none matches.
    /// </summary>
    public Operation GetOperation(string operationId)
    {
        return operations.Find(opr => opr.name == operationId);
    }

    /// <summary>
    /// A null opponent or a player paired with itself gives null; otherwise the first running war
    /// that holds both players is returned.
    /// </summary>
    public War CountriesIsInWar(GlobalPlayer player, GlobalPlayer other)
    {
        if (other == null || player == other)
        {
            return null;
        }

        for (int i = 0; i < runningWars.Count; i++)
        {
            if (runningWars[i].CountriesIsInWar(player, other))
            {
                return runningWars[i];
            }
        }

        return null;
    }

    /// <summary>
    /// For every war of the block leader, any war the new member fights against that war's opposing
    /// leader is ended. The point is that a block member should not hold a separate war against the
    /// leader's enemy. WarEnd(false) runs before EndWar removes the war from the lists.
    /// </summary>
    public void ClearWarsWithSamePlayer(GlobalPlayer blockLeader, GlobalPlayer newMember)
    {
        List<War> wars = blockLeader.RunningWars;
        List<War> newMemberWars = newMember.RunningWars;
        if (newMemberWars.Count == 0 || wars.Count == 0)
        {
            return;
        }

        for (int i = 0; i < wars.Count; i++)
        {
            War war = wars[i];
            // The opponent is whichever leader is not the block leader.
            GlobalPlayer leaderOpponent = war.AttackersLider != blockLeader ? war.AttackersLider : war.DefendersLider;
            War newMemberWar = newMemberWars.Find(
                (warr) => warr.AttackersLider == leaderOpponent || warr.DefendersLider == leaderOpponent);

            if (newMemberWar != null)
            {
                newMemberWar.WarEnd(false);
                EndWar(newMemberWar);
            }
        }
    }

    /// <summary>
    /// Each running war decides for itself whether the joining country takes part.
    /// </summary>
    public void CountryJointToBlock(GlobalPlayer gp)
    {
        for (int i = 0; i < runningWars.Count; i++)
        {
            runningWars[i].CountryJointToBlock(gp);
        }
    }

    public void CountryLeaveBlock(GlobalPlayer gp, GlobalPlayer lider)
    {
        for (int i = 0; i < runningWars.Count; i++)
        {
            runningWars[i].CountryLeaveBlock(gp, lider);
        }
    }

    public bool CountryHaveUNResolution(GlobalPlayer player, GlobalPlayer other)
    {
        ResolutionsManager resolutionsManager = GlobalManager.Instance.resolutionsManager;
        PoliticSystem politicSystem = player.PoliticSystem;

        return resolutionsManager.IsPlayerAffectByCasusBelliResolution(other);
    }

    /// <summary>
    /// True as soon as any province currently owned by other lies in player's core; an owner with
    /// no provinces gives false.
    /// </summary>
    public bool CountryHaveCoreProvince(GlobalPlayer player, GlobalPlayer other)
    {
        bool haveCoreProvince = false;
        for (int i = 0; i < other.Provinces.Count; i++)
        {
            if (player.Country.ProvinceInCountryCore(other.Provinces[i].Prov.id))
            {
                haveCoreProvince = true;
                break;
            }
        }
        return haveCoreProvince;
    }

    /// <summary>
    /// When the player's political system does not require a casus belli the answer is always true;
    /// otherwise it is true exactly when a core province exists.
    /// </summary>
    public bool CountryHaveCasusBeli(GlobalPlayer player, GlobalPlayer other)
    {
        bool warRequireCasusBelli = true;

        PoliticSystem politicSystem = player.PoliticSystem;

        if (politicSystem.warRequireCasusBelli)
        {
            bool haveCoreProvince = CountryHaveCoreProvince(player, other);
            return (haveCoreProvince == warRequireCasusBelli);
        }

        return true;
    }

        /// <summary>
        /// Both numbers are floored before comparing. For example, a relation of -20.7 becomes -21,
        /// and a threshold of -20 then allows war because -20 &gt;= -21. Without the requirement
        /// the result is always true.
        /// </summary>
        public bool CountryHaveNegativeRelation(GlobalPlayer player, GlobalPlayer other)
        {
            GlobalManager gm = GlobalManager.Instance;
            PoliticSystem politicSystem = player.PoliticSystem;
            float relationBetweenPlayers = Mathf.Floor(gm.relations.GetPlayerRelation(player, other));
            float warRqNegativeRelationVal = Mathf.Floor(politicSystem.warRqNegativeRelationVal);
            if (politicSystem.warRequireNegativeRelations && (warRqNegativeRelationVal >= relationBetweenPlayers))
            {
                return true;
            }
            else if (!politicSystem.warRequireNegativeRelations)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The list is rebuilt from all players when clear is requested or when its size no longer
        /// matches the player count. Otherwise the same members are only re-sorted, strongest army
        /// first.
        /// </summary>
        public void UpdateTopMilitaryList(bool clear = false)
        {
            if (clear || PlayersByMilitary.Count != GlobalManager.Instance.Countries.Gplayers.Count)
            {
                PlayersByMilitary.Clear();
            }

            if (PlayersByMilitary.Count == 0)
            {
                PlayersByMilitary.AddRange(GlobalManager.Instance.Countries.Gplayers);
            }

            PlayersByMilitary.Sort(ComparePlayersMilitary);
        }

        /// <summary>
        /// The player's position in PlayersByMilitary is turned into a fraction of the list size.
        /// The first threshold above that fraction decides the stars. With thresholds {0.1, 0.3,
        /// 0.6} and 10 players: position 0 gives 0.0 and 3 stars, position 2 gives 0.2 and 2 stars,
        /// and position 7 gives 0.7, matches nothing and gets 1 star.
        /// </summary>
        public int GetPlayerMilitaryPartitionIndex(GlobalPlayer player)
        {
            int playerIndex = -1;
            for (int i = 0; i < PlayersByMilitary.Count; i++)
            {
                if (PlayersByMilitary[i] == player)
                {
                    playerIndex = i;
                    break;
                }
            }

            float militaryStarPercent = Mathf.Clamp01((float)playerIndex / (PlayersByMilitary.Count));
            for (int i = 0; i < militaryStarLevels.Length; i++)
            {
                if (militaryStarPercent < militaryStarLevels[i])
                {
                    return StarLevelsMax - i;
                }
            }

            return 1;
        }

        /// <summary>
        /// Compares the second player against the first, so the sort puts the higher army power
        /// first.
        /// </summary>
        int ComparePlayersMilitary(GlobalPlayer currentPlayer, GlobalPlayer nextPlayer)
        {
            int currentPlayerValue = currentPlayer.Army.ArmyPower.ParameterValue;
            return nextPlayer.Army.ArmyPower.ParameterValue.CompareTo(currentPlayerValue);
        }

        /// <summary>
        /// A player cannot declare on a member of its own block, and a block member that is not the
        /// leader cannot declare at all. Passing ignoreCasusBelli treats both the resolution and
        /// the casus belli checks as met. The relation check always applies, and either of the
        /// other two conditions is enough.
        /// </summary>
        public bool CountryCanDeclarateWarToOther(GlobalPlayer player, GlobalPlayer other, bool ignoreCasusBelli = false)
        {
            if (player.MemberOfBlock != null && player.MemberOfBlock.IsPlayerInBlock(other))
            {
                return false;
            }

            if (player.MemberOfBlock != null && player.MemberOfBlock.Leader != player)
            {
                return false;
            }

            bool unCondition;
            bool casusBelliCondition;

            if (!ignoreCasusBelli)
            {
                unCondition = CountryHaveUNResolution(player, other);
                casusBelliCondition = CountryHaveCasusBeli(player, other);
            }
            else
            {
                unCondition = true;
                casusBelliCondition = true;
            }

            bool relationCondition = CountryHaveNegativeRelation(player, other);

            return (unCondition || casusBelliCondition) && relationCondition;
        }

        /// <summary>
        /// Returns the first proposal of the given type, or null.
        /// </summary>
        public ProposeOfPeace GetPropositionOfPeace(ProposeOfPeace.ProposeType givenType)
        {
            return proposesOfPeace.Find(currentPropose => currentPropose.type == givenType);
        }

        /// <summary>
        /// The war built here is only handed to the window; this method adds it to no list, and
        /// CheckSimpleWar prepares it for display.
        /// </summary>
        public void ShowDeclarateWarWindow(GlobalPlayer attackPlayer, GlobalPlayer defendPlayer)
        {
            War fakedWar = new War();
            fakedWar.AddAttacker(attackPlayer);
            fakedWar.AddDefender(defendPlayer);
            fakedWar.CheckSimpleWar();

            UnityUiRoot.Instance.DeclarateWarWindow.ShowDeclarateWarWindow(attackPlayer, defendPlayer, fakedWar);
        }

        /// <summary>
        /// For example, a distance of 3.21 at 50 per unit gives 160.5, which rounds up to 161.
        /// </summary>
        public int GetWarCreateCostInMoney(War curWar)
        {
            return Mathf.CeilToInt(curWar.MinimalDistanceBetween * theatreStartMoneyCostPerDistance);
        }

        /// <summary>
        /// For example, a distance of 3.2 at 3 per unit gives 9.6, which rounds up to 10 and is
        /// then lowered to the action point limit if that limit is smaller.
        /// </summary>
        public int GetWarCreateCostInAP(War curWar)
        {
            int costInAp = Mathf.CeilToInt(curWar.MinimalDistanceBetween * theatreStartApCostPerDistance);
            costInAp = Mathf.Min(costInAp,GlobalManager.Instance.Data.others.actionPointsLimit);
            return costInAp;
        }

        public void NotifyTheatreCreated(War war)
        {
            if (OnNewWarStarted != null)
            {
                OnNewWarStarted(war);
            }
        }

        /// <summary>
        /// True when any running war's theatre operates in the given province.
        /// </summary>
        public bool CheckIfTheatreInProvince(GlobalPlayer player, PlayerProvince province)
        {
            for (int i = 0; i < runningWars.Count; i++)
            {
                if (runningWars[i].Theatre != null && runningWars[i].Theatre.OperatingProvince == province)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Negative curve values are clamped to zero, so war exhaustion never makes a country
        /// happier.
        /// </summary>
        public float GetWarExhaustionToUnhappyModifier(GlobalPlayer player)
        {
            return Mathf.Max(0,WarExhaustionToUnhappy.Evaluate(player.WarExhaustion.ParameterValue));
        }

        /// <summary>
        /// A block member brings its whole block onto the chosen side; a player without a block
        /// joins alone.
        /// </summary>
        void PlayerAddPlayerWars(GlobalPlayer player, War war, bool asAttacker)
        {
            if (player.MemberOfBlock != null)
            {
                for (int i = 0; i < player.MemberOfBlock.PlayersInBlock.Count; i++)
                {
                    if (asAttacker)
                    {
                        war.AddAttacker(player.MemberOfBlock.PlayersInBlock[i]);
                    }
                    else
                    {
                        war.AddDefender(player.MemberOfBlock.PlayersInBlock[i]);
                    }
                }
            }
            else
            {
                if (asAttacker)
                {
                    war.AddAttacker(player);
                }
                else
                {
                    war.AddDefender(player);
                }
            }
        }

        /// <summary>
        /// Covers the same players as PlayerAddPlayerWars, and the Contains check keeps a war from
        /// being listed twice for one player.
        /// </summary>
        void PlayerAddRunningWars(GlobalPlayer player, War war, bool asAttacker)
        {
            if (player.MemberOfBlock != null)
            {
                for (int i = 0; i < player.MemberOfBlock.PlayersInBlock.Count; i++)
                {
                    if (!player.MemberOfBlock.PlayersInBlock[i].RunningWars.Contains(war))
                    {
                        player.MemberOfBlock.PlayersInBlock[i].RunningWars.Add(war);
                    }
                }
            }
            else
            {
                if (!player.RunningWars.Contains(war))
                {
                    player.RunningWars.Add(war);
                }
            }
        }


        /// <summary>
        /// The points add up from several sources. An existing after-war peace sets the base, and a
        /// non-aggression pact adds to it. A casus belli resolution or a core province adds the
        /// flat war-start cost; with neither, the curve cost applies instead. With the default
        /// values, breaking both peace kinds while holding a core province costs 2 + 2 + 1 = 5.
        /// </summary>
        public int GetWarmongerForStartWar(GlobalPlayer attacker, GlobalPlayer target)
        {
            int warmongerToWarStart = 0;

            PeaceHandler.Peace peace = peaceHandler.GetPeaceBetween(attacker, target, PeaceHandler.EPeaceType.AFTER_WAR);
            if (peace != null)
            {
                warmongerToWarStart = badBoyForWarAfterPeace;
            }

            peace = peaceHandler.GetPeaceBetween(attacker, target, PeaceHandler.EPeaceType.NON_AGGRESSION_PACT);
            if (peace != null)
            {
                warmongerToWarStart += badBoyForWarAfterNonAggressionPact;
            }

            if (CountryHaveUNResolution(attacker, target))
            {
                warmongerToWarStart += badBoyPointFromBeginingOfWar;
            }
            else if (!CountryHaveCoreProvince(attacker, target))
            {
                warmongerToWarStart += GetWarmongerPointsForAttackWithoutCasusBelli(target);
            }
            else
            {
                warmongerToWarStart += badBoyPointFromBeginingOfWar;
            }
            return warmongerToWarStart;
        }

		/// <summary>
		/// The sides are built first so that the duplicate check can compare leaders. The war is
		/// then registered in runningWars and in the players' lists, and the travel data is
		/// calculated.
		/// </summary>
		public War CreateWar(GlobalPlayer player, GlobalPlayer other, bool showWarIcon, bool isTerrorWar = false, bool ignoreWarmongerPoints=false)
		{
		    War war = new War();
		    GlobalPlayer attacker = player;
            // A target inside a block is replaced by its block leader, so the defending side is
            // always built around the leader.
            GlobalPlayer target = other.MemberOfBlock != null ? other.MemberOfBlock.Leader : other;

            PlayerAddPlayerWars(attacker, war, true);
            PlayerAddPlayerWars(target, war, false);

            // A war between the same two leaders in either direction already exists, so null is
            // returned before any player list is touched.
            if (!IsSameWarExist(war))
            {
                runningWars.Add(war);
            }
            else {
                return null;
            }

            PlayerAddRunningWars(attacker, war, true);
            PlayerAddRunningWars(target, war, false);

            war.CalculateTravelPossibilities();

            // When either side is a temporary player, the war is not started, no warmonger points
            // are charged and no popup is shown. The peace removal, the hint and the achievement
            // check below still run.
            if (!attacker.IsTemporaryPlayer && !target.IsTemporaryPlayer)
            {
				war.WarStart();

                if (!ignoreWarmongerPoints)
                {
                    // Read before RemovePeace runs below, because GetWarmongerForStartWar charges
                    // for the peaces that RemovePeace deletes.
                    attacker.BadBoy.ParameterValue += GetWarmongerForStartWar(attacker, target);
                }

				LanguageManager language = LanguageManager.Instance;

				// Wars between two AI countries only produce a queued notification, whose button
				// moves the camera to the attacker's capital.
				bool isHumanWar = attacker == GlobalManager.Instance.Player || target == GlobalManager.Instance.Player;
				if (!isHumanWar)
				{
					string title = language.GetValue("WAR");
					string description = string.Format("{0} {1} {2}", attacker.Country.interialName, language.GetValue("IN_WAR_WITH") , target.Country.interialName);
					string showButtonText = language.GetValue("FOCUS");
                    UiWindowsManager.PopupDescription desc = new UiWindowsManager.PopupDescription(title,description, null, () =>
	   				                                                                          {
                                                                                                  ScrollToRunningWar(war);
                                                                                              }, false,true,null,UiPopupSetupManager.PopupType.warOwn,null,showButtonText);
				    if (GameNotifications != null)
				    {
                        GameNotifications.PushNotification(new PopupNotification(desc,GameNotificationCategory.POPUPS));
				    }
				}
                else
                {
                    // When the human player is attacked, an OK popup pauses the game and
                    // AfterCloseWarPopup starts the defending theatre once it closes. Without a
                    // popup window the theatre is started immediately.
                    if (target == GlobalManager.Instance.Player)
                    {
                        if(UnityUiRoot.Instance.PopupWindow!=null)
                        {
						    string title = language.GetValue("WAR");
						    string description = string.Format("{0} {1}", attacker.Country.interialName, language.GetValue("IS_AT_WAR_WITH_YOU"));
	                        UnityUiRoot.Instance.PopupWindow.ShowOkPopup(()=>
	                                                                     {
	                                                                         AfterCloseWarPopup(war);   
	                                                                     },title, description, UiPopupSetupManager.PopupType.warOwn,true);
	                        GlobalManager.Instance.timer.Pause();
                        }
                        else
                        {
                            AfterCloseWarPopup(war);
                        }
					}
				}
			}

            // Ends every after-war peace and non-aggression pact between the two blocks, since
            // they are now at war.
            RemovePeace(attacker, target);

			if (showWarIcon && GameNotifications != null)
			{
				HintNotification notif = new HintNotification(GameNotifications.HintsLocalizationKeys.NewWar,attacker.Country.interialName,target.Country.interialName);
				GameNotifications.PushNotification(notif);
			}

            // The achievement counts only wars declared by the human player against a
            // non-temporary target.
            if (attacker.IsHumanPlayer && !target.IsTemporaryPlayer && AchievementsManager.Instance != null)
            {
                AchievementsManager.Instance.CheckAchievement(AchievementsManager.Instance.DeclareWarAchievement);
            }

		    return war;
		}

    /// <summary>
    /// Any war of the human player that still has no theatre gets one, on the side the human
    /// fights. That is the attacker side when the attackers' leader is human, and the defender side
    /// otherwise.
    /// </summary>
    public void CheckAndFinishCreatingPlayerWar()
    {
        for (int i = 0; i < GlobalManager.Instance.Player.RunningWars.Count; i++)
        {
            if (GlobalManager.Instance.Player.RunningWars[i].Theatre == null)
            {
                GlobalManager.Instance.Player.RunningWars[i].StartTheatre(GlobalManager.Instance.Player.RunningWars[i].AttackersLider.IsHumanPlayer ? TheatreOfWar.ConflictSide.Attacker : TheatreOfWar.ConflictSide.Defender);
            }
        }
    }

        /// <summary>
        /// The theatre is opened for the defending side. When that side is not led by a human, the
        /// theatre is accepted at once without waiting for input.
        /// </summary>
        private void AfterCloseWarPopup(War war)
        {
            GlobalManager.Instance.timer.Pause();

            war.StartTheatre(TheatreOfWar.ConflictSide.Defender);

            if (!war.DefendersLider.IsHumanPlayer)
            {
                war.Theatre.TheatreAccept(true);
            }


        }

        /// <summary>
        /// Every link from the war to the capital is checked, so a missing leader, capital or
        /// camera just leaves the view unchanged.
        /// </summary>
        private void ScrollToRunningWar(War war)
        {
            if (war!=null && war.AttackersLider!=null && war.AttackersLider.CapialProvince!=null)
            {
                CameraController camSelect = GlobalManager.Instance.camSelector;
                if (camSelect != null)
                {
                    camSelect.SetTarget(war.AttackersLider.CapialProvince.Pos);
                }
            }
        }

		/// <summary>
		/// Leaders are compared in both directions, so when A against B exists, B against A counts
		/// as the same war.
		/// </summary>
		private bool IsSameWarExist(War war)
		{
			for(int i = 0; i < runningWars.Count; i++)
			{
				if(runningWars[i].AttackersLider == war.AttackersLider && runningWars[i].DefendersLider == war.DefendersLider)
				{
					return true;
				}

				if(runningWars[i].AttackersLider == war.DefendersLider && runningWars[i].DefendersLider == war.AttackersLider)
				{
					return true;
				}
			}

			return false;
		}


        private void AddWarIconForHuman(GlobalPlayer player, GlobalPlayer other, War war)
        {
        }

        void RemovePeace(GlobalPlayer attacker, GlobalPlayer defender)
        {
            RemovePeaceBetweenLists(attacker.PlayersInBlock, defender.PlayersInBlock);
        }

        /// <summary>
        /// Every attacker is paired with every defender, and both peace kinds are removed for each
        /// pair.
        /// </summary>
        void RemovePeaceBetweenLists(List<GlobalPlayer> attackers, List<GlobalPlayer> defenders)
        {
            for (int i = 0; i < attackers.Count; i++)
            {
                for (int j = 0; j < defenders.Count; j++)
                {
                    peaceHandler.RemovePeaceBetween(attackers[i], defenders[j], PeaceHandler.EPeaceType.AFTER_WAR);
                    peaceHandler.RemovePeaceBetween(attackers[i], defenders[j], PeaceHandler.EPeaceType.NON_AGGRESSION_PACT);
                }
            }
        }

		/// <summary>
		/// Adds without a duplicate check and without touching the players' RunningWars lists.
		/// </summary>
		public void AddRunningWar(War war)
		{
			runningWars.Add(war);
		}

    /// <summary>
    /// Only registered wars are handled. The proposer chooses which side's negotiation starts, and
    /// a proposer who leads neither side only closes the window.
    /// </summary>
    public void TryEndWar(War war,GlobalPlayer negotiationProposer)
    {
        if (runningWars.Contains(war))
        {
            UnityUiRoot.Instance.RunningTheatreWindow.HideWindow();
            if (war.AttackersLider == negotiationProposer)
            {
                war.PeaceNegotiationAttacker.PeacePropose();
            }
            else if (war.DefendersLider == negotiationProposer)
            {
                war.PeaceNegotiationDefender.PeacePropose();
            }
        }
    }

    /// <summary>
    /// Player links are removed before the war leaves runningWars, and OnWarEnded fires only for a
    /// war that was registered.
    /// </summary>
    public void EndWar(War war)
    {
        if (runningWars.Contains(war))
        {
            war.RemoveWarFromPlayers();
            runningWars.Remove(war);

            if (OnWarEnded != null)
            {
                OnWarEnded(war);
			}
		}
	}

	/// <summary>
	/// Existing wars are cleared first, which raises OnWarEnded for each of them. Every loaded war
	/// is then relinked, added to the lists of both leaders' block members and registered. Finally,
	/// the peace data is loaded into the existing handler.
	/// </summary>
	public void LoadValues(WarManagerSaveState source)
	{
        ClearAllWars();
        List<War> allWars = source.RunningWars;

        for (int i = 0; i < allWars.Count; i++)
        {
            War war = allWars[i];
            TheatreOfWar theatre = war.Theatre;

            if (theatre != null)
            {
                // The theatre's back-reference to its war is set again here.
                theatre.War = war;
            }

            war.ReloadReferences();
            
			AddToRunningWars(war.AttackersLider,war);
			AddToRunningWars(war.DefendersLider,war);
			AddRunningWar(war);
		}

        peaceHandler.LoadValues(source.Peace);
    }

    /// <summary>
    /// No events are raised at all when the notification center is missing. Otherwise every war
    /// that has a theatre is announced through OnNewWarStarted, and wars where either side is a
    /// human-supported riot also get a riot notification.
    /// </summary>
    public void NotifyWarsAfterLoad()
    {
        NotificationCenter notificationCenter = GlobalManager.Instance.notificationCenter;
        if (notificationCenter == null)
        {
            return;
        }

        for (int i = 0; i < runningWars.Count; i++)
        {
            // A null war or a war without a theatre is skipped, and the wars after it are still
            // announced.
            if (runningWars[i] == null || runningWars[i].Theatre == null)
            {
                continue;
            }

            TheatreOfWar theatre = runningWars[i].Theatre;
            NotifyTheatreCreated(runningWars[i]);

            if (theatre.LeftSidePlayer.IsRiotControlledByHuman || theatre.RightSidePlayer.IsRiotControlledByHuman)
            {
                notificationCenter.Conditions.WarNotifications.AddSupportedRiotNotification(runningWars[i]);
            }
        }
    }

    /// <summary>
    /// A null leader is ignored. Unlike PlayerAddRunningWars there is no Contains check, so this
    /// relies on being called right after ClearAllWars.
    /// </summary>
    void AddToRunningWars(GlobalPlayer player, War war)
	{
		if(player == null)
		{
			return;
		}

        for (int i = 0; i < player.PlayersInBlock.Count;i++ )
        {
            player.PlayersInBlock[i].RunningWars.Add(war);
        }
	}

    /// <summary>
    /// Iterates backwards because each pass removes an entry. Internal and terror wars also
    /// unregister and destroy their defending leader, which exists only for that war.
    /// </summary>
    void ClearAllWars()
    {
        for (int i = runningWars.Count - 1; i >= 0; i--)
        {
            War war = runningWars[i];
            war.RemoveWarFromPlayers();

            if (war.IsInternalWar || war.IsTerrorWar)
            {
                GlobalManager.Instance.AI.RemoveAI(war.DefendersLider.AIController);
                Destroy(war.DefendersLider.gameObject);
            }

            runningWars.Remove(war);

            if (OnWarEnded != null)
            {
                OnWarEnded(war);
            }
        }
    }

        #region Serialization
        /// <summary>
        /// Carries a snapshot of the manager's wars and peace handler, in both ISerializable form
        /// and raw binary form.
        /// </summary>
        [System.Serializable]
        public class WarManagerSaveState : ISerializable
        {

            public WarManagerSaveState()
            {
                RunningWars = new List<War>();
            }

            /// <summary>
            /// Reads the count first, then one war per indexed key such as "WAR_0" and "WAR_1", and
            /// finally the peace handler.
            /// </summary>
            public WarManagerSaveState(SerializationInfo info, StreamingContext context)
            {
                RunningWars = new List<War>();
                int warCount = info.GetInt32(WARS_COUNT);
                for (int i = 0; i < warCount; i++)
                {
                    War localWar = (War)info.GetValue(string.Format(WAR, i.ToString()), typeof(War));
                    RunningWars.Add(localWar);
                }
                Peace = (PeaceHandler)info.GetValue(PEACE_HANDLER, typeof(PeaceHandler));
            }

            public List<War> RunningWars { get;set; }
            public PeaceHandler Peace { get; set; }


            #region ISerializable Members
            private const string WARS_COUNT = "WARS_COUNT";
            private const string WAR = "WAR_{0}";
            private const string PEACE_HANDLER = "PEACE_HANDLER";

            /// <summary>
            /// When RunningWars is null nothing is written, not even the peace handler.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (RunningWars == null)
                {
                    return;
                }

                int warsCount = RunningWars.Count;
                info.AddValue(WARS_COUNT, warsCount);
                for (int i = 0; i < warsCount;i++)
                {
                    info.AddValue(string.Format(WAR, i.ToString()), RunningWars[i]);
                }

                info.AddValue(PEACE_HANDLER, Peace);
            }

            #endregion

            #region binary Serialization
            /// <summary>
            /// Binary layout: war count, each war, then the peace handler. LoadObject reads the
            /// same order.
            /// </summary>
            internal void SaveObject(BinaryWriter writer)
            {
                if (RunningWars == null)
                {
                    return;
                }

                int warsCount = RunningWars.Count;
                writer.Write(warsCount);
                for (int i = 0; i < warsCount; i++)
                {
                    RunningWars[i].SaveObject(writer);
                }

                Peace.SaveObject(writer);
            }

            /// <summary>
            /// Always builds a fresh list and a fresh PeaceHandler, so nothing from a previous
            /// state carries over.
            /// </summary>
            internal void LoadObject(BinaryReader reader)
            {
                RunningWars = new List<War>();

                int warCount = reader.ReadInt32();
                for (int i = 0; i < warCount; i++)
                {
                    War war = new War();
                    war.LoadObject(reader);
                    RunningWars.Add(war);
                }

                Peace = new PeaceHandler();
                Peace.LoadObject(reader);
            }
            #endregion
        }

        /// <summary>
        /// Only decodes a state; the wars take effect when the state is passed to LoadValues.
        /// </summary>
        internal WarManagerSaveState LoadObject(BinaryReader reader)
        {
            WarManagerSaveState state = new WarManagerSaveState();

            state.LoadObject(reader);

            return state;
        }

        /// <summary>
        /// The list is copied so that later changes to runningWars do not alter it, but the wars
        /// and the peace handler are the live objects.
        /// </summary>
        internal void SaveObject(BinaryWriter writer)
        {
            WarManagerSaveState state = new WarManagerSaveState();

            state.RunningWars = new List<War>(runningWars);
            state.Peace = peaceHandler;

            state.SaveObject(writer);
        }

        /// <summary>
        /// Same snapshot as SaveObject: a new list holding the live wars, plus the live peace
        /// handler.
        /// </summary>
        public WarManagerSaveState GetManagerSaveState()
        {
            return new WarManagerSaveState()
            {
                RunningWars = new List<War>(runningWars),
                Peace = peaceHandler
            };
        }

        #endregion
    }
