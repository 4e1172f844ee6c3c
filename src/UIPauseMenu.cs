/*
 * Runs the in-game pause menu as a window over the game. On spawn it registers itself with the UI
 * root. Before showing, it calls the timer's SetTimeBeforSave and stacks the background blend, and
 * it closes the blend again before hiding. Its button handlers hide the menu where needed and hand
 * off to the save window, options, the achievement and leaderboard managers, or the menu-scene
 * loader.
 */
using UnityEngine;
using UnityEngine.UI;
using SA.Common.Pattern;
public class UiPauseMenu : UiBaseWindow
{
    [SerializeField]
    private Button achievemntsButton           = null;

    [SerializeField]
    private Button leaderboardsButton           = null;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.PauseMenu = this;
    }

    protected override void OnBeforeShowWindow()
    {
        GlobalManager.Instance.timer.SetTimeBeforSave();
        if (UnityUiRoot.Instance.BackgroundBlend)
        {
            UnityUiRoot.Instance.BackgroundBlend.ShowStacked();
        }

        // Both buttons need demo mode off; leaderboards also need an Android player, so in the
        // editor or on iOS that button stays hidden.
        bool multiplayerAvailable = GlobalManager.Instance.DemoOptions.IsDemoMode == false;
        if(achievemntsButton != null)
        {
            achievemntsButton.gameObject.SetActive(multiplayerAvailable);
        }

        if (leaderboardsButton != null)
        {
            leaderboardsButton.gameObject.SetActive(multiplayerAvailable && Application.platform == RuntimePlatform.Android);
        }
    }

    public void ContinueGame()
    {
        HideWindow();
    }

    public void ShowSaveWindow()
    {
        HideWindow();
        UnityUiRoot.Instance.SaveWindow.ShowSaveWindow();
    }

    public void ShowLoadWindow()
    {
        HideWindow();
        UnityUiRoot.Instance.SaveWindow.ShowLoadWindow();
    }

    /// <summary>
    /// Options open on top without hiding the pause menu, unlike save, load and quit.
    /// </summary>
    public void ShowOptions()
    {
        UnityUiRoot.Instance.OptionsWindow.Show();
    }

    public void ShowAchievements()
    { 
        if(AchievementsManager.Instance != null)
        {

            AchievementsManager.Instance.ShowAllAchievements();
        }
    }

    public void ShowLeaderboards()
    {

        if (LeaderboardsManager.Instance != null)
        {
            LeaderboardsManager.Instance.ShowLeaderboarsGui();
        }
    }

    public void QuitToMenu()
    {
        // Hiding first runs OnBeforeHideWindow, so the background blend is closed before the
        // waiting screen covers the scene change.
        HideWindow();
        UiWaitingScreen.Instance.Show();
        GlobalManager gm = GlobalManager.Instance;

        LoadingManager.Instance.GoToMenuScene();
    }

    /// <summary>
    /// Undoes the ShowStacked call made in OnBeforeShowWindow, keeping each show paired with one
    /// close.
    /// </summary>
    protected override void OnBeforeHideWindow()
    {
        if (UnityUiRoot.Instance.BackgroundBlend)
        {
            UnityUiRoot.Instance.BackgroundBlend.CloseStacked();
        }
    }
}
