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

    private float currentEnvironmentDamage;

    /// <summary>The effects of the current state each country holds, to end them when it changes.</summary>
    private Dictionary<GlobalPlayer, List<EffectValue>> appliedEffects = new Dictionary<GlobalPlayer, List<EffectValue>>();

    /// <summary>
    /// The damage nuclear attacks did. Once the manager has started, damage that reaches another
    /// state moves the environment to it, for every country.
    /// </summary>
    public float CurrentEnvironmentDamage
    {
        get { return currentEnvironmentDamage; }
        set
        {
            currentEnvironmentDamage = value;
            if (CurrentState != null)
            {
                EnvironmentState reached = GetStateForDamage();
                if (reached != CurrentState)
                {
                    CurrentState = reached;
                    ActivateCurrentStateAfterLoad();
                }
            }
        }
    }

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
        CurrentState = GetStateForDamage();
    }

    /// <summary>The last state whose minimum damage the current damage has reached.</summary>
    private EnvironmentState GetStateForDamage()
    {
        EnvironmentState reached = states[0];
        for (int i = 1; i < states.Count && states[i].minimumDamage <= CurrentEnvironmentDamage; i++)
        {
            reached = states[i];
        }
        return reached;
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
        appliedEffects.Clear();
    }

    public EnvironmentManagerState GetManagerSaveState()
    {
        return new EnvironmentManagerState() { EnvironmentDamage = CurrentEnvironmentDamage };
    }

    /// <summary>Ends the effects the country holds from an earlier state and applies the current state's.</summary>
    private void ApplyCurrentState(GlobalPlayer player)
    {
        List<EffectValue> applied;
        if (appliedEffects.TryGetValue(player, out applied))
        {
            for (int i = 0; i < applied.Count; i++)
            {
                applied[i].ApplyEnd(player);
            }
        }
        applied = new List<EffectValue>();
        appliedEffects[player] = applied;

        List<EffectValue> effects = CurrentState.effects;
        for (int i = 0; i < effects.Count; i++)
        {
            EffectValue effect = effects[i].GetCopy();
            effect.AppyCreate(player, null, 0, alternativeName: CurrentState.name);
            effect.ApplyStart(player);
            applied.Add(effect);
        }
    }
}
