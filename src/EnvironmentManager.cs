using System;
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
    }

    /// <summary>One environment state; PreviousState is null for the first (undamaged) one.</summary>
    public class EnvironmentState
    {
        public EnvironmentState PreviousState { get; set; }
    }

    public float CurrentEnvironmentDamage { get; set; }

    public EnvironmentState CurrentState { get; private set; }

    public void OnStart()
    {
        throw new NotImplementedException();
    }

    public void OnNewPlayer(GlobalPlayer player)
    {
        throw new NotImplementedException();
    }

    public void ActivateCurrentStateAfterLoad()
    {
        throw new NotImplementedException();
    }

    public void ReleaseManager()
    {
        throw new NotImplementedException();
    }

    public EnvironmentManagerState GetManagerSaveState()
    {
        throw new NotImplementedException();
    }
}
