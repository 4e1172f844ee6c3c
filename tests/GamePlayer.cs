using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Drives the game as a player does: the menu, new game, choosing a country, starting.</summary>
public static class GamePlayer
{
    /// <summary>Every exception the game threw so far, for assertion messages.</summary>
    public static string Errors()
    {
        return string.Join("\n", PlayerLoopRunner.Exceptions.Select(e => e.ToString()));
    }

    /// <summary>Runs frames until the condition holds (at most 600); fails with what was awaited otherwise.</summary>
    public static void RunUntil(Func<bool> cond, string what)
    {
        Assert.True(PlayerLoopRunner.RunUntil(cond, 600), what + "\n" + Errors());
    }

    /// <summary>Launches the game as on a first run: the first scene, no saved preferences, no saves left
    /// by another test.</summary>
    public static void Launch()
    {
        Scenes.BuildFirstScene(false);
        PlayerPrefs.DeleteAll();
        string saves = System.IO.Path.Combine(Scenes.DataPath, "Saves");
        if (System.IO.Directory.Exists(saves)) System.IO.Directory.Delete(saves, true);
    }

    /// <summary>Launches and waits for the main menu; the scenario may still be changed before New game.</summary>
    public static GlobalManager OpenMainMenu()
    {
        Launch();
        RunUntil(() => GlobalManager.Instance != null && GlobalManager.Instance.Countries != null && UnityUiRoot.Instance != null, "main menu");
        PlayerLoopRunner.RunFrames(30);
        return GlobalManager.Instance;
    }

    /// <summary>Waits until the main menu is up and showing its start menu (after a launch, a reload or quitting a game).</summary>
    public static void WaitForMainMenu()
    {
        RunUntil(() => GlobalManager.Instance != null && GlobalManager.Instance.Countries != null && UnityUiRoot.Instance != null
            && GlobalManager.Instance.gameStage == GlobalManager.GameStage.mainMenu && UnityEngine.Object.FindObjectOfType<UiStartMenu>() != null, "main menu");
        PlayerLoopRunner.RunFrames(30);
    }

    /// <summary>New game from the main menu: the choose-country screen, the tutorial question answered no.</summary>
    public static UiChooseCountryMenu OpenChooseCountry()
    {
        UnityEngine.Object.FindObjectOfType<UiStartMenu>().NewGame();
        RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance.ChooseCountryMenu != null
            && GlobalManager.Instance.gameStage == GlobalManager.GameStage.chooseCountry
            && UnityEngine.Object.FindObjectsOfType<UiCountryToChoose>().Length == 3, "choose country");
        PlayerLoopRunner.RunFrames(30);
        // The first run asks whether to play the tutorial: no.
        if (UnityUiRoot.Instance.PopupWindow.IsWindowVisible) UnityUiRoot.Instance.PopupWindow.ClickNo();
        PlayerLoopRunner.RunFrames(5);
        return UnityUiRoot.Instance.ChooseCountryMenu;
    }

    /// <summary>Clicks the (only) scenario that is not the tutorial on the choose-country screen.</summary>
    public static void SelectScenario()
    {
        UnityEngine.Object.FindObjectsOfType<UiScenarioButton>().Single(b => !b.CurrentScenario.isTutorial).SelectScenario();
    }

    /// <summary>Clicks a country on the choose-country screen.</summary>
    public static void SelectCountry(string countryId)
    {
        UnityEngine.Object.FindObjectsOfType<UiCountryToChoose>().Single(b => b.CurrentCountry.id == countryId).SelectCountry();
        PlayerLoopRunner.RunFrames(5);
    }

    /// <summary>On the choose-country screen: the scenario, the country, Start. A weak country's warning is
    /// confirmed only if the demo allows the country; the game may or may not start.</summary>
    public static void StartCountry(string countryId)
    {
        PickAndPressStart(countryId);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        if (popup.IsWindowVisible && GlobalManager.Instance.DemoOptions.IsCountryAvailable(countryId, GlobalManager.Instance.Scenario.id)) popup.ClickYes();
        PlayerLoopRunner.RunFrames(10);
    }

    /// <summary>New game from the main menu, the country chosen and started, any warning confirmed;
    /// returns once the game runs.</summary>
    public static GlobalManager NewGame(string countryId, bool computersAct = false)
    {
        OpenChooseCountry();
        PickAndPressStart(countryId);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        if (popup.IsWindowVisible) popup.ClickYes();
        GlobalManager gm = GlobalManager.Instance;
        RunUntil(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "game started " + countryId);
        // Unless asked, the computer countries' AIs are taken off the timer, so a test sees only its own job act.
        if (!computersAct) gm.AI.aiPlayers.ForEach(ai => ai.RemoveFromUpdate());
        return gm;
    }

    /// <summary>Launches, starts a new game as the country and pauses the calendar.</summary>
    public static GlobalManager StartPaused(string countryId)
    {
        Launch();
        WaitForMainMenu();
        GlobalManager gm = NewGame(countryId);
        PlayerLoopRunner.RunFrames(10);
        UiTimeControlView.Instance.PauseTime();
        return gm;
    }

    /// <summary>The player of a country, by the country's id.</summary>
    public static GlobalPlayer Country(string countryId)
    {
        return GlobalManager.Instance.Countries.GetPlayerFromCountryId(countryId);
    }

    /// <summary>Waits until the event window shows the event.</summary>
    public static UiEventWindow WaitForEvent(string eventId)
    {
        UiEventWindow window = UnityUiRoot.Instance.EventWindow;
        RunUntil(() => window.IsWindowVisible && window.CurrEvent.id == eventId, "event window " + eventId);
        return window;
    }

    /// <summary>Clicks the event's option once its button is enabled.</summary>
    public static void ChooseOption(UiEventWindow window, int index)
    {
        UiEventOption option = window.GetComponentsInChildren<UiEventOption>()
            .Single(o => o.gameObject.activeSelf && o.CurrentEventOption == window.CurrEvent.options[index]);
        RunUntil(() => option.MainButton.enabled, "option enabled");
        option.SelectOption();
    }

    /// <summary>The project's view in its category: the projects window opened from the free-slot icon
    /// unless open, and the category's toggle clicked.</summary>
    public static UiSingleProjectView ProjectView(string categoryKey, string projectName)
    {
        UiProjectsWindow window = UnityUiRoot.Instance.ProjectsWindow;
        if (!window.IsWindowVisible)
        {
            RunUntil(() => UnityEngine.Object.FindObjectOfType<UiEmptyProjectSlot>() != null, "free slot icon");
            UnityEngine.Object.FindObjectOfType<UiEmptyProjectSlot>().NotificationAction();
        }
        UiProjectCategoryToggle toggle = UnityEngine.Object.FindObjectsOfType<UiProjectCategoryToggle>()
            .Single(t => t.Category != null && t.Category.descriptionTextKey == categoryKey);
        toggle.CurrentToggle.isOn = true;
        toggle.StateChanged(true);
        return window.CurrentCategory.ViewsDictionary[projectName].ProjectView;
    }

    static void PickAndPressStart(string countryId)
    {
        UiChooseCountryMenu menu = UnityUiRoot.Instance.ChooseCountryMenu;
        SelectScenario();
        SelectCountry(countryId);
        menu.StartGame();
    }
}
