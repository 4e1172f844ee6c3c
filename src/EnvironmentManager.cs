using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World environment damaged by nuclear attacks; the damage moves it through states.
/// </summary>
public class EnvironmentManager : MonoBehaviour
{
    /// <summary>Saved state of the manager.</summary>
    [Serializable]
    public class EnvironmentManagerState
    {
        public float EnvironmentDamage { get; set; }
    }

    /// <summary>
    /// One environment state: it holds from its minimum damage on, and its effects apply to every
    /// country. PreviousState is null for the first (undamaged) one.
    /// </summary>
    [Serializable]
    public class EnvironmentState
    {
        public string name;
        public float minimumDamage;
        public List<EffectValue> effects = new List<EffectValue>();

        public EnvironmentState PreviousState { get; set; }
    }

    /// <summary>The states by rising damage; the first one is the undamaged environment.</summary>
    [SerializeField]
    private List<EnvironmentState> states = new List<EnvironmentState>();

    public float CurrentEnvironmentDamage { get; set; }

    public EnvironmentState CurrentState { get; private set; }

    /// <summary>Links the states and takes the one the current damage has reached.</summary>
    public void OnStart()
    {
        EnvironmentState previous = null;
        for (int i = 0; i < states.Count; i++)
        {
            states[i].PreviousState = previous;
            previous = states[i];
        }
        CurrentState = states[0];
        for (int i = 1; i < states.Count && states[i].minimumDamage <= CurrentEnvironmentDamage; i++)
        {
            CurrentState = states[i];
        }
    }

    public void OnNewPlayer(GlobalPlayer player)
    {
        ApplyCurrentState(player);
    }

    /// <summary>Applies the current state's effects to every country.</summary>
    public void ActivateCurrentStateAfterLoad()
    {
        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        for (int i = 0; i < players.Count; i++)
        {
            ApplyCurrentState(players[i]);
        }
    }

    public void ReleaseManager()
    {
        CurrentState = null;
    }

    public EnvironmentManagerState GetManagerSaveState()
    {
        return new EnvironmentManagerState() { EnvironmentDamage = CurrentEnvironmentDamage };
    }

    private void ApplyCurrentState(GlobalPlayer player)
    {
        List<EffectValue> effects = CurrentState.effects;
        for (int i = 0; i < effects.Count; i++)
        {
            EffectValue effect = effects[i].GetCopy();
            effect.AppyCreate(player, null, 0, alternativeName: CurrentState.name);
            effect.ApplyStart(player);
        }
    }
}
