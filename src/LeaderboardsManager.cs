using UnityEngine;

/// <summary>
/// Shows the platform leaderboards (Android only).
/// </summary>
public class LeaderboardsManager : MonoBehaviour
{
    public static LeaderboardsManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Shows the platform's leaderboards, signing the player in first when needed.
    /// </summary>
    public void ShowLeaderboarsGui()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
            return;
        }

        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Social.ShowLeaderboardUI();
            }
        });
    }
}
