/*
 * Represents one live instance of a resolution during and after a vote, tracking the proposer, the
 * supporters, a voting countdown and the players its effects apply to. ActivateResolution computes
 * targets from the conditions and then turns on every effect. UpdateTarget adds or drops single
 * players as they start or stop meeting the conditions. DeactivateResolution turns effects off and
 * can mark the whole resolution as expired. Attack effects create notifications that are kept so
 * they can be expired later. SaveObject and LoadObject store players as save IDs, and loading
 * fills ID lists rather than player references.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ResolutionProposition : ResolutionDefinition, iSaver
{
    /// <summary>
    /// Hides the inherited timeDuration. The TimeDuration property below reads and writes this
    /// field whenever it is reached through a ResolutionProposition reference.
    /// </summary>
    [SerializeField]
    private int timeDuration;

    /// <summary>
    /// The player that proposed the resolution
    /// </summary>
    private GlobalPlayer resolutionProposer;

    private bool voteForCancel = false;

    /// <summary>
    /// How many turns left to lobby
    /// </summary>
    private int votingTime;

    /// <summary>
    /// supportersList holds the players backing the vote, definedTargetPlayers holds the targets
    /// used when there are no conditions, and targetPlayers holds the players the effects currently
    /// apply to.
    /// </summary>
    private List<GlobalPlayer> supportersList = new List<GlobalPlayer>();
    private List<GlobalPlayer> definedTargetPlayers = new List<GlobalPlayer>();
    private List<GlobalPlayer> targetPlayers = new List<GlobalPlayer>();

    /// <summary>
    /// Filled by AddNotifications and emptied by RemoveNotifications.
    /// </summary>
    private List<AttackResolutionNotification> attackNotificationsList = new List<AttackResolutionNotification>();

    public ResolutionProposition()
    {
        TargetPlayersIdList = new List<int>();
        DefinedTargetPlayersIdList = new List<int>();
        SupportersIdsList = new List<int>();
        LobbyIdsAndValues = new List<Pair<int, float>>();
    }

    /// <summary>
    /// The player that proposed the resolution
    /// </summary>
    public GlobalPlayer Proposer
    {
        get { return resolutionProposer; }
        set { resolutionProposer = value; }
    }

    public bool VoteForCancel
    {
        get { return voteForCancel; }
        set { voteForCancel = value; }
    }

    /// <summary>
    /// Stays null unless a cancel vote has a proposer; SaveObject writes a flag recording whether
    /// it is set.
    /// </summary>
    public GlobalPlayer CancelProposer { get; set; }

    /// <summary>
    /// How many turns left to lobby
    /// </summary>
    public int VotingTime { get { return votingTime; } set { votingTime = value; } }
    public int TimeDuration { get => timeDuration; set => timeDuration = value; }
    /// <summary>
    /// Can only be true when there are targets. Example: three targets that are all null or
    /// NoneExist give existNumber 0 and true. With one living target and HasDuration set, it
    /// becomes true once TimeDuration is 0 or below. An empty TargetPlayers list always gives
    /// false.
    /// </summary>
    public bool ResolutionExpired
    {
        get
        {
            if (TargetPlayers.Count > 0)
            {
                int existNumber = TargetPlayers.Count;
                for (int i = 0; i < TargetPlayers.Count; i++)
                {
                    if (TargetPlayers[i] == null || TargetPlayers[i].NoneExist)
                    {
                        existNumber--;
                    }
                }

                if (existNumber == 0)
                {
                    return true;
                }

                if (HasDuration)
                {
                    return TimeDuration <= 0;
                }
            }
            return false;
        }
    }
    public bool VotingInProgress { get { return votingTime > 0; } }
    public List<GlobalPlayer> SupportersList { get => supportersList; set => supportersList = value; }
    public List<GlobalPlayer> DefinedTargetPlayers { get => definedTargetPlayers; set => definedTargetPlayers = value; }
    public List<GlobalPlayer> TargetPlayers { get => targetPlayers; set => targetPlayers = value; }
    private List<AttackResolutionNotification> AttackNotificationsList { get => attackNotificationsList; set => attackNotificationsList = value; }

    public bool MemberShouldAccept(GlobalPlayer unitedNationsMember)
    {
        bool shouldAccept = Rating.ShouldAccept(
            unitedNationsMember, this);
        return shouldAccept;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||. A normal vote therefore needs unconvinced members and a
    /// human proposer, while a cancel vote only needs a human CancelProposer.
    /// </summary>
    public bool IsLobbyAvailable
    {
        get
        {
            return PlayersCountToLobby > 0 && !VoteForCancel && Proposer.IsHumanPlayer
                || VoteForCancel && CancelProposer.IsHumanPlayer;
        }
    }
    /// <summary>
    /// Members minus supporters: 10 members and 4 supporters leave 6. The two costs below multiply
    /// this by the manager's per-player prices, so 6 players at 50 each cost 300.
    /// </summary>
    public int PlayersCountToLobby
    {
        get
        {
            return CurrentResolutionsManager.CurrentMembers.Count - SupportersList.Count;
        }
    }
    public int MoneyCostToLobby
    {
        get
        {
            return PlayersCountToLobby * CurrentResolutionsManager.LobbyCostPerPlayer;
        }
    }
    public int ApCostToLobby
    {
        get
        {
            return PlayersCountToLobby * CurrentResolutionsManager.LobbyApCostPerPlayer;
        }
    }

    public int LobbyCost { get; private set; }
    public int LobbyApCost { get; private set; }
    public int ProposerID { get; set; }
    public bool IsCancelProposer { get; set; }
    public int CancelProposerID { get; set; }
    public List<int> TargetPlayersIdList { get; set; }
    public List<int> DefinedTargetPlayersIdList { get; set; }
    public List<int> SupportersIdsList { get; set; }
    public List<Pair<int, float>> LobbyIdsAndValues { get; set; }

    public Pair<List<string>, List<string>> GetMessages(
        GlobalPlayer unitedNationsMember, out float sum)
    {
        return Rating.GetMessages(unitedNationsMember, this, out sum);
    }

    /// <summary>
    /// Targets must be calculated first, because the effects are handed TargetPlayers during
    /// activation.
    /// </summary>
    public void ActivateResolution()
    {
        CalculateTarget();

        ActivateEffects();

        if (!VoteForCancel && Proposer != null
            && Proposer.IsHumanPlayer
            && AchievementsManager.Instance != null)
        {
            AchievementsManager achievementsManager = AchievementsManager.Instance;
            achievementsManager.CheckAchievement(achievementsManager.SuccessfulResolution);
        }
    }

    /// <summary>
    /// Deactivates for all current targets and marks every effect inactive, while keeping
    /// TargetPlayers intact. It also sets HasDuration and a TimeDuration of -1, so
    /// ResolutionExpired reports true as long as targets remain.
    /// </summary>
    public void DeactivateResolution()
    {
        DeactivateResolution(TargetPlayers, false, true);
    }

    /// <summary>
    /// The comparison is inclusive: support equal to RequiredSupport passes.
    /// </summary>
    public bool IsVotingIsPositive()
    {
        float supportPercentage = CurrentResolutionsManager.GetSupportPercentage(this);
        return supportPercentage >= RequiredSupport;
    }

    /// <summary>
    /// The player in GlobalManager.Instance.Player does the lobbying. It needs lobbying to be
    /// available, enough action points and no running cooldown. The cooldown is restarted before
    /// the costs are deducted and the rolls are made.
    /// </summary>
    public void TryLobby()
    {
        if (!IsLobbyAvailable)
        {
            return;
        }

        int pointsCost = ApCostToLobby;

        GlobalPlayer playerLobbying = GlobalManager.Instance.Player;

        if (playerLobbying.ActionPoints.ParameterValue < pointsCost
            || CurrentResolutionsManager.CurrentLobbyCooldown > 0)
        {
            return;
        }

        CurrentResolutionsManager.CurrentLobbyCooldown = CurrentResolutionsManager.LobbyCooldown;

        int costToDecrease = MoneyCostToLobby;

        playerLobbying.ActionPoints.ParameterValue -= pointsCost;
        playerLobbying.Economy.Money.ParameterValue -= costToDecrease;

        List<GlobalPlayer> players = CurrentResolutionsManager.CurrentMembers;

        // Each non-null member who is neither the lobbying player nor already a supporter gets an
        // independent roll against LobbySuccessProbability. A success calls Rating.Lobby for that
        // member.
        for (int i = 0; i < players.Count; i++)
        {
            GlobalPlayer iteratedPlayer = players[i];
            if (iteratedPlayer == null || iteratedPlayer == playerLobbying
                || SupportersList.Contains(iteratedPlayer))
            {
                continue;
            }
            
            float random = UnityEngine.Random.Range(0f, 1f);

            if (random <= CurrentResolutionsManager.LobbySuccessProbability)
            {
                Rating.Lobby(iteratedPlayer);
            }
        }

        // The results window opens even when no roll succeeded.
        UnityUiRoot.Instance.LobbingResultWindow.ShowResults(this);
    }

    /// <summary>
    /// With onlyForTargets set, the given players are dropped from TargetPlayers and the resolution
    /// keeps running. Without it, the resolution is marked expired through HasDuration and a
    /// TimeDuration of -1. setEffectAsInactive also clears each effect's AlreadyActive flag.
    /// </summary>
    public void DeactivateResolution(List<GlobalPlayer> customTargets,
        bool onlyForTargets = false, bool setEffectAsInactive = false)
    {
        if (Effects != null)
        {
            bool haveAttack = false;
            // The copy gives the removal loop below a separate list to walk. When customTargets is
            // TargetPlayers itself, removing from TargetPlayers would otherwise change the list
            // being iterated.
            List<GlobalPlayer> customTargetsCopy
                = new List<GlobalPlayer>(customTargets);

            for (int i = 0; i < Effects.Count; i++)
            {
                if (Effects[i] == null)
                {
                    continue;
                }
                Effects[i].Proposer = Proposer;
                Effects[i].TargetPlayers = customTargets;

                Effects[i].DeactivateEffect();

                if (setEffectAsInactive)
                {
                    Effects[i].AlreadyActive = false;
                }

                if (Effects[i].CurrentEffectType == ResolutionEffect.EffectType.ATTACK_TARGET)
                {
                    haveAttack = true;
                }
            }

            if (haveAttack)
            {
                RemoveNotifications(customTargetsCopy);
            }

            // Because onlyForTargets is part of the loop condition, the loop runs zero times when
            // the flag is false.
            for (int i = 0; onlyForTargets && i < customTargetsCopy.Count; i++)
            {
                TargetPlayers.Remove(customTargetsCopy[i]);
            }
        }

        if (!onlyForTargets)
        {
            HasDuration = true;
            TimeDuration = -1;
        }
    }

    /// <summary>
    /// Ignored outside voting, when VotingTime is 0 or less, and for players already listed.
    /// </summary>
    public void AddSupporter(GlobalPlayer supporter)
    {
        if (VotingInProgress &&
            !SupportersList.Contains(supporter))
        {
            SupportersList.Add(supporter);
        }
    }

    public void RemoveSupporter(GlobalPlayer player, bool forCancel, bool forceAlways)
    {
        // The proposer of a normal vote, or the cancel proposer of a cancel vote, is never
        // removed; anyone else is removed if present.
        if (!forCancel && player != Proposer || forCancel && player != CancelProposer)
        {
            SupportersList.Remove(player);
        }
    }

    public bool IsPlayerSupported(GlobalPlayer player)
    {
        for (int i = 0; i < SupportersList.Count; i++)
        {
            if (SupportersList[i] == player)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsPlayerAsTarget(GlobalPlayer targetPlayer)
    {
        bool result = true;
        return TargetPlayers != null && TargetPlayers.Contains(targetPlayer) == result;
    }

    /// <summary>
    /// Rechecks one player against all non-null conditions. The first failed condition either drops
    /// an existing target, deactivating effects for that player alone, or rules a new player out. A
    /// new player who passes every condition is added, and effects are activated just for them. An
    /// existing target who still passes is left alone. When ProposerCanBeSelected is false, the
    /// proposer is never handled.
    /// </summary>
    public void UpdateTarget(GlobalPlayer targetToCheck)
    {
        if (targetToCheck == null || !ProposerCanBeSelected && Proposer == targetToCheck)
        {
            return;
        }

        // Conditions and effects take lists, so the single player is wrapped in a one-element
        // list.
        List<GlobalPlayer> tempList = new List<GlobalPlayer>();
        tempList.Add(targetToCheck);

        bool wasTarget = TargetPlayers.Contains(targetToCheck);
        bool isTarget = true;

        for (int i = 0; i < Conditions.Count; i++)
        {
            if (Conditions[i] == null)
            {
                continue;
            }

            List<GlobalPlayer> playersMeetConditions =
                Conditions[i].GetPlayersWhoMeetConditions(tempList);

            if (!playersMeetConditions.Contains(targetToCheck))
            {
                if (wasTarget)
                {
                    DeactivateResolution(tempList, true);
                    break;
                }
                else
                {
                    isTarget = false;
                    break;
                }
            }
        }

        if (!wasTarget && isTarget)
        {
            TargetPlayers.Add(targetToCheck);
            ActivateEffects(tempList);
        }
    }

    public List<ResolutionEffect> GetResolutionEffects(ResolutionEffect.EffectType effectType)
    {
        List<ResolutionEffect> listToReturn = new List<ResolutionEffect>();

        for (int i = 0; i < Effects.Count; i++)
        {
            if (Effects[i] != null && Effects[i].CurrentEffectType == effectType)
            {
                listToReturn.Add(Effects[i]);
            }
        }

        return listToReturn;
    }

    public void StartNew()
    {
    }

    public void SaveState(BinaryWriter bw)
    {
        bw.Write(Proposer.ID);
        bw.Write(voteForCancel);
        bw.Write(votingTime);
        bw.Write(timeDuration);
        SavePlayerList(bw, supportersList);
        SavePlayerList(bw, definedTargetPlayers);
        SavePlayerList(bw, targetPlayers);
    }

    public void AddNotifications(List<GlobalPlayer> targetsList)
    {
        NotificationCenter notificationCenter
            = GlobalManager.Instance.notificationCenter;

        // The proposer never receives an attack notification about their own resolution. Each
        // notification is also kept in AttackNotificationsList so that RemoveNotifications can
        // expire it.
        for (int i = 0; i < targetsList.Count; i++)
        {
            if (targetsList[i] != Proposer)
            {
                AttackResolutionNotification notification =
                    new AttackResolutionNotification(targetsList[i], this);
                notificationCenter.PushNotification(notification);
                AttackNotificationsList.Add(notification);
            }
        }
    }

    public void LoadState(BinaryReader br)
    {
    }

    /// <summary>
    /// For each player only the first matching notification is expired and removed, so one call
    /// clears at most one notification per target.
    /// </summary>
    private void RemoveNotifications(List<GlobalPlayer> targetsList)
    {
        for (int i = 0; i < targetsList.Count; i++)
        {
            int indexOfNotification = -1;
            for (int j = 0; j < AttackNotificationsList.Count; j++)
            {
                if (AttackNotificationsList[j].TargetPlayer == targetsList[i])
                {
                    indexOfNotification = j; 
                    break;
                }
            }

            if (indexOfNotification >= 0)
            {
                AttackResolutionNotification notification = AttackNotificationsList[indexOfNotification];
                notification.HasExpired = true;
                AttackNotificationsList.RemoveAt(indexOfNotification);
            }
        }
    }

    /// <summary>
    /// Writes the count, followed by each player's ID.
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
    /// With no conditions, the defined targets are used, and TargetPlayers then refers to the same
    /// list object as DefinedTargetPlayers. Otherwise the targets are rebuilt as the union of every
    /// non-null condition's list, without duplicates. A null Conditions list leaves TargetPlayers
    /// unchanged.
    /// </summary>
    private void CalculateTarget()
    {
        if (Conditions != null)
        {
            if (Conditions.Count == 0)
            {
                TargetPlayers = DefinedTargetPlayers;
            }
            else
            {
                TargetPlayers.Clear();
                for (int i = 0; i < Conditions.Count; i++)
                {
                    if (Conditions[i] == null)
                    {
                        continue;
                    }

                    List<GlobalPlayer> resolutionTargets = Conditions[i].GetTargetsList(this);
                    MergeLists(resolutionTargets, TargetPlayers);
                }
            }
        }
    }

    /// <summary>
    /// Activates effects only for the given players, as UpdateTarget does when a single player
    /// becomes a target. StartFundingEffect instances are not activated here but are still flagged
    /// AlreadyActive.
    /// </summary>
    private void ActivateEffects(List<GlobalPlayer> targetsList)
    {
        if (Effects != null)
        {
            bool haveAttack = false;

            for (int i = 0; i < Effects.Count; i++)
            {
                if (Effects[i] == null)
                {
                    continue;
                }
                Effects[i].Proposer = Proposer;

                bool noActiveEffect = Effects[i] is StartFundingEffect;

                if (!noActiveEffect)
                {
                    Effects[i].ActivateEffect(targetsList);
                }

                Effects[i].AlreadyActive = true;

                if (Effects[i].CurrentEffectType == ResolutionEffect.EffectType.ATTACK_TARGET)
                {
                    haveAttack = true;
                }
            }

            if (haveAttack)
            {
                AddNotifications(targetsList);
            }
        }
    }

    /// <summary>
    /// Every non-null effect receives the proposer and the whole TargetPlayers list before
    /// ActivateEffect runs. Notifications follow if any effect is ATTACK_TARGET.
    /// </summary>
    private void ActivateEffects()
    {
        if (Effects != null)
        {
            bool isHumanPlayer = Proposer != null && Proposer.IsHumanPlayer;
            bool haveAttack = false;

            for (int i = 0; i < Effects.Count; i++)
            {
                if (Effects[i] == null)
                {
                    continue;
                }

                Effects[i].Proposer = Proposer;
                Effects[i].TargetPlayers = TargetPlayers;

                Effects[i].ActivateEffect();

                Effects[i].AlreadyActive = true;

                if (Effects[i].CurrentEffectType == ResolutionEffect.EffectType.ATTACK_TARGET)
                {
                    haveAttack = true;
                }
            }

            if (haveAttack)
            {
                AddNotifications(TargetPlayers);
            }
        }
    }

    private void MergeLists(List<GlobalPlayer> source, List<GlobalPlayer> destination)
    {
        for (int i = 0; i < source.Count; i++)
        {
            if (!destination.Contains(source[i]))
            {
                destination.Add(source[i]);
            }
        }
    }

    /// <summary>
    /// Uses the same layout as SavePlayerList, but each player is written through
    /// ResolutionsManager.GetPlayerSaveID.
    /// </summary>
    private void SavePlayersIdList(List<GlobalPlayer> playersList, BinaryWriter writer)
    {
        int count = playersList.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            writer.Write(
                ResolutionsManager.GetPlayerSaveID(playersList[i]));
        }
    }

    /// <summary>
    /// Reads in exactly the order SaveObject writes. Player references are not restored here: IDs
    /// go into the ID list properties, and lobby totals go into LobbyIdsAndValues.
    /// </summary>
    internal void LoadObject(BinaryReader reader)
    {
        ResolutionId = reader.ReadString();
        ProposerID = reader.ReadInt32();
        VoteForCancel = reader.ReadBoolean();
        IsCancelProposer = reader.ReadBoolean();
        // The cancel proposer's ID is present only when the saved flag was true.
        if (IsCancelProposer)
        {
            CancelProposerID = reader.ReadInt32();
        }
        VotingTime = reader.ReadInt32();
        TimeDuration = reader.ReadInt32();
        // The order must stay defined targets, targets, supporters to match SaveObject.
        LoadPlayerIdList(DefinedTargetPlayersIdList, reader);
        LoadPlayerIdList(TargetPlayersIdList, reader);
        LoadPlayerIdList(SupportersIdsList, reader);
        LoadLobbyList(LobbyIdsAndValues, reader);
    }

    /// <summary>
    /// Appends without clearing, so it relies on the lists being empty, as the constructor leaves
    /// them.
    /// </summary>
    private void LoadPlayerIdList(List<int> listToFill, BinaryReader reader)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int id = reader.ReadInt32();
            listToFill.Add(id);
        }
    }

    private void LoadLobbyList(List<Pair<int, float>> listToFill, BinaryReader reader)
    {
        // Clears the list first, then reads count pairs of player ID and float total.
        listToFill.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int id = reader.ReadInt32();
            float value = reader.ReadSingle();

            listToFill.Add(new Pair<int, float>(id, value));
        }
    }

    internal void SaveObject(BinaryWriter writer)
    {
        writer.Write(ResolutionId);
        writer.Write(ResolutionsManager.GetPlayerSaveID(Proposer));
        writer.Write(VoteForCancel);
        // The flag is written before the optional cancel proposer ID so that LoadObject knows
        // whether to read it.
        bool isCancelConsulate = CancelProposer != null;
        writer.Write(isCancelConsulate);
        if (isCancelConsulate)
        {
            writer.Write(
                ResolutionsManager.GetPlayerSaveID(CancelProposer));
        }
        writer.Write(VotingTime);
        writer.Write(TimeDuration);
        SavePlayersIdList(DefinedTargetPlayers, writer);
        SavePlayersIdList(TargetPlayers, writer);
        SavePlayersIdList(SupportersList, writer);
        SaveLobbyList(Rating.LobbyPoints, writer);
    }

    /// <summary>
    /// Writes the entry count, then each player's save ID and TotalValue, following the
    /// dictionary's enumeration order.
    /// </summary>
    private void SaveLobbyList(Dictionary<GlobalPlayer,
        ResolutionRating.LobbySupport> lobbyDictionary, BinaryWriter writer)
    {
        int count = lobbyDictionary.Count;
        writer.Write(count);
        foreach (GlobalPlayer player in lobbyDictionary.Keys)
        {
            writer.Write(
                ResolutionsManager.GetPlayerSaveID(player));
            writer.Write(lobbyDictionary[player].TotalValue);
        }

    }
}
