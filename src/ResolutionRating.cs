using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How United Nations members rate a resolution proposition, and the lobby support it has.
/// Each factor gives points; a member accepts when their sum reaches the manager's
/// PointsToAcceptProposition. The factors are the ones UnitedNationsLocalization names: the targets'
/// and the voter's political system, relations with the proposer and with the targets, the proposer
/// in the voter's block, the voter being a target, an active project of the voter, and lobby points.
/// On a cancel vote the points about the resolution itself count against it, while those about the
/// player who asks (relation, block, lobby) count for the cancel.
/// </summary>
public class ResolutionRating : ScriptableObject
{
    /// <summary>
    /// Lobby support of one member.
    /// </summary>
    public class LobbySupport
    {
        public LobbySupport(float totalValue)
        {
            TotalValue = totalValue;
        }

        public float TotalValue { get; set; }
    }

    /// <summary>
    /// A value for one political system.
    /// </summary>
    [Serializable]
    public class SystemRating
    {
        [SerializeField]
        private PoliticSystem.Type key;
        [SerializeField]
        private float value;

        public SystemRating(PoliticSystem.Type key, float value)
        {
            this.key = key;
            this.value = value;
        }

        public PoliticSystem.Type Key { get { return key; } set { key = value; } }
        public float Value { get { return value; } set { this.value = value; } }
    }

    /// <summary>
    /// Relation is 0..100 with 50 neutral: points are (relation - 50) times these multipliers.
    /// </summary>
    private const float NEUTRAL_RELATION = 50f;

    /// <summary>
    /// Points by the political system of the targets (their mean).
    /// </summary>
    [SerializeField]
    private List<SystemRating> targetSystemRating = new List<SystemRating>();
    /// <summary>
    /// Points by the political system of the voting member.
    /// </summary>
    [SerializeField]
    private List<SystemRating> voterSystemRating = new List<SystemRating>();
    [SerializeField]
    private float relationWithProposerMultiplier;
    /// <summary>
    /// Applied to the mean relation of the voter with the targets other than itself.
    /// </summary>
    [SerializeField]
    private float relationWithTargetMultiplier;
    [SerializeField]
    private float memberOfMyBlockPoints;
    [SerializeField]
    private float iAmATargetPoints;
    [SerializeField]
    private string activeProjectId;
    [SerializeField]
    private float activeProjectPoints;

    private Dictionary<GlobalPlayer, LobbySupport> lobbyPoints = new Dictionary<GlobalPlayer, LobbySupport>();

    public Dictionary<GlobalPlayer, LobbySupport> LobbyPoints { get { return lobbyPoints; } }

    public bool ShouldAccept(GlobalPlayer member, ResolutionProposition proposition)
    {
        float sum;
        GetMessages(member, proposition, out sum);
        return sum >= proposition.CurrentResolutionsManager.PointsToAcceptProposition;
    }

    /// <summary>
    /// The reasons of the member, as "text: points": Key those for, Value those against; sum is the
    /// total of the points.
    /// </summary>
    public Pair<List<string>, List<string>> GetMessages(GlobalPlayer member, ResolutionProposition proposition, out float sum)
    {
        Pair<List<string>, List<string>> messages = new Pair<List<string>, List<string>>(new List<string>(), new List<string>());
        UnitedNationsLocalization localization = proposition.CurrentResolutionsManager.Localization;
        bool forCancel = proposition.VoteForCancel;
        float resolutionSign = forCancel ? -1f : 1f;
        GlobalPlayer asking = forCancel ? proposition.CancelProposer : proposition.Proposer;
        List<GlobalPlayer> targets = GetTargets(proposition);
        sum = 0f;

        float targetSystem = 0f;
        float targetRelation = 0f;
        int otherTargets = 0;
        for (int i = 0; i < targets.Count; i++)
        {
            targetSystem += GetSystemValue(targetSystemRating, targets[i].CurrentPoliticalSystem);
            if (targets[i] != member)
            {
                targetRelation += member.RelationWith(targets[i]) - NEUTRAL_RELATION;
                otherTargets++;
            }
        }
        if (targets.Count > 0)
        {
            targetSystem /= targets.Count;
        }
        if (otherTargets > 0)
        {
            targetRelation /= otherTargets;
        }

        sum += AddMessage(messages, localization.TargetSystemKey, resolutionSign * targetSystem);
        sum += AddMessage(messages, localization.VoterSystemKey, resolutionSign * GetSystemValue(voterSystemRating, member.CurrentPoliticalSystem));
        if (asking != null && asking != member)
        {
            sum += AddMessage(messages, localization.RelationsWithProposerKey, (member.RelationWith(asking) - NEUTRAL_RELATION) * relationWithProposerMultiplier);
            if (asking.MemberOfBlock != null && asking.MemberOfBlock == member.MemberOfBlock)
            {
                sum += AddMessage(messages, localization.MemberOfMyBlockKey, memberOfMyBlockPoints);
            }
        }
        sum += AddMessage(messages, localization.RelationsWithTargetKey, resolutionSign * targetRelation * relationWithTargetMultiplier);
        if (targets.Contains(member))
        {
            sum += AddMessage(messages, localization.IAmATargetKey, resolutionSign * iAmATargetPoints);
        }
        if (!string.IsNullOrEmpty(activeProjectId) && member.Programs.IsProjectActive(activeProjectId))
        {
            sum += AddMessage(messages, localization.ActiveProjectKey, resolutionSign * activeProjectPoints);
        }
        LobbySupport lobby;
        if (LobbyPoints.TryGetValue(member, out lobby))
        {
            sum += AddMessage(messages, localization.LobbyPoints, lobby.TotalValue);
        }
        return messages;
    }

    /// <summary>
    /// The lobbied member gets the manager's LobbyAdditionalPoints more.
    /// </summary>
    public void Lobby(GlobalPlayer player)
    {
        float points = GlobalManager.Instance.resolutionsManager.LobbyAdditionalPoints;
        LobbySupport support;
        if (LobbyPoints.TryGetValue(player, out support))
        {
            support.TotalValue += points;
        }
        else
        {
            LobbyPoints.Add(player, new LobbySupport(points));
        }
    }

    /// <summary>
    /// The targets the resolution has or would have: once active its TargetPlayers; while voted on
    /// the defined targets that meet any of its conditions (all of them without conditions), without
    /// the proposer when it may not be selected.
    /// </summary>
    private List<GlobalPlayer> GetTargets(ResolutionProposition proposition)
    {
        if (proposition.TargetPlayers.Count > 0)
        {
            return proposition.TargetPlayers;
        }
        List<GlobalPlayer> defined = new List<GlobalPlayer>(proposition.DefinedTargetPlayers);
        if (!proposition.ProposerCanBeSelected)
        {
            defined.Remove(proposition.Proposer);
        }
        if (proposition.Conditions == null || proposition.Conditions.Count == 0)
        {
            return defined;
        }
        List<GlobalPlayer> result = new List<GlobalPlayer>();
        for (int i = 0; i < proposition.Conditions.Count; i++)
        {
            if (proposition.Conditions[i] == null)
            {
                continue;
            }
            List<GlobalPlayer> meeting = proposition.Conditions[i].GetPlayersWhoMeetConditions(defined);
            for (int j = 0; j < meeting.Count; j++)
            {
                if (!result.Contains(meeting[j]))
                {
                    result.Add(meeting[j]);
                }
            }
        }
        return result;
    }

    private float GetSystemValue(List<SystemRating> ratings, PoliticSystem.Type system)
    {
        SystemRating rating = ratings.Find((SystemRating r) => r.Key == system);
        return rating != null ? rating.Value : 0f;
    }

    /// <summary>
    /// A non-zero value adds "text: points" to the reasons for (positive) or against (negative).
    /// </summary>
    private float AddMessage(Pair<List<string>, List<string>> messages, string key, float value)
    {
        if (value == 0f)
        {
            return 0f;
        }
        string text = string.Format("{0}: {1}", LanguageManager.Instance.GetValue(key), value.ToString("+0;-0"));
        if (value > 0f)
        {
            messages.Key.Add(text);
        }
        else
        {
            messages.Value.Add(text);
        }
        return value;
    }
}
