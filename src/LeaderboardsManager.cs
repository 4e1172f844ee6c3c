using System;
using UnityEngine;

/// <summary>
/// Shows the platform leaderboards (Android only).
/// </summary>
public class LeaderboardsManager : MonoBehaviour
{
    public static LeaderboardsManager Instance { get; private set; }

    public void ShowLeaderboarsGui()
    {
        throw new NotImplementedException();
    }
}
