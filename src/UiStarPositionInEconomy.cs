using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stars for a country's position in the economy ranking (players by economy, best first). The
/// rank is read as a fraction of the list; the first threshold above it gives
/// (number of thresholds - index) stars, none gives 1, as for the military stars.
/// </summary>
public class UiStarPositionInEconomy : UiBasicView
{
    [SerializeField]
    private float[] economyStarLevels = new float[0];

    [SerializeField]
    private GameObject[] stars = new GameObject[0];

    /// <summary>
    /// Stars of the view's player (none without a player).
    /// </summary>
    public int StarNr
    {
        get
        {
            GlobalPlayer player = CurrentPlayer;
            if (player == null)
            {
                return 0;
            }

            List<GlobalPlayer> playersByEconomy = GlobalManager.Instance.economy.PlayersByEconomy;
            float percent = Mathf.Clamp01((float)playersByEconomy.IndexOf(player) / playersByEconomy.Count);
            for (int i = 0; i < economyStarLevels.Length; i++)
            {
                if (percent < economyStarLevels[i])
                {
                    return economyStarLevels.Length - i;
                }
            }
            return 1;
        }
    }

    public override void UpdateMe()
    {
        int starNr = StarNr;
        for (int i = 0; i < stars.Length; i++)
        {
            SetObjectActive(stars[i], i < starNr);
        }
    }
}
