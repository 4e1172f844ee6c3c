using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scenario component with the warhead costs and times, the projects that unlock nuclear arms,
/// the attack definitions and their conditions.
/// </summary>
public class NuclearWarheadsManager : MonoBehaviour, ITick
{
    [SerializeField]
    private int moneyToBuildWarhead;
    [SerializeField]
    private int moneyMaintenancePerWarhead;
    [SerializeField]
    private int resourcesPerWarhead;
    [SerializeField]
    private int timeToBuildWarhead;
    [SerializeField]
    private int cooldownBetweenAttacks;
    [SerializeField]
    private List<string> requiredProjects = new List<string>();
    [SerializeField]
    private List<PropertyCondition> conditionsList = new List<PropertyCondition>();
    [SerializeField]
    private List<NuclearAttackBase> nuclearAttacks = new List<NuclearAttackBase>();
    [SerializeField]
    private string doYouWantToCancelKey = "CANCEL_WARHEADS_QUESTION";

    private List<GlobalPlayer> playersWithStateChange = new List<GlobalPlayer>();

    public int MoneyToBuildWarhead { get { return moneyToBuildWarhead; } }
    public int MoneyMaintenancePerWarhead { get { return moneyMaintenancePerWarhead; } }
    public int ResourcesPerWarhead { get { return resourcesPerWarhead; } }
    public int TimeToBuildWarhead { get { return timeToBuildWarhead; } }
    public int CooldownBetweenAttacks { get { return cooldownBetweenAttacks; } }

    /// <summary>Project names that must all be active to have nuclear arms.</summary>
    public List<string> RequiredProjects { get { return requiredProjects; } }

    public List<PropertyCondition> ConditionsList { get { return conditionsList; } }

    /// <summary>Players whose nuclear state changed since the last UpdatePlayersState.</summary>
    public List<GlobalPlayer> PlayersWithStateChange { get { return playersWithStateChange; } }

    /// <summary>Localized question of the cancel-warheads popup.</summary>
    public string DoYouWantToCancelText
    {
        get { return LanguageManager.Instance.GetValue(doYouWantToCancelKey); }
    }

    public static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;

    /// <summary>Starts the daily warhead building, cooldowns and attack preparations.</summary>
    public void InitializeManager()
    {
        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
    }

    public void DisposeManager()
    {
        GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, timerLoopType);
        playersWithStateChange.Clear();
    }

    public void Tick()
    {
        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        for (int i = 0; i < players.Count; i++)
        {
            players[i].NuclearPotential.HandleBuildingTasks();
        }
    }

    /// <summary>
    /// A change of any player's nuclear state can change the attack conditions in every war, so
    /// all players' conditions are recalculated once for the queued changes.
    /// </summary>
    public void UpdatePlayersState()
    {
        if (playersWithStateChange.Count == 0)
        {
            return;
        }
        playersWithStateChange.Clear();
        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        for (int i = 0; i < players.Count; i++)
        {
            players[i].NuclearPotential.UpdateConditions();
        }
    }

    /// <summary>Fresh copies of the attack definitions for the owner.</summary>
    public List<NuclearAttackBase> GetNuclearAttacksCopy(GlobalPlayer owner)
    {
        List<NuclearAttackBase> copies = new List<NuclearAttackBase>();
        for (int i = 0; i < nuclearAttacks.Count; i++)
        {
            NuclearAttackBase copy = nuclearAttacks[i].GetCopy();
            copy.AttackerPlayer = owner;
            copies.Add(copy);
        }
        return copies;
    }
}
