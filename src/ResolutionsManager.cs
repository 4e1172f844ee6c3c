/*
 * Runs a council of countries that votes on resolution proposals, started from the daily timer
 * loop. Tick runs five steps in a fixed order: elections, cooldowns, open votes, AI proposals,
 * then expiry of approved resolutions. These steps share four collections: the members, the open
 * votes keyed by the player who started them, the approved resolutions, and the per-member
 * cooldowns. Proposals enter through AddResolutionProposition, are recounted each tick by
 * HandleVotes, and on finishing move into or out of ApprovedResolutions. State is saved either as
 * a raw binary stream or through ResolutionsManagerSaveState, which stores players by save IDs
 * that shift temporary players by a fixed offset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/**
 * This is an entity that represents the whole Unity Nations
 * It has the list of Countries that are the current members
 * and the current resolutions from pull, either active or waiting for pull
 */
public class ResolutionsManager : MonoBehaviour, ITick, iSaver 
{
    /// <summary>
    /// Start registers the manager on this timer loop, so Tick runs once per update of it, and
    /// every "time" counter in this class counts those ticks.
    /// </summary>
    private static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;
    /// <summary>
    /// Added to a temporary player's ID on save and subtracted on load, so temporary and regular
    /// players share one int range. Any regular ID at or above this value would be read back as a
    /// temporary player. For example, temporary player 3 is saved as 10003.
    /// </summary>
    private const int SAVE_TEMP_PLAYER_ID_OFFSET = 10000;

    [SerializeField] private UnitedNationsLocalization localization;
    /// <summary>
    /// The upper bound on seats. ChooseNewMembers fills seats in economy-ranking order and leaves
    /// fewer when the ranking runs out of existing players.
    /// </summary>
    [SerializeField] private int membersAmount = 5;
    [SerializeField] private int cadenceDuration = 100;
    /// <summary>
    /// Ticks left until the next election; HandleCadence counts it down and re-elects at zero or
    /// below. It also gates proposals: CheckIfCanPropose and HandleAIPropositions need the voting
    /// time to be strictly less than this value, so a vote started now is shorter than the time
    /// left before the council changes.
    /// </summary>
    [SerializeField] private int nextElectionTime;

    [SerializeField] private int daysBetweenAiPropositions = 100;
    /// <summary>
    /// Starts at -1 until StartNew or OnStart sets it to DaysBetweenAiPropositions.
    /// HandleAIPropositions treats any value at or below zero as due.
    /// </summary>
    [SerializeField] private int nextAiPropositionTime = -1;
    /// <summary>
    /// Maps the share of council seats, from 0 to 1, held by AI members that would accept a
    /// proposal to the chance that the AI files it. CheckIfShouldProposeBySupportersPercentage
    /// evaluates this curve.
    /// </summary>
    [SerializeField] private AnimationCurve aiProposeProbabilityBySupport = new AnimationCurve();

    /// <summary>
    /// HandleEvents starts these events after each finished vote, on members who supported and on
    /// members who did not. StartEvent silently skips an ID that finds no event, or an event with
    /// no options.
    /// </summary>
    [SerializeField] private string eventToStartOnSupporters = string.Empty;
    [SerializeField] private string eventToStartOnHaters = string.Empty;

    [SerializeField] private string resolutionPopupTitleKey = "UN_VOTING_POPUP_TITLE";
    [SerializeField] private string resolutionPopupTextKey = "UN_VOTING_POPUP_TEXT";
    [SerializeField] private string resolutionCancelPopupTextKey = "UN_VOTING_CANCEL_POPUP_TEXT";
    [SerializeField] private string resolutionPopupFailTitleKey = "UN_VOTING_POPUP_FAIL_TITLE";
    [SerializeField] private string resolutionPopupFailTextKey = "UN_VOTING_POPUP_FAIL_TEXT";
    [SerializeField] private string resolutionCancelPopupFailTextKey = "UN_VOTING_CANCEL_POPUP_FAIL_TEXT";
    [SerializeField] private string aiProposedText = "UN_AI_PROPOSED_POPUP_TEXT";
    [SerializeField] private string aiProposedTitle = "UN_AI_PROPOSED_POPUP_TITLE";
    [SerializeField] private string aiProposedCancelText = "UN_AI_PROPOSED_CANCEL_POPUP_TEXT";
    [SerializeField] private string showWIndowPopupButtonKey = "SHOW_UN_WINDOW_BUTTON";

    /// <summary>
    /// A new vote gets this many ticks outside the tutorial, and VotingTimeTutorial inside it.
    /// RefreshPropositions restarts surviving votes with this value regardless of the tutorial
    /// flag.
    /// </summary>
    [SerializeField] private int votingTime = 10;
    [SerializeField] private int votingTimeTutorial = 10;

    [SerializeField] private float pointsToAcceptProposition = 10f;
    /// <summary>
    /// Written onto a player's existing PlayersOnCooldown entry when a vote they keyed finishes or
    /// when they cancel a vote. A player with no entry gets no cooldown.
    /// </summary>
    [SerializeField] private int cooldownTimeAfterProposition = 10;

    [SerializeField] private int propositionCost = 200;
    [SerializeField] private int propositionActionPointsCost = 5;

    [SerializeField] private int lobbyCostPerPlayer = 100;
    [SerializeField] private int lobbyApCostPerPlayer = 20;
    [SerializeField] private int lobbyCooldown = 100;
    [SerializeField] private float lobbyAdditionalPoints = 10;
    [SerializeField] [Range(0f, 1f)] private float lobbySuccessProbability = 0.5f;

    private GlobalManager currentManager;

    /// <summary>
    /// Seats of the current council. IsMember checks this list, and only players in it count toward
    /// support or get a vote from HandleVotes.
    /// </summary>
    [SerializeField] private List<GlobalPlayer> currentMembers = new List<GlobalPlayer>();
    /// <summary>
    /// The full set of authored definitions. GetAvailableResolutions filters it for the tutorial,
    /// and StartNew resets per-game state kept on these shared assets.
    /// </summary>
    [SerializeField] private List<ResolutionDefinition> availableResolutions = new List<ResolutionDefinition>();

    /// <summary>
    /// Resolutions in force. A cancel vote reuses the approved object itself as its proposition, so
    /// the same instance can sit here and in CurrentPropositions at once.
    /// </summary>
    [SerializeField] private List<ResolutionProposition> approvedResolutions = new List<ResolutionProposition>();
    /// <summary>
    /// ChooseNewMembers refills this with one zero-duration entry per member at each election.
    /// GetProposerCooldown reports 0 for anyone without an entry.
    /// </summary>
    private List<PlayerCooldown> playersOnCooldown = new List<PlayerCooldown>();
    /// <summary>
    /// Open votes keyed by the player who started them, which is the Proposer, or the
    /// CancelProposer for a cancel vote, so a player runs at most one vote at a time.
    /// Dictionary.Add throws on a repeated key, and AddResolutionProposition avoids that through
    /// AlreadyProposed.
    /// </summary>
    private Dictionary<GlobalPlayer, ResolutionProposition> currentPropositions = new Dictionary<GlobalPlayer, ResolutionProposition>();


    public UnitedNationsLocalization Localization
    {
        get { return localization; }
        set { localization = value; }
    }

    // Number of members in the UN at each cadence
    public int MembersAmount
    {
        get { return membersAmount; }
        set { membersAmount = value; }
    }
    // How many days will the members persist before a new chance of replacement
    public int CadenceDuration
    {
        get { return cadenceDuration; }
        set { cadenceDuration = value; }
    }
    // How many days till the next cadence (replacement)
    public int NextElectionTime 
    {
        get { return nextElectionTime; }
        private set { nextElectionTime = value; }
    }
    /// <summary>
    /// An absolute timer time, set when an election happens in HandleCadence and recomputed in
    /// LoadValues. ForceNewCadence resets NextElectionTime but leaves this value as it was.
    /// </summary>
    public int DayWhenBeNextElection { get; set; }

    public int DaysBetweenAiPropositions
    {
        get { return daysBetweenAiPropositions; }
        set { daysBetweenAiPropositions = value; }
    }

    public int NextAiPropositionTime
    {
        get { return nextAiPropositionTime; }
        private set { nextAiPropositionTime = value; }
    }

    public AnimationCurve AiProposeProbabilityBySupport
    {
        get { return aiProposeProbabilityBySupport; }
        set { aiProposeProbabilityBySupport = value; }
    }

    public string EventToStartOnSupporters
    {
        get { return eventToStartOnSupporters; }
        set { eventToStartOnSupporters = value; }
    }

    public string EventToStartOnHaters
    {
        get { return eventToStartOnHaters; }
        set { eventToStartOnHaters = value; }
    }

    // localization key of title of voting successful
    public string ResolutionPopupTitleKey
    {
        get { return resolutionPopupTitleKey; }
        set { resolutionPopupTitleKey = value; }
    }
    // localization key of voting successful popup text
    public string ResolutionPopupTextKey
    {
        get { return resolutionPopupTextKey; }
        set { resolutionPopupTextKey = value; }
    }
    // localization key of title of voting fail
    public string ResolutionPopupFailTitleKey
    {
        get { return resolutionPopupFailTitleKey; }
        set { resolutionPopupFailTitleKey = value; }
    }
    // localization key of voting fail popup text
    public string ResolutionPopupFailTextKey
    {
        get { return resolutionPopupFailTextKey; }
        set { resolutionPopupFailTextKey = value; }
    }
    // localization key of ai proposed popup text
    public string AiProposedText
    {
        get { return aiProposedText; }
        set { aiProposedText = value; }
    }
    // localization key of ai proposed popup title
    public string AiProposedTitle
    {
        get { return aiProposedTitle; }
        set { aiProposedTitle = value; }
    }
    // localization key of ai proposed popup text (for cancel vote)
    public string AiProposedCancelText
    {
        get { return aiProposedCancelText; }
        set { aiProposedCancelText = value; }
    }
    // How many days the members have to vote
    public int VotingTime
    {
        get { return votingTime; }
        set { votingTime = value; }
    }

    public int VotingTimeTutorial
    {
        get { return votingTimeTutorial; }
        set { votingTimeTutorial = value; }
    }

    // Notification what new resolution was added
    public bool IsNewResolutionProposed { get; set; }

    public float PointsToAcceptProposition
    {
        get { return pointsToAcceptProposition; }
        set { pointsToAcceptProposition = value; }
    }

    public int CooldownTimeAfterProposition
    {
        get { return cooldownTimeAfterProposition; }
        set { cooldownTimeAfterProposition = value; }
    }
    // How much it cost the cost to propose a resolution
    public int PropositionCost
    {
        get { return propositionCost; }
        set { propositionCost = value; }
    }

    public int PropositionActionPointsCost
    {
        get { return propositionActionPointsCost; }
        set { propositionActionPointsCost = value; }
    }

    public int LobbyCostPerPlayer
    {
        get { return lobbyCostPerPlayer; }
        set { lobbyCostPerPlayer = value; }
    }

    public int LobbyApCostPerPlayer
    {
        get { return lobbyApCostPerPlayer; }
        set { lobbyApCostPerPlayer = value; }
    }

    public int LobbyCooldown
    {
        get { return lobbyCooldown; }
        set { lobbyCooldown = value; }
    }

    public float LobbyAdditionalPoints
    {
        get { return lobbyAdditionalPoints; }
        set { lobbyAdditionalPoints = value; }
    }

    public float LobbySuccessProbability
    {
        get { return lobbySuccessProbability; }
        set { lobbySuccessProbability = value; }
    }

    /// <summary>
    /// HandleCooldowns lowers this by one per tick and stops at zero; nothing else in this class
    /// sets it except StartNew and LoadCooldowns.
    /// </summary>
    public int CurrentLobbyCooldown { get; set; }

    public List<GlobalPlayer> CurrentMembers
    {
        get { return currentMembers; }
        set { currentMembers = value; }
    }

    public List<ResolutionDefinition> AvailableResolutions
    {
        get { return availableResolutions; }
        set { availableResolutions = value; }
    }

    /// <summary>
    /// A lazy cache built by GetAvailableResolutions. StartNew sets it back to null so the tutorial
    /// filter is applied again for the next game.
    /// </summary>
    private List<ResolutionDefinition> AvailableResolutionDefinitions { get; set; }

    public List<ResolutionProposition> ApprovedResolutions
    {
        get { return approvedResolutions; }
        set { approvedResolutions = value; }
    }

    public List<PlayerCooldown> PlayersOnCooldown
    {
        get { return playersOnCooldown; }
        set { playersOnCooldown = value; }
    }

    public Dictionary<GlobalPlayer, ResolutionProposition> CurrentPropositions
    {
        get {  return currentPropositions; }
        set {  currentPropositions = value; }
    }

    /// <summary>
    /// Reads the GlobalManager singleton on each access.
    /// </summary>
    private GlobalManager CurrentManager
    {
        get { return GlobalManager.Instance; }
    }

    private GlobalPlayer HumanPlayer
    {
        get { return CurrentManager.Player; }
    }

    /// <summary>
    /// A per-player countdown in ticks. A duration of 0 means the player may propose again.
    /// </summary>
    public class PlayerCooldown
    {
        public PlayerCooldown() { }

        public PlayerCooldown(GlobalPlayer player)
        {
            Player = player;
            Duration = 0;
        }

        public int Duration { get; set; }
        /// <summary>
        /// LoadCooldowns resolves this ID into Player through GetPlayerFromID. Entries built by the
        /// constructor leave it at 0.
        /// </summary>
        public int PlayerId { get; set; }
        public GlobalPlayer Player { get; set; }

        /// <summary>
        /// Clamped at zero, so extra ticks after expiry leave the duration at 0 rather than going
        /// negative.
        /// </summary>
        public void Decrease()
        {
            if(Duration > 0)
            {
                Duration--;
            }
        }

        /// <summary>
        /// Writes the save ID, which includes the temporary-player offset, and then the duration.
        /// SavePlayersOnCooldown instead writes the raw ID, so the two formats are not
        /// interchangeable.
        /// </summary>
        internal void SaveObject(BinaryWriter writer)
        {
            writer.Write(ResolutionsManager.GetPlayerSaveID(Player));
            writer.Write(Duration);
        }
    }

    /// <summary>
    /// Raised at the end of ChooseNewMembers, after members, open votes and cooldowns have all been
    /// rebuilt for the new council.
    /// </summary>
    public event Action OnUnitedNationNewCadence;

#region ITick

    /// <summary>
    /// An election runs first so that it can drop votes from players who lost their seat before
    /// those votes are recounted. Open votes are handled before AI proposals, so a vote the AI
    /// files this tick is counted once inside AddResolutionProposition but not shortened until the
    /// next tick. Expiry runs last, so a resolution approved this tick already loses one unit of
    /// TimeDuration in the same tick.
    /// </summary>
    public void Tick()
    {
       HandleCadence();
       HandleCooldowns();
       HandleCurrentPropositions();
       HandleAIPropositions();
       HandleApprovedResolutions();
    }

#endregion

#region AddRemove resolutions

    /// <summary>
    /// Files a normal proposal rather than a cancel vote.
    /// </summary>
    public void AddResolutionProposition(ResolutionProposition resolutionProposition)
    {
        AddResolutionProposition(resolutionProposition, false);
    }

    /// <summary>
    /// Charges the initiator and opens the vote only when the proposition says the initiator can
    /// pay and CheckIfCanPropose passes. HandleVotes runs on the proposition in every case, so even
    /// a rejected proposition has its supporter list updated from the AI members.
    /// </summary>
    public void AddResolutionProposition(ResolutionProposition resolutionProposition, bool asCancel)
    { 
        // The paying player is also the dictionary key, so a cancel vote charges and blocks the
        // CancelProposer, not the author of the resolution.
        GlobalPlayer proposer = asCancel ? resolutionProposition.CancelProposer : resolutionProposition.Proposer;
        bool canAfford = resolutionProposition.CanAffordToPropose(proposer);
        bool isNotTutorial = !GlobalManager.Instance.Scenario.isTutorial;
        var alreadyApproved = ApprovedResolutions.Contains(resolutionProposition);

        if (canAfford && CheckIfCanPropose(proposer))
        {
            // The costs come from the proposition's own PropositionCost and
            // ActionPointsPropositionCost, not from this manager's propositionCost fields.
            proposer.Economy.Money.ParameterValue -= resolutionProposition.PropositionCost;
            proposer.ActionPoints.ParameterValue -= resolutionProposition.ActionPointsPropositionCost;

            resolutionProposition.VotingTime = isNotTutorial ? VotingTime : VotingTimeTutorial;
            resolutionProposition.VoteForCancel = asCancel;
            // Clears supporters left over from an earlier vote on the same object, which happens
            // when an approved resolution is reused for a cancel vote. The initiator then becomes
            // the only supporter.
            if (resolutionProposition.SupportersList != null)
            {
                resolutionProposition.SupportersList.Clear();
            }
            resolutionProposition.AddSupporter(proposer);

            // CheckIfCanPropose has just ruled out a player who already has an open vote, so this
            // Add does not hit a repeated key.
            CurrentPropositions.Add(proposer, resolutionProposition);
            IsNewResolutionProposed = true;
            // AiProposedPopup returns without a popup when the initiator is the human player.
            AiProposedPopup(resolutionProposition);
        }

        // Counts the AI members' stances at once, so support is visible before the first tick
        // processes the vote.
        HandleVotes(resolutionProposition);
    }

    /// <summary>
    /// Each supporter who holds a seat adds an equal share of 100. Supporters without a seat add
    /// nothing, and an empty council gives 0. For example, with 5 members each share is 20, so 3
    /// seated supporters give 60.
    /// </summary>
    public float GetSupportPercentage(ResolutionProposition resolutionProposition)
    {
        float result = 0f;
        if (CurrentMembers.Count > 0)
        {
            float percentagePerPlayer = 100f / CurrentMembers.Count;
            List<GlobalPlayer> supportersIdList = resolutionProposition.SupportersList;
            for (int i = 0; i < supportersIdList.Count; i++)
            {
                if (IsMember(supportersIdList[i]))
                {
                    result += percentagePerPlayer;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Matches only by ResolutionId, so any approved proposition of this definition counts,
    /// whatever its targets or proposer.
    /// </summary>
    public bool ResoutionIsActive(ResolutionDefinition definition)
    {
        for (int i = 0; i < approvedResolutions.Count; i++)
        {
            if(approvedResolutions[i].ResolutionId == definition.ResolutionId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// All four conditions must hold: the player is a seated member, the vote would end before the
    /// election, the player has no cooldown, and the player has no open vote. For example, with
    /// VotingTime 10, a NextElectionTime of 10 refuses and 11 allows.
    /// </summary>
    public bool CheckIfCanPropose(GlobalPlayer proposer)
    {
        return proposer != null && IsMember(proposer)
            && GetVotingTime() < NextElectionTime
            && GetProposerCooldown(proposer) == 0
            && !AlreadyProposed(proposer);
    }

    /// <summary>
    /// Gives false for a definition that cannot be disabled, and for one with any open vote,
    /// proposal or cancel, sharing its ResolutionId.
    /// </summary>
    public bool CheckIfCancelCanBeProposed(ResolutionDefinition proposition)
    {
        if(proposition.CannotBeDisabled)
        {
            return false;
        }

        foreach (ResolutionProposition currentProposition in CurrentPropositions.Values)
        {
            if(currentProposition.ResolutionId == proposition.ResolutionId)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsMember(GlobalPlayer player)
    {
        return CurrentMembers.Contains(player);
    }

    /// <summary>
    /// True only when the player is a dictionary key, so it catches both a player's own proposal
    /// and a cancel vote the player started.
    /// </summary>
    public bool AlreadyProposed(GlobalPlayer proposer)
    {
        if (proposer == null)
        {
            return false;
        }
        ResolutionProposition proposition = null;
        return CurrentPropositions.TryGetValue(proposer, out proposition);
    }

    /// <summary>
    /// Returns null for a null player or a player with no open vote.
    /// </summary>
    public ResolutionProposition GetPropositionFromPlayer (GlobalPlayer proposer)
    {
        if (proposer == null)
        {
            return null;
        }
        ResolutionProposition proposition = null;
        CurrentPropositions.TryGetValue(proposer, out proposition);
        return proposition;
    }


    /// <summary>
    /// Creates a new ScriptableObject instance on every call, and returns null for a type with no
    /// case.
    /// </summary>
    public ResolutionCondition GetCondition(ResolutionCondition.ConditionType conditionType)
    {
        ResolutionCondition condition = null;
        switch (conditionType)
        {
            case ResolutionCondition.ConditionType.HIGH_WARMONGER:
                condition = ScriptableObject.CreateInstance<ConditionWarmonger>();
                break;

            case ResolutionCondition.ConditionType.POLITICAL_SYSTEM:
                condition = ScriptableObject.CreateInstance<ConditionPoliticalSystem>();
                break;

            case ResolutionCondition.ConditionType.ECONOMIC_DEVELOPMENT:
                condition = ScriptableObject.CreateInstance<ConditionEconomicDevelopment>();
                break;
        }
        return condition;
    }

    /// <summary>
    /// Creates a new effect instance on each call, and returns null for any effect type not listed.
    /// </summary>
    public ResolutionEffect GetEffect(ResolutionEffect.EffectType resolutionEffect)
    {
        ResolutionEffect effect = null;
        switch (resolutionEffect)
        {
            case ResolutionEffect.EffectType.CASUS_BELLI:
                effect = ScriptableObject.CreateInstance<CasusBelliEffect>();
                break;
            
            case ResolutionEffect.EffectType.ATTACK_TARGET:
                effect = ScriptableObject.CreateInstance<AttackByDemocracyEffect>();
                break;

            case ResolutionEffect.EffectType.DEMILITARIZATION:
                effect = ScriptableObject.CreateInstance<DemilitarizationEffect>();
                break;

            case ResolutionEffect.EffectType.UNHAPPY_CULTURE:
                effect = ScriptableObject.CreateInstance<UnhappyFromCultureEffect>();
                break;

            case ResolutionEffect.EffectType.UNHAPPY_CIVILIZATION:
                effect = ScriptableObject.CreateInstance<UnhappyFromCivilizationEffect>();
                break;

            case ResolutionEffect.EffectType.TRIGGER_EVENT:
                effect = ScriptableObject.CreateInstance<TriggerEventEffect>();
                break;

            case ResolutionEffect.EffectType.START_PROJECT:
                effect = ScriptableObject.CreateInstance<StartProjectEffect>();
                break;

            case ResolutionEffect.EffectType.START_FUNDING:
                effect = ScriptableObject.CreateInstance<StartFundingEffect>();
                break;
        }
        return effect;
    }

    /// <summary>
    /// Returns the first matching entry's duration, or 0 when the player has no entry.
    /// </summary>
    public int GetProposerCooldown(GlobalPlayer proposer)
    {
        for (int i = 0; i < PlayersOnCooldown.Count; i++)
        {
            PlayerCooldown playerCooldown = PlayersOnCooldown[i];
            if(playerCooldown.Player == proposer)
            {
                return playerCooldown.Duration;
            }
        }
        return 0;
    }

    /// <summary>
    /// The proposition is removed under its proposer key, which is the CancelProposer for a cancel
    /// vote and the Proposer otherwise. The cooldown is applied to the player who
    /// cancels, not to the proposer. Nothing happens if the initiator is not a member or the key is
    /// missing.
    /// </summary>
    public void CancelVoting(GlobalPlayer cancelInitiator, ResolutionProposition proposition)
    {
        // The key is chosen by the same rule AddResolutionProposition used to store the vote.
        // Remove returns false when no vote is stored under that key, and then nothing else
        // changes.
        GlobalPlayer proposer = proposition.VoteForCancel ? proposition.CancelProposer : proposition.Proposer;
        if (IsMember(cancelInitiator) && CurrentPropositions.Remove(proposer))
        {
            // A cancel vote's proposition is the approved resolution itself, so clearing the flag
            // returns that still-approved object to a normal state.
            proposition.VoteForCancel = false;
            AddCooldownAfterProposition(cancelInitiator);
        }
    }

    /// <summary>
    /// Return list of players that affected by resolutions with passed resolution definition id
    /// </summary>
    public List<GlobalPlayer> GetPlayersAffectedBy(GlobalPlayer proposer, string definitionId)
    {
        // Open votes contribute their DefinedTargetPlayers and approved ones their TargetPlayers.
        // AddRange keeps repeats, so one player named by several resolutions appears once per
        // resolution.
        List<GlobalPlayer> players = new List<GlobalPlayer>();

        foreach (GlobalPlayer player in CurrentPropositions.Keys)
        {
            ResolutionProposition resolutionValue = CurrentPropositions[player];
            if (resolutionValue.ResolutionId == definitionId)
            {
                players.AddRange(resolutionValue.DefinedTargetPlayers);
            }
        }

        for (int i = 0; i < ApprovedResolutions.Count; i++)
        {
            ResolutionProposition resolutionValue = ApprovedResolutions[i];
            if (resolutionValue.ResolutionId == definitionId)
            {
                players.AddRange(resolutionValue.TargetPlayers);
            }
        }

        return players;
    }

    public bool ResolutionExists(GlobalPlayer proposer, GlobalPlayer target, ResolutionEffect.EffectType effectType)
    {
        // True when the proposer has at least one proposition that matches both the target and the
        // effect type, including open votes as well as approved resolutions.
        List<ResolutionProposition> resolutions = GetApprovedResolutions(proposer, target, effectType);
        return resolutions.Count > 0;
    }

    public List<ResolutionProposition> GetApprovedResolutions(GlobalPlayer proposer, GlobalPlayer target, ResolutionEffect.EffectType effectType)
    {
        // The first filter draws from both ApprovedResolutions and open votes, so the result can
        // include resolutions still being voted on. The later filters only narrow that list.
        List<ResolutionProposition> result = GetResolutionsProposedBy(proposer);
        result = GetResolutionsForTarget(target, result);
        result = GetResolutionsWithEffect(result, effectType);
        return result;
    }

    /// <summary>
    /// The tutorial flag is read once, when the cache is first built. Later calls return the same
    /// list object until StartNew clears it.
    /// </summary>
    public List<ResolutionDefinition> GetAvailableResolutions()
    {
        if (AvailableResolutionDefinitions == null)
        {
            AvailableResolutionDefinitions = new List<ResolutionDefinition>();
            bool isTutorial = GlobalManager.Instance.Scenario.isTutorial;
            if (isTutorial)
            {
                AvailableResolutionDefinitions.AddRange(AvailableResolutions.FindAll((obj) => { return !obj.HideInTutorial; })); // all without hide in tutorial
            }
            else
            {
                AvailableResolutionDefinitions.AddRange(AvailableResolutions); // all
            }
        }
        return AvailableResolutionDefinitions;
    }

    public bool CheckIfCanProposeResolution(GlobalPlayer proposer, ResolutionDefinition resolutionDefinition)
    {
        // Counts the proposer's own approved and open propositions of this definition, matched
        // through Proposer only.
        List<ResolutionProposition> propositionsWithCurrentDefinitionId = GetResolutionsProposedBy(proposer, resolutionDefinition.ResolutionId);
        bool targetWasSelected = resolutionDefinition.TargetSelectedByPlayer;
        if (!targetWasSelected)
        {
            // does not need any target select all resolutions can be unique
            return propositionsWithCurrentDefinitionId.Count == 0;
        }
        // this resolution requires a target selection, resolutions of this definition can be repeated with different targets
        // player can propose more than one resolution with current resolution id (propositionsWithCurrentDefinitionId)
        // check if is number of player for which this resolutions not proposed is more than 0
        List<GlobalPlayer> playersWithoutResolutionOfCurrentDefinition = GetPlayersAffectedBy(proposer, resolutionDefinition.ResolutionId);
        // count of countries
        int allPlayerCount = CurrentManager.Countries.Gplayers.Count;
        // Compares the number of target entries already claimed by this definition with the number
        // of countries, and repeated players each count. For example, with 8 countries and 8
        // entries, no further proposal of this definition is allowed.
        return playersWithoutResolutionOfCurrentDefinition.Count < allPlayerCount;
    }

    public List<ResolutionProposition> GetResolutionsProposedBy(GlobalPlayer proposer)
    {
        return GetResolutionsProposedBy(proposer, null);
    }

    /// <summary>
    /// Approved resolutions come first in the result, followed by a snapshot of the open votes
    /// taken as a new list from the dictionary values.
    /// </summary>
    public List<ResolutionProposition> GetResolutionsProposedBy(GlobalPlayer proposer, string resolutionId)
    {
        List<ResolutionProposition> result = GetResolutionsProposedBy(proposer, resolutionId, ApprovedResolutions);
        result.AddRange(GetResolutionsProposedBy(proposer, resolutionId, new List<ResolutionProposition>(CurrentPropositions.Values)));
        return result;
    }

    /// <summary>
    /// A null resolutionId matches every id. Only Proposer is compared, so a cancel vote is
    /// attributed to the resolution's author, not to its CancelProposer.
    /// </summary>
    public List<ResolutionProposition> GetResolutionsProposedBy(GlobalPlayer proposer, string resolutionId, List<ResolutionProposition> propositionsList)
    {
        List<ResolutionProposition> result = new List<ResolutionProposition>();
        for (int i = 0; i < propositionsList.Count; i++)
        {
            ResolutionProposition resolution = propositionsList[i];
            if (resolutionId != null && resolution.ResolutionId != resolutionId)
            {
                continue;
            }
            if (resolution.Proposer == proposer)
            {
                result.Add(resolution);
            }
        }
        return result;
    }

    public List<ResolutionProposition> GetResolutionsWithEffect(ResolutionEffect.EffectType effectType)
    {
        return GetResolutionsWithEffect(ApprovedResolutions, effectType);
    }

    /// <summary>
    /// Keeps a resolution when GetResolutionEffects finds at least one effect of the given type.
    /// </summary>
    public List<ResolutionProposition> GetResolutionsWithEffect(List<ResolutionProposition> resolutionsList, ResolutionEffect.EffectType effectType)
    {
        List<ResolutionProposition> result = new List<ResolutionProposition>();
        for (int i = 0; i < resolutionsList.Count; i++)
        {
            ResolutionProposition resolution = resolutionsList[i];
            List<ResolutionEffect> resolutionEffects = resolution.GetResolutionEffects(effectType);
            if (resolutionEffects.Count > 0)
            {
                result.Add(resolution);
            }
        }
        return result;
    }

    public List<ResolutionProposition> GetResolutionsForTarget(GlobalPlayer target)
    {
        return GetResolutionsForTarget(target, ApprovedResolutions);
    }

    /// <summary>
    /// Runs backwards through the approved resolutions and skips null entries. Only resolutions
    /// whose targets were not chosen by a player get their targets updated.
    /// </summary>
    public void UpdateResolutionsForTarget(GlobalPlayer target)
    {
        List<ResolutionProposition> resolutionsList = ApprovedResolutions;
        for (int i = resolutionsList.Count - 1; i >= 0; i--)
        {
            ResolutionProposition proposition = resolutionsList[i];
            if(proposition != null && !proposition.TargetSelectedByPlayer)
            {
                proposition.UpdateTarget(target);
            }
        }
    }

    /// <summary>
    /// Membership is decided entirely by the proposition's IsPlayerAsTarget.
    /// </summary>
    public List<ResolutionProposition> GetResolutionsForTarget(GlobalPlayer target, List<ResolutionProposition> resolutionsList)
    {
        List<ResolutionProposition> result = new List<ResolutionProposition>();
        for (int i = 0; i < resolutionsList.Count; i++)
        {
            ResolutionProposition resolution = resolutionsList[i];
            if (resolution.IsPlayerAsTarget(target))
            {
                result.Add(resolution);
            }
        }
        return result;
    }

    /// <summary>
    /// True when the proposer has an approved resolution or an open vote with an ATTACK_TARGET
    /// effect that names this player as a target.
    /// </summary>
    public bool IsPlayerAffectByCasusBelliResolution(GlobalPlayer player, GlobalPlayer proposer)
    {
        List<ResolutionProposition> activeAttackTargetResolutions = GetApprovedResolutions(proposer, player, ResolutionEffect.EffectType.ATTACK_TARGET);
        return activeAttackTargetResolutions != null && activeAttackTargetResolutions.Count > 0;
    }

    /// <summary>
    /// Looks only at approved resolutions, from any proposer, and checks each one's
    /// HaveAttackTargetEffect flag together with its target list.
    /// </summary>
    public bool IsPlayerAffectByCasusBelliResolution(GlobalPlayer player)
    {
        List<ResolutionProposition> resoultionsList = ApprovedResolutions;
        for (int i = 0; i < resoultionsList.Count; i++)
        {
            if (resoultionsList[i].HaveAttackTargetEffect && resoultionsList[i].IsPlayerAsTarget(player))
            {
                return true;
            }
        }
        return false;
    }

#endregion

    /// <summary>
    /// A new game starts with no council, votes, resolutions or cooldowns; the first tick elects
    /// the members. The lobby points and active flags left on the shared assets are cleared.
    /// </summary>
    public void StartNew()
    {
        CurrentMembers.Clear();
        CurrentPropositions.Clear();
        ApprovedResolutions.Clear();
        PlayersOnCooldown.Clear();
        // Zero, together with the emptied member list, makes the first HandleCadence run an
        // election.
        nextElectionTime = 0;
        NextAiPropositionTime = DaysBetweenAiPropositions;
        CurrentLobbyCooldown = 0;
        AvailableResolutionDefinitions = null;
        for (int i = 0; i < availableResolutions.Count; i++)
        {
            availableResolutions[i].Rating.LobbyPoints.Clear();
            for (int j = 0; j < availableResolutions[i].Effects.Count; j++)
            {
                // Null effect slots in a definition are skipped, not cleared.
                if (availableResolutions[i].Effects[j] != null)
                {
                    availableResolutions[i].Effects[j].AlreadyActive = false;
                }
            }
        }
    }

    /// <summary>
    /// Picks the tutorial or normal voting length from the scenario flag. CheckIfCanPropose and
    /// HandleAIPropositions compare its result against NextElectionTime.
    /// </summary>
    public int GetVotingTime()
    {
        bool isTutorial = CurrentManager.Scenario.isTutorial;
        int currentVotingTime = isTutorial ? VotingTimeTutorial : VotingTime;
        return currentVotingTime;
    }

#region SaveLoad

    /// <summary>
    /// The order is election countdown, members, cooldowns, open votes, then approved resolutions.
    /// LoadState reads in exactly this order, so the two methods must change together.
    /// </summary>
    public void SaveState(BinaryWriter bw)
    {
        bw.Write(nextElectionTime);
        SaveMembers(bw);
        SavePlayersOnCooldown(bw);
        SavePropositionDictionary(CurrentPropositions, bw);
        SavePropositionList(ApprovedResolutions, bw);
    }

    /// <summary>
    /// Each loader appends to the existing collections without clearing them, so LoadState expects
    /// empty ones, for example after StartNew. A proposer already present as a key would make the
    /// dictionary Add throw.
    /// </summary>
    public void LoadState(BinaryReader br)
    {
        nextElectionTime = br.ReadInt32();

        LoadMembers(br);
        LoadPlayersOnCooldown(br);
        LoadPropositionDictionary(CurrentPropositions, br);
        LoadPropositionList(ApprovedResolutions, br);
    }

    /// <summary>
    /// Writes the count first and then one record per open vote, in the dictionary's enumeration
    /// order. The keys are not written.
    /// </summary>
    private void SavePropositionDictionary(Dictionary<GlobalPlayer, ResolutionProposition> propositionsDictionary, BinaryWriter bw)
    {
        bw.Write(propositionsDictionary.Count);
        foreach (ResolutionProposition currentProposition in propositionsDictionary.Values)
        {
            SaveResolution(currentProposition, bw);
        }
    }

    private void SavePropositionList(List<ResolutionProposition> propositionList, BinaryWriter bw)
    {
        bw.Write(propositionList.Count);
        for (int i = 0; i < propositionList.Count; i++)
        {
            SaveResolution(propositionList[i], bw);
        }
    }

    /// <summary>
    /// Re-keys each loaded vote by its Proposer. Records whose definition is missing come back as
    /// null and are skipped, so the dictionary can end up with fewer entries than the saved count.
    /// </summary>
    private void LoadPropositionDictionary(Dictionary<GlobalPlayer, ResolutionProposition> propositionsDictionary, BinaryReader br)
    {
        int propositionAmount = br.ReadInt32();
        for (int i = 0; i < propositionAmount; i++)
        {
            ResolutionProposition loadedResolution = LoadResolution(br);
            if (loadedResolution != null)
            {
                propositionsDictionary.Add(loadedResolution.Proposer, loadedResolution);
            }
        }
    }

    private void LoadPropositionList(List<ResolutionProposition> propositionList, BinaryReader br)
    {
        int propositionAmount = br.ReadInt32();
        for (int i = 0; i < propositionAmount; i++)
        {
            ResolutionProposition loadedResolution = LoadResolution(br);
            if (loadedResolution != null)
            {
                propositionList.Add(loadedResolution);
            }
        }
    }

    /// <summary>
    /// Record layout: the id string, the proposer's raw ID, the cancel flag, the voting time and
    /// the duration, then three player lists each written as a count followed by raw IDs.
    /// </summary>
    private void SaveResolution(ResolutionProposition currentProposition, BinaryWriter bw)
    {
        bw.Write(currentProposition.ResolutionId);
        bw.Write(currentProposition.Proposer.ID);
        bw.Write(currentProposition.VoteForCancel);
        bw.Write(currentProposition.VotingTime);
        bw.Write(currentProposition.TimeDuration);

        SavePlayerList(bw, currentProposition.SupportersList);
        SavePlayerList(bw, currentProposition.DefinedTargetPlayers);
        SavePlayerList(bw, currentProposition.TargetPlayers);
    }

    /// <summary>
    /// The resolution ID must match a definition from GetAvailableResolutions. Otherwise null is
    /// returned and the rest of the record is read and discarded.
    /// </summary>
    private ResolutionProposition LoadResolution(BinaryReader br)
    {
        string resolutionId = br.ReadString();
        ResolutionProposition proposition = null;

        // Looks the definition up in the tutorial-filtered cache. A record of a definition hidden
        // in the tutorial is therefore dropped when loaded in a tutorial game.
        ResolutionDefinition currentDefinition = GetResolutionDefinition(resolutionId);
        if (currentDefinition != null)
        {
            proposition = currentDefinition.GetResolutionProposition();
            proposition.Proposer = LoadPlayer(br);
            proposition.VoteForCancel = br.ReadBoolean();
            proposition.VotingTime = br.ReadInt32();
            proposition.TimeDuration = br.ReadInt32();

            LoadPlayerList(br, proposition.SupportersList);
            LoadPlayerList(br, proposition.DefinedTargetPlayers);
            LoadPlayerList(br, proposition.TargetPlayers);
        }
        else
        {
            // Reads the same fields in the same order and throws them away, which keeps the stream
            // aligned for the next record.
            LoadPlayer(br);
            br.ReadBoolean();
            br.ReadInt32();
            br.ReadInt32();
            List<GlobalPlayer> skippedPlayers = new List<GlobalPlayer>();
            LoadPlayerList(br, skippedPlayers);
            LoadPlayerList(br, skippedPlayers);
            LoadPlayerList(br, skippedPlayers);
        }

        return proposition;
    }

    /// <summary>
    /// A linear search by ResolutionId that returns null when nothing matches. Its first call also
    /// builds the cache in GetAvailableResolutions.
    /// </summary>
    private ResolutionDefinition GetResolutionDefinition(string resolutionId)
    {
        for (int i = 0; i < GetAvailableResolutions().Count; i++)
        {
            if (GetAvailableResolutions()[i].ResolutionId == resolutionId)
            {
                return GetAvailableResolutions()[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Writes raw IDs without the temporary-player offset, matching what LoadPlayer reads back.
    /// </summary>
    private void SavePlayerList(BinaryWriter bw, List<GlobalPlayer> playersList)
    {
        bw.Write(playersList.Count);
        for (int i = 0; i < playersList.Count; i++)
        {
            bw.Write(playersList[i].ID);
        }
    }

    /// <summary>
    /// Adds whatever the lookup returns without checking for null, unlike LoadPlayersListById,
    /// which drops players it cannot find.
    /// </summary>
    private void LoadPlayerList(BinaryReader br, List<GlobalPlayer> playersList) // SUPPORTERS ADN TARGET EFFECTS
    {
        int playersAmount = br.ReadInt32();
        for (int i = 0; i < playersAmount; i++)
        {
            GlobalPlayer currentPlayer = LoadPlayer(br);
            playersList.Add(currentPlayer);
        }
    }

    /// <summary>
    /// Uses the raw ID lookup with no offset handling, because this binary format stores plain IDs.
    /// </summary>
    private GlobalPlayer LoadPlayer(BinaryReader br)
    {
        int playerId = br.ReadInt32();
        return CurrentManager.Countries.GetPlayerFromId(playerId);
    }

    /// <summary>
    /// Each entry is written as a pair of raw player ID and remaining duration.
    /// LoadPlayersOnCooldown reads the same pairs back.
    /// </summary>
    private void SavePlayersOnCooldown(BinaryWriter bw)
    {
        bw.Write(PlayersOnCooldown.Count);
        for (int i = 0; i < PlayersOnCooldown.Count; i++)
        {
            int id = PlayersOnCooldown[i].Player.ID;
            int cooldown = PlayersOnCooldown[i].Duration;
            bw.Write(id);
            bw.Write(cooldown);
        }
    }

    /// <summary>
    /// Rebuilds each entry through the constructor and then restores the saved duration. PlayerId
    /// stays 0 on these entries.
    /// </summary>
    private void LoadPlayersOnCooldown(BinaryReader br)
    {
        int playerAmount = br.ReadInt32();
        for (int i = 0; i < playerAmount; i++)
        {
            int playerId = br.ReadInt32();
            int cooldown = br.ReadInt32();
            GlobalPlayer currentPlayer = CurrentManager.Countries.GetPlayerFromId(playerId);
            PlayerCooldown playerWithCooldown = new PlayerCooldown(currentPlayer);
            playerWithCooldown.Duration = cooldown;
            PlayersOnCooldown.Add(playerWithCooldown);
        }
    }

    private void SaveMembers(BinaryWriter bw)
    {
        bw.Write(CurrentMembers.Count);
        for (int i = 0; i < CurrentMembers.Count; i++)
        {
            bw.Write(CurrentMembers[i].ID);
        }
    }

    /// <summary>
    /// The local membersAmount hides the seat-count field; here it is only the number of saved IDs
    /// to read.
    /// </summary>
    private void LoadMembers(BinaryReader br)
    {
        int membersAmount = br.ReadInt32();
        for (int i = 0; i < membersAmount; i++)
        {
            int memberId = br.ReadInt32();
            GlobalPlayer currentPlayer = CurrentManager.Countries.GetPlayerFromId(memberId);
            CurrentMembers.Add(currentPlayer);
        }
    }
#endregion

    /// <summary>
    /// Sets every entry whose Player matches; a player with no entry is left without a cooldown.
    /// </summary>
    private void AddCooldownAfterProposition(GlobalPlayer playerWithCooldown)
    {
        for (int i = 0; i < PlayersOnCooldown.Count; i++)
        {
            if (PlayersOnCooldown[i].Player == playerWithCooldown)
            {
                PlayersOnCooldown[i].Duration = CooldownTimeAfterProposition;
            }
        }
    }

    /// <summary>
    /// Registers in Start: this object is made in the GlobalManager's Awake, before the Timer's
    /// Awake has made the loops, so a registration in OnStart would be lost.
    /// </summary>
    private void Start()
    {
        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
    }

    /// <summary>
    /// Restarts the AI proposal countdown and has each definition load its localized text.
    /// </summary>
    public void OnStart()
    {
        NextAiPropositionTime = DaysBetweenAiPropositions;
        bool isTutorial = GlobalManager.Instance.Scenario.isTutorial;
        for (int i = 0; i < availableResolutions.Count; ++i)
        {
            availableResolutions[i].LoadLocalization();
        }
    }

    /// <summary>
    /// Restarts the election countdown and re-elects at once, without the notification
    /// HandleCadence pushes.
    /// </summary>
    public void ForceNewCadence()
    {
        NextElectionTime = CadenceDuration;
        ChooseNewMembers(false);
    }

    /// <summary>
    /// Re-elects and keeps the human player on the council, taking the lowest-ranked seat if
    /// needed.
    /// </summary>
    public void ForceNewCadenceWithHumanPlayer()
    {
        NextElectionTime = CadenceDuration;
        ChooseNewMembers(true);
    }

    /// <summary>
    /// Does nothing for a non-member. The vote the player started is cancelled first, because
    /// CancelVoting needs the player to still hold a seat. The player is then removed from the
    /// supporters of every remaining vote, and finally loses the seat. The player's cooldown entry
    /// is left in place.
    /// </summary>
    public void OnPlayerDestroy(GlobalPlayer player)
    {
        if (!IsMember(player))
        {
            return;
        }

        ResolutionProposition selfProposedProposition;
        CurrentPropositions.TryGetValue(player, out selfProposedProposition);
        if (selfProposedProposition != null)
        {
            CancelVoting(player, selfProposedProposition);
        }

        foreach (ResolutionProposition proposition in CurrentPropositions.Values)
        {
            proposition.RemoveSupporter(player, false, true);
        }

        CurrentMembers.Remove(player);
    }

    private void HandleCooldowns()
    {
        for (int i = 0; i < PlayersOnCooldown.Count; i++)
        {
            PlayersOnCooldown[i].Decrease();
        }

        // The lobby countdown stops at zero and is never lowered below it.
        if(CurrentLobbyCooldown > 0)
        {
            CurrentLobbyCooldown --;
        }
    }

    private void HandleCadence()
    {
        // An empty council forces an election on every tick until someone is seated. With
        // CadenceDuration 100, the countdown is set to 100, reaches 0 after 100 more ticks, and
        // the election comes on the tick after that, so elections are 101 ticks apart.
        if (nextElectionTime <= 0 || CurrentMembers.Count == 0)
        {
            DayWhenBeNextElection = GlobalManager.Instance.timer.CurrTime + CadenceDuration;
            nextElectionTime = CadenceDuration;
            // The first election, held while the council is still empty, pushes no voting
            // notification.
            if (CurrentMembers.Count > 0)
            {
                UNVotingNotification message = new UNVotingNotification();
                GlobalManager.Instance.notificationCenter.PushNotification(message);
            }
            ChooseNewMembers();
        }
        else
        {
            nextElectionTime--;
        }
    }

    private void HandleAIPropositions()
    {
        // With AI resolutions disabled in the scenario, the countdown also stops, rather than only
        // the proposing.
        if(CurrentManager.Scenario.DisableAiResolutions)
        {
            return;
        }
        if (nextAiPropositionTime <= 0)
        {
            nextAiPropositionTime = DaysBetweenAiPropositions;
            int votingTime = GetVotingTime();
            // When the AI turn is due but the vote could not finish before the election, the turn
            // is skipped and the AI waits a full period again.
            if (votingTime < nextElectionTime)
            {
                TryToProposeByAi();
            }
        }
        else
        {
            nextAiPropositionTime--;
        }
    }

    /// <summary>
    /// Stores countries with top GDP directly as current members
    /// </summary>
    private void ChooseNewMembers(bool humanIsRequired = false)
    {
        // A null snapshot on the first election makes both HandleMemeberChange calls return
        // without any join or leave messages.
        List<GlobalPlayer> prevMembersList = null;
        if (CurrentMembers.Count > 0)
        {
            prevMembersList = new List<GlobalPlayer>(CurrentMembers);
        }
        CurrentMembers.Clear();

        GlobalManager.Instance.economy.UpdateTopEconomyList(false);
        List<GlobalPlayer> economyList = GlobalManager.Instance.economy.PlayersByEconomy;
        bool isHumanPlayerInList = false;

        // counter walks the ranking and j counts filled seats, skipping null and non-existent
        // players. For example, with 5 seats and ranking entry 2 gone, the members are entries 0,
        // 1, 3, 4 and 5.
        for (int counter = 0, j = 0; j < MembersAmount && counter < economyList.Count; counter++)
        {
            GlobalPlayer player = economyList[counter];
            if (player != null && !player.NoneExist)
            {
                CurrentMembers.Add(player);
                j++;
            }
        }

        // When required and missing, the human player replaces the last seat filled, which is the
        // lowest-ranked one. An empty council gets no human player added.
        if (humanIsRequired && CurrentMembers.Count > 0)
        {
            for (int i = 0; i < CurrentMembers.Count; i++)
            {
                if (CurrentMembers[i].IsHumanPlayer)
                {
                    isHumanPlayerInList = true;
                }
            }

            if (!isHumanPlayerInList)
            {
                CurrentMembers.RemoveAt(CurrentMembers.Count - 1);
                CurrentMembers.Add(HumanPlayer);
            }
        }

        // The first call reports joins, meaning players in the new list but not the old one. The
        // second reports leaves, meaning players in the old list but not the new one.
        HandleMemeberChange(CurrentMembers, prevMembersList, true);
        HandleMemeberChange(prevMembersList, CurrentMembers, false);

        // Open votes are refreshed against the new members before cooldowns are recreated.
        // CreateCooldowns then resets every member to zero, so cooldowns do not carry over between
        // councils.
        RefreshPropositions();
        CreateCooldowns();
        if (OnUnitedNationNewCadence != null)
        {
            OnUnitedNationNewCadence();
        }
    }

    /// <summary>
    /// Localized texts for join and leave messages, looked up from the keys below on the first
    /// member change and reused after that.
    /// </summary>
    private string countryJoinMessageText;
    private string countryLeaveMessageText;
    private string humanJoinMessageText;
    private string humanLeaveMessageText;

    public string countryJoinMessageKey = "COUNTRY_JOIN_TO_UN";
    public string countryLeaveMessageKey = "COUNTRY_LEAVE_UN";
    public string humanJoinMessageKey = "HUMAN_JOIN_TO_UN";
    public string humanLeaveMessageKey = "HUMAN_LEAVE_UN";
    
    private void HandleMemeberChange(List<GlobalPlayer> currentList, List<GlobalPlayer> newList, bool checkForAdd)
    {
        if (currentList == null || newList == null)
        {
            return;
        }

        // Only the first text is checked, because all four are always loaded together in the same
        // block.
        if (countryJoinMessageText == null)
        {
            countryJoinMessageText = LanguageManager.Instance.GetValue(countryJoinMessageKey);
            countryLeaveMessageText = LanguageManager.Instance.GetValue(countryLeaveMessageKey);
            humanJoinMessageText = LanguageManager.Instance.GetValue(humanJoinMessageKey);
            humanLeaveMessageText = LanguageManager.Instance.GetValue(humanLeaveMessageKey);
        }

        for (int i = 0; i < currentList.Count; i++)
        {
            // A player is reported when no entry in newList is the same object.
            if (newList.FindIndex((GlobalPlayer gp) => { return gp == currentList[i]; }) < 0)
            {
                GlobalPlayer currPlayer = currentList[i];
                if (checkForAdd)
                {
                    ShowJoinLeaveMessage(currPlayer, countryJoinMessageText, humanJoinMessageText);
                }
                else
                {
                    ShowJoinLeaveMessage(currPlayer, countryLeaveMessageText, humanLeaveMessageText);
                }
            }
        }
    }
    
    private void ShowJoinLeaveMessage(GlobalPlayer currPlayer, string hintText, string humanText)
    {
        // Every join or leave gets a hint carrying the country name. The human player also gets a
        // modal popup.
        var notify = new HintNotification(hintText,
            currPlayer.Country.interialName);
        notify.DontNeedLocalization = true;
        GlobalManager.Instance.notificationCenter.PushNotification(notify);

        var unTitle = LanguageManager.Instance.GetValue("UNITED_NATIONS");
        if (currPlayer.IsHumanPlayer)
        {
            UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null,
                unTitle, humanText, UiPopupSetupManager.PopupType.empty, true, null);
        }
    }

    private void RefreshPropositions()
    {
        // Iterates over a snapshot, so removing entries from the dictionary inside the loop is
        // allowed.
        List<ResolutionProposition> propositionsList = new List<ResolutionProposition>(CurrentPropositions.Values);
        for (int i = 0; i < propositionsList.Count; i++)
        {
            GlobalPlayer proposer = propositionsList[i].VoteForCancel ? propositionsList[i].CancelProposer : propositionsList[i].Proposer;
            // A vote whose initiator keeps a seat restarts with only the initiator as supporter
            // and a full VotingTime. Votes of initiators who lost their seat are dropped with no
            // popup and no cooldown.
            if (CurrentMembers.Contains(proposer))
            {
                propositionsList[i].SupportersList.Clear();
                propositionsList[i].AddSupporter(proposer);
                propositionsList[i].VotingTime = VotingTime;
            }
            else
            {
                CurrentPropositions.Remove(proposer);
            }
        }
    }

    /// <summary>
    /// Goes through the members in seat order. Only AI members that may propose are asked, and a
    /// cancel vote is tried before a new proposal.
    /// </summary>
    private void TryToProposeByAi()
    {
        for (int i = 0; i < CurrentMembers.Count; i++)
        {
            if (!CurrentMembers[i].IsHumanPlayer && CheckIfCanPropose(CurrentMembers[i]))
            {
                // The loop stops as soon as either call reports true, so at most one AI vote is
                // filed per due turn.
                if(TryToCancelByAi(CurrentMembers[i]) || TryToProposeByAi(CurrentMembers[i]))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the last probability verdict. A definition that passed the probability check but
    /// failed the support roll lets the loop move on to the next definition.
    /// </summary>
    private bool TryToProposeByAi(GlobalPlayer member)
    {
        bool shouldPropose = false;
        List<ResolutionDefinition> currentAvailableResolutions = GetAvailableResolutions();

        for (int i = 0; i < currentAvailableResolutions.Count; i++)
        {
            // Skips definitions that are already under vote or approved, whoever proposed them and
            // whatever their targets.
            if (CheckIfResolutionProposed(currentAvailableResolutions[i]))
            {
                continue;
            }
            shouldPropose = currentAvailableResolutions[i].ProposeProbability.CheckIfShouldPropose(member, this, false);
            if (shouldPropose)
            {
                ResolutionProposition proposition = currentAvailableResolutions[i].GetResolutionProposition();
                proposition.Proposer = member;
                // As for the human's proposal of a resolution without chosen targets, every country
                // is a defined target; the conditions pick the targets from them.
                if (!proposition.TargetSelectedByPlayer)
                {
                    proposition.DefinedTargetPlayers = new List<GlobalPlayer>(CurrentManager.Countries.Gplayers);
                }
                // A second random check, weighted by how much AI support the proposal would get,
                // decides whether it is actually filed.
                if (CheckIfShouldProposeBySupportersPercentage(proposition))
                {
                    AddResolutionProposition(proposition, false);
                    break;
                }
            }
        }
        return shouldPropose;
    }

    /// <summary>
    /// Only reached from the member loop, so the council is not empty and the division is defined.
    /// For example, with 5 members of whom 3 AI members would accept, the curve is read at 0.6. The
    /// human's seat counts in the divisor but never in the numerator.
    /// </summary>
    private bool CheckIfShouldProposeBySupportersPercentage(ResolutionProposition proposition)
    {
        float supportPercentage = 0f;
        for (int i = 0; i < CurrentMembers.Count; i++)
        {
            GlobalPlayer player = CurrentMembers[i];
            if(!player.IsHumanPlayer && proposition.MemberShouldAccept(player))
            {
                supportPercentage++;
            }
        }
        float percentage = supportPercentage / CurrentMembers.Count;
        float proposeProbability = AiProposeProbabilityBySupport.Evaluate(percentage);
        float random = UnityEngine.Random.Range(0f, 1f);
        // A curve value of 1 always passes, because Random.Range includes its upper bound for
        // floats.
        return random <= proposeProbability;
    }

    /// <summary>
    /// True when any open vote or approved resolution shares the definition's ResolutionId.
    /// </summary>
    public bool CheckIfResolutionProposed(ResolutionDefinition definition)
    {
        foreach (ResolutionProposition currentProposition in CurrentPropositions.Values)
        {
            if(currentProposition.ResolutionId == definition.ResolutionId)
            {
                return true;
            }
        }

        ResolutionProposition approvedProposition = ApprovedResolutions.Find(tmpResolution => tmpResolution.ResolutionId == definition.ResolutionId);
        return approvedProposition != null;
    }

    private bool TryToCancelByAi(GlobalPlayer member)
    {
        bool shouldProposeCancel = false;

        // Skips resolutions that cannot be cancelled or are already under vote, and the member's
        // own resolutions.
        for (int i = 0; i < ApprovedResolutions.Count; i++)
        {
            if(!CheckIfCancelCanBeProposed(ApprovedResolutions[i]))
            {
                continue;
            }

            if (ApprovedResolutions[i].Proposer == member)
            {
                continue;
            }

            shouldProposeCancel = ApprovedResolutions[i].ProposeProbability.CheckIfShouldPropose(member, this, true);
            if (shouldProposeCancel)
            {
                // Marks the approved object with its cancel initiator before filing it, so
                // AddResolutionProposition charges and keys the vote by this member.
                ApprovedResolutions[i].CancelProposer = member;
                AddResolutionProposition(ApprovedResolutions[i], true);
                break;
            }
        }

        return shouldProposeCancel;
    }

    private void HandleCurrentPropositions()
    {
        List<GlobalPlayer> finishedPropositions = new List<GlobalPlayer>();
        // Finished votes are collected and removed only after the loop, because the dictionary
        // cannot change while it is being enumerated.
        foreach (GlobalPlayer proposer in CurrentPropositions.Keys)
        {
            ResolutionProposition proposition = CurrentPropositions[proposer];
            HandleVotes(proposition);

            if (!proposition.VotingInProgress)
            {
                TryToActivateResolution(proposition);
                // The cooldown goes to the dictionary key, which is the CancelProposer for a
                // cancel vote.
                AddCooldownAfterProposition(proposer);
                finishedPropositions.Add(proposer);
            }
            else
            {
                proposition.VotingTime--;
            }
        }

        ClearPropositions(finishedPropositions);
    }

    /// <summary>
    /// The human player's stance is never changed here. Each AI member is added as a supporter or
    /// removed as one according to MemberShouldAccept.
    /// </summary>
    private void HandleVotes(ResolutionProposition currentProposition)
    {
        for (int i = 0; i < CurrentMembers.Count; i++)
        {
            if (CurrentMembers[i] == HumanPlayer)
            {
                continue;
            }
            if (currentProposition.MemberShouldAccept(CurrentMembers[i]))
            {
                currentProposition.AddSupporter(CurrentMembers[i]);
            }
            else
            {
                currentProposition.RemoveSupporter(CurrentMembers[i], currentProposition.VoteForCancel, false);
            }
        }
    }

    private void HandleApprovedResolutions()
    {
        // Runs backwards because TryToDeactivateResolution can remove the current element.
        for (int i = ApprovedResolutions.Count - 1; i >= 0; i--)
        {
            ResolutionProposition proposition = ApprovedResolutions[i];
            TryToDeactivateResolution(proposition);
        }
    }

    private void TryToActivateResolution(ResolutionProposition proposition)
    {
        // A passed proposal is activated and added to ApprovedResolutions. A passed cancel vote
        // deactivates the same object and removes it. The popups choose between direct and queued
        // display by the author's IsHumanPlayer, even for a cancel vote.
        if (proposition.IsVotingIsPositive())
        {
            if (!proposition.VoteForCancel)
            {
                proposition.ActivateResolution();
                ApprovedResolutions.Add(proposition);
            }
            else
            {
                proposition.DeactivateResolution();
                ApprovedResolutions.Remove(proposition);
            }

            ResolutionSuccessPopup(proposition, proposition.VoteForCancel, proposition.Proposer.IsHumanPlayer);
        }
        else
        {
            ResolutionFailPopup(proposition, proposition.VoteForCancel, proposition.Proposer.IsHumanPlayer);
            // A failed cancel vote clears the flag so the approved resolution stays in force as a
            // normal one. HandleEvents below then treats the Proposer, not the CancelProposer, as
            // the initiator.
            if(proposition.VoteForCancel)
            {
                proposition.VoteForCancel = false;
            }
        }

        HandleEvents(proposition);
    }

    private void HandleEvents(ResolutionProposition proposition)
    {
        List<EffectTarget> suppotersTarget = new List<EffectTarget>();
        List<EffectTarget> nonSupporters = new List<EffectTarget>();
        List<GlobalPlayer> supporters = proposition.SupportersList;

        // The initiator is left out of both groups, and any member not in the supporter list
        // counts as a non-supporter.
        var playerToUse = proposition.VoteForCancel ? proposition.CancelProposer : proposition.Proposer;
        
        for (int i = 0; i < CurrentMembers.Count; i++)
        {
            if (CurrentMembers[i] == playerToUse)
            {
                continue;
            }
            if (supporters.Contains(CurrentMembers[i]))
            {
                suppotersTarget.Add(new EffectTarget(CurrentMembers[i]));
            }
            else
            {
                nonSupporters.Add(new EffectTarget(CurrentMembers[i]));
            }
        }

        StartEvent(playerToUse, EventToStartOnSupporters, suppotersTarget);
        StartEvent(playerToUse, EventToStartOnHaters, nonSupporters);
    }

    private void StartEvent(GlobalPlayer owner, string eventId, List<EffectTarget> targetsList)
    {
        // An empty target group starts no event.
        if (targetsList.Count == 0)
        {
            return;
        }
        EventManager eventManager = GlobalManager.Instance.events;
        WorldEvent verySimpleEvent = eventManager.GetEventById(eventId);
        if (verySimpleEvent == null || verySimpleEvent.options.Count == 0)
        {
            return;
        }
        // The targets are set on a copy so the stored event is not changed. The first option is
        // then chosen automatically on the initiator's behalf.
        WorldEvent eventCopy = verySimpleEvent.GetCopy();
        eventCopy.SelectedTargets = targetsList;
        eventManager.SelectEventOption(eventCopy, eventCopy.options[0], owner, true);
    }

    private void ResolutionSuccessPopup(ResolutionDefinition resolution, bool cancelResolution, bool proposedByHumman)
    {
        if (resolution == null)
        {
            return;
        }

        LanguageManager locManager = LanguageManager.Instance;

        string popupTitle = locManager.GetValue(ResolutionPopupTitleKey);
        string popupText = string.Empty;
        if (!cancelResolution)
        {
            popupText = locManager.GetValue(ResolutionPopupTextKey);
        }
        else
        {
            popupText = locManager.GetValue(resolutionCancelPopupTextKey);
        }
        string resolutionName = resolution.ResolutionName;
        // The text template receives the resolution name as its only argument.
        popupText = string.Format(popupText, resolutionName);
        // The human proposer gets an immediate popup with a sound. Other proposers produce a
        // queued notification whose button opens the council window.
        if (proposedByHumman)
        {
            UnityUiRoot.Instance.PopupWindow.SetupOpenSound(GlobalManager.Instance.SoundManager.VotingSuccessSound);
            UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, popupTitle, popupText, UiPopupSetupManager.PopupType.resolutionVote, true, null);
        }
        else
        {
            UiUnitedNationWindow unWindow = UnityUiRoot.Instance.UnityNationsWindow;
            string buttonText = LanguageManager.Instance.GetValue(showWIndowPopupButtonKey);
            UiWindowsManager.PopupDescription description = new UiWindowsManager.PopupDescription(popupTitle, popupText, 
                null, () => { unWindow.Show(); }, false, true, null, UiPopupSetupManager.PopupType.resolutionVote, null, buttonText);
            GlobalManager.Instance.notificationCenter.PushNotification(new PopupNotification(description, GameNotificationCategory.POPUPS));
        }
    }

    private void AiProposedPopup(ResolutionProposition proposition)
    {
        if (proposition == null || proposition.Proposer == null)
        {
            return;
        }

        GlobalPlayer proposer;
        string popupText;
        // A CancelProposer that is set selects the cancel wording and makes the cancel initiator
        // the one named in the popup.
        if (proposition.CancelProposer == null)
        {
            proposer = proposition.Proposer;
            popupText = AiProposedText;
        }
        else
        {
            proposer = proposition.CancelProposer;
            popupText = aiProposedCancelText;
        }

        if (proposer.IsHumanPlayer)
        {
            return;
        }

        LanguageManager locManager = LanguageManager.Instance;
        string popupTitle = locManager.GetValue(AiProposedTitle);
        popupText = locManager.GetValue(popupText);
        string resolutionName = proposition.ResolutionName;
        // The template receives the initiator's country name first and the resolution name second.
        popupText = string.Format(popupText, proposer.Country.interialName, resolutionName);
        UiUnitedNationWindow unWindow = UnityUiRoot.Instance.UnityNationsWindow;
        string buttonText = LanguageManager.Instance.GetValue(showWIndowPopupButtonKey);
        UiWindowsManager.PopupDescription description = new UiWindowsManager.PopupDescription(popupTitle, popupText,
            null, () => { unWindow.Show(); }, false, true, null, UiPopupSetupManager.PopupType.resolutionAdd, null, buttonText);
        GlobalManager.Instance.notificationCenter.PushNotification(new PopupNotification(description, GameNotificationCategory.POPUPS));
    }

    /// <summary>
    /// Works like ResolutionSuccessPopup but uses the fail keys, the fail sound and the no-vote
    /// popup type.
    /// </summary>
    private void ResolutionFailPopup(ResolutionDefinition resolution, bool cancelResolution, bool proposedByHumman)
    {
        if (resolution == null)
        {
            return;
        }
        LanguageManager locManager = LanguageManager.Instance;

        string popupTitle = locManager.GetValue(ResolutionPopupFailTitleKey);
        string popupText = string.Empty;
        if (!cancelResolution)
        {
            popupText = locManager.GetValue(ResolutionPopupFailTextKey);
        }
        else
        {
            popupText = locManager.GetValue(resolutionCancelPopupFailTextKey);
        }
        string resolutionName = resolution.ResolutionName;
        popupText = string.Format(popupText, resolutionName);

        if (proposedByHumman)
        {
            UnityUiRoot.Instance.PopupWindow.SetupOpenSound(GlobalManager.Instance.SoundManager.VotingFailSound);
            UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, popupTitle, popupText, UiPopupSetupManager.PopupType.resolutionNoneVote, true, null);
        }
        else
        {
            UiUnitedNationWindow unWindow = UnityUiRoot.Instance.UnityNationsWindow;
            string buttonText = LanguageManager.Instance.GetValue(showWIndowPopupButtonKey);
            UiWindowsManager.PopupDescription description = new UiWindowsManager.PopupDescription(popupTitle, popupText,
                null, () => { unWindow.Show(); }, false, true, null, UiPopupSetupManager.PopupType.resolutionNoneVote, null, buttonText);
            GlobalManager.Instance.notificationCenter.PushNotification(new PopupNotification(description, GameNotificationCategory.POPUPS));
        }
    }

    private void TryToDeactivateResolution(ResolutionProposition resolution)
    {
        // An expired resolution is deactivated and removed. Otherwise only resolutions with a
        // duration count down, so permanent ones stay until a cancel vote passes.
        if (resolution.ResolutionExpired)
        {
            resolution.DeactivateResolution();
            ApprovedResolutions.Remove(resolution);
        }
        else if (resolution.HasDuration)
        {
            resolution.TimeDuration--;
        }
    }

    /// <summary>
    /// Removes by key, and a key that is no longer present is ignored.
    /// </summary>
    private void ClearPropositions(List<GlobalPlayer> proposersList)
    {
        for (int i = 0; i < proposersList.Count; i++)
        {
            CurrentPropositions.Remove(proposersList[i]);
        }
    }

    private int GDPComparer(GlobalPlayer currentPlayer, GlobalPlayer nextPlayer)
    {
        int currGDP = currentPlayer.Economy.GDP.ParameterValue;
        int nextGDP = nextPlayer.Economy.GDP.ParameterValue;

        // Negating the comparison sorts by GDP from high to low. For example, 500 against 300
        // gives CompareTo 1 times -1, which is -1, so 500 sorts first.
        return currGDP.CompareTo(nextGDP) * -1;
    }

    private void CreateCooldowns()
    {
        // Replaces every entry with a zero-duration one for each current member, so former members
        // lose their entries.
        PlayersOnCooldown.Clear();
        for (int i = 0; i < CurrentMembers.Count; i++)
        {
            PlayersOnCooldown.Add(new PlayerCooldown(CurrentMembers[i]));
        }
    }

    public void LoadValues(ResolutionsManagerSaveState source)
    {
        NextAiPropositionTime = source.NextAiPropositionTime;
        NextElectionTime = source.NextElectionTime;
        // The election day is rebuilt from the current timer time plus the remaining countdown,
        // because it is not part of the save state.
        DayWhenBeNextElection = NextElectionTime + GlobalManager.Instance.timer.GetCurentTime();
        ApprovedResolutions.Clear();
        CurrentPropositions.Clear();
        // A new list replaces the old one, so any outside reference to the previous member list no
        // longer sees changes.
        CurrentMembers = new List<GlobalPlayer>();
        LoadPlayersListById(source.MembersIdList, CurrentMembers);
        // Approved resolutions are loaded with their effects marked active. Open votes are loaded
        // only into the dictionary, without effect setup.
        LoadPropositions(source.ApprovedResolutions, ApprovedResolutions, null, true);
        LoadPropositions(source.CurrentPropositions, null, CurrentPropositions);
        LoadCooldowns(source);
    }

    public ResolutionsManagerSaveState GetManagerSaveState()
    {
        ResolutionsManagerSaveState result = new ResolutionsManagerSaveState();
        result.NextAiPropositionTime = NextAiPropositionTime;
        result.NextElectionTime = NextElectionTime;
        // The live approved and cooldown lists are assigned by reference, not copied. The open
        // votes are snapshotted into a new list.
        result.ApprovedResolutions = ApprovedResolutions;
        result.CurrentPropositions = new List<ResolutionProposition>(CurrentPropositions.Values);
        result.CooldownList = PlayersOnCooldown;
        result.CurrentLobbyCooldown = CurrentLobbyCooldown;
        List<int> membersId = new List<int>();
        for (int i = 0; i < CurrentMembers.Count; i++)
        {
            GlobalPlayer currentMember = CurrentMembers[i];
            membersId.Add(GetPlayerSaveID(currentMember));
        }
        result.MembersIdList = membersId;
        return result;
    }

    /// <summary>
    /// Only reads the save state; LoadValues must be called to apply it to the manager.
    /// </summary>
    internal ResolutionsManagerSaveState LoadObject(BinaryReader reader)
    {
        ResolutionsManagerSaveState saveState = new ResolutionsManagerSaveState();
        saveState.LoadObject(reader);
        return saveState;
    }

    /// <summary>
    /// Builds the same snapshot as GetManagerSaveState and writes it straight to the stream, with
    /// members stored by save ID.
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {
        ResolutionsManagerSaveState saveState = new ResolutionsManagerSaveState();
        saveState.NextAiPropositionTime = NextAiPropositionTime;
        saveState.NextElectionTime = NextElectionTime;
        saveState.ApprovedResolutions = ApprovedResolutions;
        saveState.CurrentPropositions = new List<ResolutionProposition>(CurrentPropositions.Values);
        saveState.CooldownList = PlayersOnCooldown;
        saveState.CurrentLobbyCooldown = CurrentLobbyCooldown;
        List<int> membersId = new List<int>();
        for (int i = 0; i < CurrentMembers.Count; i++)
        {
            GlobalPlayer currentMember = CurrentMembers[i];
            membersId.Add(GetPlayerSaveID(currentMember));
        }
        saveState.MembersIdList = membersId;
        saveState.SaveObject(writer);
    }

    private void LoadCooldowns(ResolutionsManagerSaveState source)
    {
        PlayersOnCooldown.Clear();
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        for (int i = 0; i < source.CooldownList.Count; i++)
        {
            // Entries whose player cannot be resolved are dropped, and the loaded cooldown objects
            // themselves are reused rather than copied.
            GlobalPlayer currentPlayer = GetPlayerFromID(source.CooldownList[i].PlayerId);
            if (currentPlayer != null)
            {
                source.CooldownList[i].Player = currentPlayer;
                PlayersOnCooldown.Add(source.CooldownList[i]);
            }
        }
        CurrentLobbyCooldown = source.CurrentLobbyCooldown;
    }

    private void LoadPropositions(List<ResolutionProposition> sourceList, List<ResolutionProposition> destinationList, Dictionary<GlobalPlayer, ResolutionProposition> destinationDictionary, bool loadEffects = false)
    {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        for (int i = 0; i < sourceList.Count; i++)
        {
            // Saved propositions whose definition is no longer available are skipped.
            ResolutionDefinition currentDefinition = GetResolutionDefinition(sourceList[i].ResolutionId);
            if (currentDefinition != null)
            {
                ResolutionProposition currentProposition = currentDefinition.GetResolutionProposition();
                currentProposition.Proposer = GetPlayerFromID(sourceList[i].ProposerID);
                if (sourceList[i].IsCancelProposer) 
                {
                    currentProposition.CancelProposer = GetPlayerFromID(sourceList[i].CancelProposerID);
                }
                currentProposition.VoteForCancel = sourceList[i].VoteForCancel;
                currentProposition.VotingTime = sourceList[i].VotingTime;
                currentProposition.TimeDuration = sourceList[i].TimeDuration;
                LoadPlayersListById(sourceList[i].SupportersIdsList, currentProposition.SupportersList); // Id to player
                LoadPlayersListById(sourceList[i].DefinedTargetPlayersIdList, currentProposition.DefinedTargetPlayers); // Id to player
                LoadPlayersListById(sourceList[i].TargetPlayersIdList, currentProposition.TargetPlayers); // Id to player
                LoadLobbyById(sourceList[i].LobbyIdsAndValues, currentProposition.Rating.LobbyPoints);
                // The key follows the same rule as AddResolutionProposition. A proposition with no
                // resolvable key is left out of the dictionary, but it can still go into the list.
                GlobalPlayer dictionaryKey = currentProposition.VoteForCancel ? currentProposition.CancelProposer : currentProposition.Proposer;
                if (destinationDictionary != null && dictionaryKey != null)
                {
                    destinationDictionary.Add(dictionaryKey, currentProposition);
                }
                if (destinationList != null)
                {
                    destinationList.Add(currentProposition);
                }
                if (loadEffects)
                {
                    LoadPropositionEffects(currentProposition);
                }
            }
        }
    }

    /// <summary>
    /// Gives each non-null effect the proposer and marks it already active. If any effect is
    /// ATTACK_TARGET, the proposition also restores notifications for its targets.
    /// </summary>
    private void LoadPropositionEffects(ResolutionProposition proposition)
    {
        List<ResolutionEffect> effects = proposition.Effects;
        GlobalPlayer proposer = proposition.Proposer;
        bool haveTargetEffects = false;
        for (int i = 0; i < effects.Count; i++)
        {
            if (effects[i] != null)
            {
                effects[i].Proposer = proposer;
                effects[i].AlreadyActive = true;

                if (effects[i].CurrentEffectType == ResolutionEffect.EffectType.ATTACK_TARGET)
                {
                    haveTargetEffects = true;
                }
            }
        }
        if (haveTargetEffects)
        {
            proposition.AddNotifications(proposition.TargetPlayers);
        }
    }

    /// <summary>
    /// Clears the dictionary and refills it from saved ID and value pairs, dropping players it
    /// cannot resolve. A null dictionary is left untouched.
    /// </summary>
    private void LoadLobbyById(List<Pair<int, float>> idList, Dictionary<GlobalPlayer, ResolutionRating.LobbySupport> dictionaryToUse)
    {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        if(dictionaryToUse == null)
        {
            return;
        }
        dictionaryToUse.Clear();
        for (int i = 0; i < idList.Count; i++)
        {
            GlobalPlayer currentPlayer = GetPlayerFromID(idList[i].Key);
            if (currentPlayer != null)
            {
                dictionaryToUse.Add(currentPlayer, new ResolutionRating.LobbySupport(idList[i].Value));
            }
        }
    }

    /// <summary>
    /// Appends to the destination without clearing it, dropping IDs that resolve to no player.
    /// </summary>
    private void LoadPlayersListById(List<int> idList, List<GlobalPlayer> destinationList)
    {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        for (int i = 0; i < idList.Count; i++)
        {
            GlobalPlayer currentPlayer = GetPlayerFromID(idList[i]);
            if (currentPlayer != null)
            {
                destinationList.Add(currentPlayer);
            }
        }
    }

    public static int GetPlayerSaveID(GlobalPlayer player)
    {
        // A null player is saved as -1, and temporary players are shifted by the offset; for
        // example, temporary player 7 becomes 10007.
        if (player == null)
        {
            return -1;
        }
        if (player.IsTemporaryPlayer)
        {
            return player.ID + SAVE_TEMP_PLAYER_ID_OFFSET;
        }
        return player.ID;
    }

    /// <summary>
    /// This is the inverse of GetPlayerSaveID. IDs from the offset up are temporary players with
    /// the offset taken off, so 10003 goes to GetTemoraryPlayerFromId(3) and 3 goes to
    /// GetPlayerFromId. It returns null when no countries provider exists yet.
    /// </summary>
    public static GlobalPlayer GetPlayerFromID(int id)
    {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        if (countriesProvider == null)
        {
            return null;
        }
        if (id >= SAVE_TEMP_PLAYER_ID_OFFSET)
        {
            return countriesProvider.GetTemoraryPlayerFromId(id - SAVE_TEMP_PLAYER_ID_OFFSET);
        }
        return countriesProvider.GetPlayerFromId(id);
    }
}
