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

    public void ActivateOnPlayer(GlobalPlayer player, int rank, int duration, string title, Sprite icon, bool ignoreApplyOnce)
    {
        throw new NotImplementedException();
    }

    public void Deactivate()
    {
        throw new NotImplementedException();
    }
}
