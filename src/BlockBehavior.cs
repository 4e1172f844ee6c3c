/*
 * Drives an AI country's block diplomacy on timed intervals. Each HandleAction call may first let
 * a non-leader member roll to leave its block when relations with the leader are too low. It then
 * lets a block leader start relation programs with members. Finally, if the country ranks among
 * the top economies and has spare action points, it rates unaligned AI countries and either
 * invites well-related ones into its block or starts relation programs toward them. The two timed
 * branches reroll their own random intervals each time they fire.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BlockBehavior : ActionHandler {
    [System.Serializable]
    private class PlayerRating {
        /// <summary>
        /// Not marked for serialization, so playerName below mirrors the country's name to keep the
        /// entry readable in the Inspector.
        /// </summary>
        private GlobalPlayer player;
        [SerializeField]
        private string playerName;
        [SerializeField]
        private float relations;
        [SerializeField]
        private bool sameCivilization;
        [SerializeField]
        private float additionalRandomValue;
        [SerializeField]
        private float distance = -1;
        [SerializeField]
        private float pointsForDistance = -1;
        [SerializeField]
        private float ratingPoints = -1;

        public PlayerRating(GlobalPlayer currentPlayer, float currentRelations = 0) {
            Player = currentPlayer;
            Relations = currentRelations;
        }

        public GlobalPlayer Player {
            get { return player; }
            set {
                player = value;
                if (player != null) {
                    playerName = player.Country.interialName;
                }
            }
        }

        public float Relations {
            get { return relations; }
            set { relations = value; }
        }

        public float Distance {
            get { return distance; }
            set { distance = value; }
        }

        public float PointsForDistance {
            get { return pointsForDistance; }
            set { pointsForDistance = value; }
        }

        public bool SameCivilization {
            get { return sameCivilization; }
            set { sameCivilization = value; }
        }

        public float RatingPoints {
            get { return ratingPoints; }
            set { ratingPoints = value; }
        }

        public float AdditionalRandomValue {
            get { return additionalRandomValue; }
            set { additionalRandomValue = value; }
        }

        override public string ToString() {
            return string.Format("{0}, Relations={1}, Distance={2}, SameCivilization={3}]", Player.ToString(), Relations, Distance, SameCivilization);
        }
    }

    /// <summary>
    /// Compared against the block manager's leave chance for a member, not against the relation
    /// value itself; a leader starts a relation program only for members whose chance is at or
    /// above it.
    /// </summary>
    public float minimumRelationInBlockToStartProgram;
    public float chanceToLeaveBlockMod = 1f;
    public int topEconomyListLimit = 3;
    /// <summary>
    /// Ratio of action point expenses plus block maintenance to action point income at or above
    /// which the country stops recruiting; with the default 0.9, expenses of 45 against income of
    /// 50 already stop it.
    /// </summary>
    public float maximumExpensesPercentageToAddPlayers = 0.9f;
    /// <summary>
    /// Candidates whose relation to this country is below this value are not rated at all.
    /// </summary>
    public float minimumRelationsToConsiderCalculations = 0.7f;
    /// <summary>
    /// Upper bound of the random bonus added to each rating; at 0 the bonus is always 0.
    /// </summary>
    public float additionalRandomRange;
    public int analyzePlayersRelationLimit = 5;
    public int daysBetweenMemberActions = 30;
    public int daysBetweenTopEconomyActions = 7;
    public int additionalRandomDaysBetweenTopEconomyActions = 30;
    public int additionalRandomDaysBetweenMemberActions = 30;
    /// <summary>
    /// Maximum number of invitations plus programs started in one recruitment pass; the loop stops
    /// once this many succeed.
    /// </summary>
    public int actionsPerTurnLimit = 1;
    public float pointsForSameCivilization = 10f;
    /// <summary>
    /// Evaluated at the shortest distance between any two provinces of the two countries, and the
    /// result is added to the rating.
    /// </summary>
    public AnimationCurve pointsForDistanceBetweenCapitals = new AnimationCurve();
    public Program.ProgramType programToIncreaseRelations = Program.ProgramType.diplRelationAdd;
    [SerializeField]
    private List<PlayerRating> ratingList;

    /// <summary>
    /// These accessors read GlobalManager.Instance on every use, so the global manager must exist
    /// whenever the handler acts.
    /// </summary>
    protected CountriesProvider CurrentCountries {
        get {
            return GlobalManager.Instance.Countries;
        }
    }

    protected BlockManager CurrentBlockManager {
        get {
            return GlobalManager.Instance.blocks;
        }
    }

    protected RelationManager CurrentRelations {
        get {
            return GlobalManager.Instance.relations;
        }
    }

    protected ProgramManager CurrentPrograms {
        get {
            return GlobalManager.Instance.programs;
        }
    }

    protected Timer GameTimer {
        get {
            return GlobalManager.Instance.timer;
        }
    }

    protected WorldEconomy CurrentWorldEconomy {
        get {
            return  GlobalManager.Instance.economy;
        }
    }

    /// <summary>
    /// Current randomized interval for the top-economy branch, rerolled after each time it fires.
    /// </summary>
    private int DaysBetweenActions { get; set; }

    private int DaysBetweenMemberActions { get; set; }

    public BlockBehavior()
        : base() {
        handlerName = "BlockBehavior";
        HandlerType = Type.BlockBehaviour;
    }

    public override void Initialize(AIPlayer aiPlayer) {
        SetAIPlayer(aiPlayer);

        CalculateDaysBetweenActions();
        CalculateDaysBetweenMemberActions();
    }

    /// <summary>
    /// Builds a separately configured handler on a new GameObject for another AI player. The curve
    /// is assigned by reference, so copies share one AnimationCurve instance; Initialize then rolls
    /// the copy's own intervals.
    /// </summary>
    public override ActionHandler GetCopyFor(AIPlayer aiPlayer) {
        GameObject handlerObject = new GameObject();
        BlockBehavior copy = handlerObject.AddComponent<BlockBehavior>();

        copy.chanceToLeaveBlockMod = chanceToLeaveBlockMod;
        copy.actionsPerTurnLimit = actionsPerTurnLimit;
        copy.analyzePlayersRelationLimit = analyzePlayersRelationLimit;
        copy.daysBetweenTopEconomyActions = daysBetweenTopEconomyActions;
        copy.daysBetweenMemberActions = daysBetweenMemberActions;
        copy.maximumExpensesPercentageToAddPlayers = maximumExpensesPercentageToAddPlayers;
        copy.minimumRelationInBlockToStartProgram = minimumRelationInBlockToStartProgram;
        copy.minimumRelationsToConsiderCalculations = minimumRelationsToConsiderCalculations;
        copy.programToIncreaseRelations = programToIncreaseRelations;
        copy.topEconomyListLimit = topEconomyListLimit;
        copy.pointsForDistanceBetweenCapitals = pointsForDistanceBetweenCapitals;
        copy.pointsForSameCivilization = pointsForSameCivilization;
        copy.additionalRandomRange = additionalRandomRange;
        copy.additionalRandomDaysBetweenTopEconomyActions = additionalRandomDaysBetweenTopEconomyActions;
        copy.additionalRandomDaysBetweenMemberActions = additionalRandomDaysBetweenMemberActions;

        copy.Initialize(aiPlayer);

        return copy;
    }

    /// <summary>
    /// The member branch can remove the country from its block before the leader branch runs, even
    /// though playerBlock was read first. This causes no conflict: the member branch acts only when
    /// the country is not the leader, and the leader branch only when it is.
    /// </summary>
    public override void HandleAction() {
        Block playerBlock = CurrentPlayer.MemberOfBlock;

        if (GameTimer.IsIntervalueHit(DaysBetweenMemberActions)) {
            CalculateDaysBetweenMemberActions();
            HandleBlockAsMember(playerBlock);
        }

        HandleCurrentBlock(playerBlock);

        if (GameTimer.IsIntervalueHit(DaysBetweenActions)) {
            CalculateDaysBetweenActions();
            HandleBlockAsTopEconomy(playerBlock);
        }
    }

    private void HandleBlockAsTopEconomy(Block playerBlock) {
        int maintenceApCost = CurrentBlockManager.maintenceAPtCost;
        int currentAPExpenses =  CurrentPlayer.ActionPoints.GetActionPointsExpenses() + maintenceApCost;
        // Multiplying by 1.0f makes the division below floating point; with zero income and
        // positive expenses the ratio becomes infinity and recruitment is skipped.
        float currentAPIncome = CurrentPlayer.ActionPoints.GetActionPointsIncome() * 1.0f;
        float currentExpensePercentage = currentAPExpenses / currentAPIncome;

        int creationApCost = CurrentBlockManager.creationAPtCost;

        // check player is in top
        if (PlayerIsInTopEconomy() == false || currentExpensePercentage >= maximumExpensesPercentageToAddPlayers) {
            return;
        }

        ratingList = GetPlayerRatingsList();

        Program programToIncrease = CurrentPrograms.GetProgram(programToIncreaseRelations);
        float jointToNeededRelation = CurrentBlockManager.jointToNeededRelation;
        int actionsMade = 0;

        // Army power is read once, before any invitation in this loop.
        int currentArmyPower = CurrentPlayer.Army.ArmyPower.ParameterValue;

        for (int i = 0; i < ratingList.Count; i++) {
            // Candidates that are already related well enough, while the country has enough action
            // points for creation, get an invitation; all others get the relation program instead.
            // A well-related candidate whose invitation checks fail gets nothing this pass.
            if (ratingList[i].Relations >= jointToNeededRelation && CurrentPlayer.ActionPoints.ParameterValue >= creationApCost) {
                int neededArmySize = CurrentBlockManager.GetArmySizeNeededToJoin(ratingList[i].Player, CurrentPlayer);
                if (ratingList[i].Player.MemberOfBlock == null && currentArmyPower >= neededArmySize && CurrentBlockManager.CheckForSuccess(CurrentPlayer, ratingList[i].Player)) {
                    CurrentBlockManager.AddPlayerToBlock(CurrentPlayer, ratingList[i].Player);
                    actionsMade++;
                }
            } else {
                bool canImplement = CanImplementProgram(CurrentPlayer, ratingList[i].Player, programToIncrease);
                if (canImplement) {
                    CurrentPlayer.Programs.ImplementProgram(programToIncrease, ratingList[i].Player);
                    actionsMade++;
                }
            }

            // With the default limit of 1, at most one invitation or program happens per pass.
            if (actionsMade >= actionsPerTurnLimit) {
                break;
            }
        }
    }

    private void CalculateDaysBetweenActions() {
        // Random.Range with integers excludes its upper bound, so the defaults 7 and 30 give
        // intervals from 7 to 36 days.
        DaysBetweenActions = daysBetweenTopEconomyActions + GetAdditionalRandomDays();
    }

    private void CalculateDaysBetweenMemberActions() {
        // By the same rule, 30 plus 0 to 29 gives 30 to 59 days.
        DaysBetweenMemberActions = daysBetweenMemberActions + Random.Range(0, additionalRandomDaysBetweenMemberActions);
    }

    private int GetAdditionalRandomDays() {
        return Random.Range(0, additionalRandomDaysBetweenTopEconomyActions);
    }

    /// <summary>
    /// True when any running war of the country has TheatreFinish set; null war entries are
    /// skipped.
    /// </summary>
    private bool IsWaitingForPeace(GlobalPlayer currentCountry) {
        List<War> wars = currentCountry.RunningWars;
        for (int i = 0; i < wars.Count; i++) {
            War currentWar = wars[i];
            if (currentWar != null) {
                if (currentWar.TheatreFinish) {
                    return true;
                }
            }
        }
        return false;
    }

    private List<PlayerRating> GetPlayerRatingsList() {
        List<PlayerRating> playerRatings = new List<PlayerRating>();

        Civilization playerCivilization = CurrentPlayer.GetCivilization();
        List<GlobalPlayer> currentCountries = CurrentCountries.Gplayers;
        for (int i = 0; i < currentCountries.Count; i++) {
            GlobalPlayer currentCountry = currentCountries[i];
            if (currentCountry != null && currentCountry.IsHumanPlayer == false && currentCountry.MemberOfBlock == null && currentCountry != CurrentPlayer) {
                // skip players waiting for a peace process
                if (IsWaitingForPeace(currentCountry)) {
                    continue;
                }

                float currentRelations = CurrentRelations.GetPlayerRelation(CurrentPlayer, currentCountry);
                if (currentRelations >= minimumRelationsToConsiderCalculations) {
                    Civilization country = currentCountry.GetCivilization();
                    float shortestDistance = GetShortestDistanceBetween(CurrentPlayer, currentCountry);
                    PlayerRating rating = new PlayerRating(currentCountry, currentRelations);
                    rating.Distance = shortestDistance;
                    rating.AdditionalRandomValue = Random.Range(0, additionalRandomRange);
                    // Counts as the same civilization only when both sides have a civilization and
                    // their ids are equal.
                    rating.SameCivilization = country != null && playerCivilization != null && country.id == playerCivilization.id;

                    CalculateRatingPoints(rating);
                    if (rating.Player != null) {
                        playerRatings.Add(rating);
                    }
                }
            }
        }

        // Sorted best first, then trimmed; for example 8 candidates with the default limit of 5
        // leave the top 5.
        playerRatings.Sort(ComparePlayersRating);
        if (playerRatings.Count > analyzePlayersRelationLimit) {
            playerRatings = playerRatings.GetRange(0, analyzePlayersRelationLimit);
        }

        return playerRatings;
    }

    /// <summary>
    /// Sums relation, curve points for distance, the civilization bonus and the random bonus. For
    /// example, relation 0.8, curve value 2, same civilization 10 and random 0.3 give 13.1. A
    /// country with no provinces has distance -1, and the curve is evaluated there.
    /// </summary>
    private void CalculateRatingPoints(PlayerRating rating) {
        float ratingPoints = rating.Relations;

        rating.PointsForDistance = pointsForDistanceBetweenCapitals.Evaluate(rating.Distance);
        ratingPoints += rating.PointsForDistance;
        ratingPoints += rating.SameCivilization ? pointsForSameCivilization : 0f;
        ratingPoints += rating.AdditionalRandomValue;

        rating.RatingPoints = ratingPoints;
    }

    private void HandleCurrentBlock(Block playerBlock) {
        if (playerBlock != null) {
            // check  if player is the leader
            if (playerBlock.Leader == CurrentPlayer) {
                Program programToStart = CurrentPrograms.GetProgram(programToIncreaseRelations);

                for (int i = 0; i < playerBlock.PlayersInBlock.Count; i++) {
                    HandleBlockPlayer(CurrentPlayer, playerBlock.PlayersInBlock[i], playerBlock, programToStart);
                }
            }
        }
    }

    private void HandleBlockPlayer(GlobalPlayer blockLeader, GlobalPlayer member, Block playerBlock, Program programToStart) {
        float playerRelation = CurrentRelations.GetPlayerRelation(blockLeader, member);
        // The block manager turns the relation into a leave chance, which decides whether the
        // leader spends a program on this member.
        float chanceToLeaveBlock = CurrentBlockManager.ChanceToLeaveBlock(playerBlock, playerRelation);
        if (chanceToLeaveBlock >= minimumRelationInBlockToStartProgram && member != blockLeader) {
            bool canImplement = CanImplementProgram(blockLeader, member, programToStart);
            if (canImplement) {
                blockLeader.Programs.ImplementProgram(programToStart, member);
            }
        }
    }

    private bool CanImplementProgram(GlobalPlayer player, GlobalPlayer otherPlayer, Program programToStart) {
        bool canStartProgram = player.Programs.CanImplementProgram(otherPlayer, programToStart);
        return canStartProgram;
    }

    private bool PlayerIsInTopEconomy() {
        List<GlobalPlayer> topEconomy = CurrentWorldEconomy.PlayersByEconomy;
        for (int i = 0, limit = Mathf.Min(topEconomy.Count, topEconomyListLimit); i < limit; i++) {
            if (topEconomy[i] == AiPlayer.Player) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sort comparison that puts higher rating points first. On equal points the greater distance
    /// comes first, and after that a same-civilization candidate comes before one that is not.
    /// </summary>
    private int ComparePlayersRating(PlayerRating currentPlayer, PlayerRating nextPlayer) {
        float currentRating = currentPlayer.RatingPoints;
        float nextRating = nextPlayer.RatingPoints;
        int result = nextRating.CompareTo(currentRating);
        if (result == 0) {
            float currentDistance = currentPlayer.Distance;
            result = nextPlayer.Distance.CompareTo(currentDistance);
            if (result == 0) {
                bool sameCivilization = currentPlayer.SameCivilization;
                result =  nextPlayer.SameCivilization.CompareTo(sameCivilization);
            }
        }

        return result;
    }

    private void HandleBlockAsMember(Block playerBlock) {
        // Applies only to members that are not the leader, and the leave roll happens only when
        // relation to the leader is below the block's required minimum.
        if (playerBlock != null && playerBlock.Leader != AiPlayer.Player) {
            float playerRelationToLeader = CurrentRelations.GetPlayerRelation(AiPlayer.Player, playerBlock.Leader);
            if (playerRelationToLeader < playerBlock.MinimumNeededRelation) {
                ChanceToLeaveBlock(playerBlock, playerRelationToLeader);
            }
        }
    }

    /// <summary>
    /// Compares every province pair, so cost grows with the product of both province counts. The
    /// result is -1 when either country has no provinces; that marker cannot clash with a real
    /// result because distances are never negative.
    /// </summary>
    private float GetShortestDistanceBetween(GlobalPlayer currentPlayer, GlobalPlayer otherPlayer) {
        float shortestDistance = -1;
        for (int i = 0; i < currentPlayer.ProvincesOnMap.Count; i++) {
            for (int j = 0; j < otherPlayer.ProvincesOnMap.Count; j++) {
                float currentDistance = Vector3.Distance(currentPlayer.ProvincesOnMap[i].Pos, otherPlayer.ProvincesOnMap[j].Pos);

                if (shortestDistance == -1 || currentDistance < shortestDistance) {
                    shortestDistance = currentDistance;
                }
            }
        }

        return shortestDistance;
    }

    private void ChanceToLeaveBlock(Block block, float relation) {
        // The manager's chance is scaled by chanceToLeaveBlockMod; for example 0.2 with a modifier
        // of 1.5 gives 0.3, so a Random.value below 0.3 makes the country leave.
        float chanceToLeaveBlock = GlobalManager.Instance.blocks.ChanceToLeaveBlock(block, relation) * chanceToLeaveBlockMod;
        if (Random.value <  chanceToLeaveBlock) {
            GlobalManager.Instance.blocks.LeavePlayerFromBlock(AiPlayer.Player, AiPlayer.Player.MemberOfBlock, false);
        }
    }
}
