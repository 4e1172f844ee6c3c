using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How United Nations members rate a resolution proposition, and the lobby support it has.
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

    private Dictionary<GlobalPlayer, LobbySupport> lobbyPoints = new Dictionary<GlobalPlayer, LobbySupport>();

    public Dictionary<GlobalPlayer, LobbySupport> LobbyPoints { get { return lobbyPoints; } }

    public bool ShouldAccept(GlobalPlayer member, ResolutionProposition proposition)
    {
        throw new NotImplementedException();
    }

    public Pair<List<string>, List<string>> GetMessages(GlobalPlayer member, ResolutionProposition proposition, out float sum)
    {
        throw new NotImplementedException();
    }

    public void Lobby(GlobalPlayer player)
    {
        throw new NotImplementedException();
    }
}
