using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rewards of one rank of a score ranking.
/// </summary>
[Serializable]
public class ScoreRankRewards
{
    [SerializeField]
    private List<EffectValue> rewardsList = new List<EffectValue>();

    public List<EffectValue> RewardsList { get { return rewardsList; } set { rewardsList = value; } }

    /// <summary>The rank these rewards were last given for.</summary>
    public int Rank { get; set; }

    /// <summary>The player holding these rewards, until Deactivate.</summary>
    private GlobalPlayer Owner { get; set; }

    /// <summary>
    /// Starts every reward effect on the player for the duration, named after the ranking. When
    /// restoring (ignoreApplyOnce) the one-time effects are skipped, as they were already applied.
    /// </summary>
    public void ActivateOnPlayer(GlobalPlayer player, int rank, int duration, string title, Sprite icon, bool ignoreApplyOnce)
    {
        Owner = player;
        Rank = rank;
        for (int i = 0; i < rewardsList.Count; i++)
        {
            if (ignoreApplyOnce && rewardsList[i].Behaviour == EffectValue.EffBehaviour.applyOnce)
            {
                continue;
            }

            // The end day is counted again from today, as the same rewards return every cycle.
            rewardsList[i].DayWhenEnd = 0;
            rewardsList[i].AppyCreate(player, null, duration, null, null, title, null, icon, null, null);
            rewardsList[i].ApplyStart(player, null);
        }
    }

    /// <summary>
    /// Ends the reward effects on the player that holds them.
    /// </summary>
    public void Deactivate()
    {
        if (Owner == null)
        {
            return;
        }

        for (int i = 0; i < rewardsList.Count; i++)
        {
            rewardsList[i].ApplyEnd(Owner, null);
        }
        Owner = null;
    }
}
