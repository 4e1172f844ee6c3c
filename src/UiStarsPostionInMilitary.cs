using UnityEngine;

/// <summary>
/// Stars for a country's position in the military ranking, as the war manager counts them.
/// </summary>
public class UiStarsPostionInMilitary : UiBasicView
{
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
            return player != null ? GlobalManager.Instance.war.GetPlayerMilitaryPartitionIndex(player) : 0;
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
