/*
 * Drives the choose-country screen and the popup window through GamePlayer and PlayerLoopRunner,
 * then checks the outcome: star counts, the start button's colour, the objective toggle, the game
 * stage and the order of popup answers. Each test first opens the main menu, then the
 * choose-country screen, and acts on that screen directly with menu.StartGame,
 * camSelector.SelectProvince or the popup's buttons, so any warning stays visible to assert on
 * rather than being answered. Every test ends by asserting that PlayerLoopRunner.Exceptions is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the start rests on: the choose-country warnings, the demo's objectives, the popup queue.
public class StartRulesTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this constructor runs before every test and
    /// Dispose after it; both call Reset, so each test starts from the runner's reset state
    /// whatever the previous one left.
    /// </summary>
    public StartRulesTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    [Fact]
    public void StarsRankTheCountriesAndAnAverageOfTwoIsNotWeak()
    {
        GamePlayer.OpenMainMenu();
        // OpenMainMenu clears the preferences and saves, so this is a first run and
        // OpenChooseCountry answers the tutorial question with no.
        UiChooseCountryMenu menu = GamePlayer.OpenChooseCountry();
        GlobalManager gm = GlobalManager.Instance;

        // Three countries: the first in a ranking gets three stars, the last one.
        GamePlayer.SelectCountry("GAMMA");
        Assert.Equal(1, menu.economyStars.StarNr);
        Assert.Equal(1, menu.militaryStars.StarNr);
        GamePlayer.SelectCountry("ALPHA");
        Assert.Equal(3, menu.economyStars.StarNr);
        Assert.Equal(3, menu.militaryStars.StarNr);
        GamePlayer.SelectCountry("BETA");
        Assert.Equal(2, menu.economyStars.StarNr);
        Assert.Equal(2, menu.militaryStars.StarNr);

        // BETA's stars average exactly the weak-country level: it starts without a warning.
        menu.StartGame();
        Assert.False(UnityUiRoot.Instance.PopupWindow.IsWindowVisible);
        GamePlayer.RunUntil(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "game started");
        Assert.Equal("BETA", gm.Player.Country.id);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void StartWithNothingSelectedOnlySelectsTheFirstListedCountry()
    {
        GamePlayer.OpenMainMenu();
        UiChooseCountryMenu menu = GamePlayer.OpenChooseCountry();
        GlobalManager gm = GlobalManager.Instance;
        // The expected country is taken from the UiCountryToChoose objects in the order they are
        // returned, not from a fixed id.
        string first = UnityEngine.Object.FindObjectsOfType<UiCountryToChoose>().First().CurrentCountry.id;
        GamePlayer.SelectCountry("BETA");

        // A click off the countries clears the selection; start then selects the list's first
        // country and waits to be pressed again.
        gm.camSelector.SelectProvince(null);
        menu.StartGame();
        // After 60 frames the stage is still chooseCountry, so the first press only selected a
        // country.
        PlayerLoopRunner.RunFrames(60);
        Assert.Equal(GlobalManager.GameStage.chooseCountry, gm.gameStage);
        Assert.Equal(first, gm.camSelector.SelectedPlayer.Country.id);

        menu.StartGame();
        GamePlayer.RunUntil(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "game started");
        Assert.Equal(first, gm.Player.Country.id);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void DemoGreysCountriesItRefusesAndRefusesAnObjectiveItDoesNotList()
    {
        GlobalManager gm = GamePlayer.OpenMainMenu();
        // ALPHA ships with an objective that the demo does not list for it.
        PlayerLoopRunner.CreatingAssets = true;
        CountryTaskManager objective = new GameObject("Objective").AddComponent<CountryTaskManager>();
        // FromJsonOverwrite sets only the two fields named here and leaves the component's other
        // fields unchanged.
        JsonUtility.FromJsonOverwrite("{\"managerId\":\"ALPHA_OBJECTIVE\",\"managerTitleKey\":\"ALPHA_OBJECTIVE\"}", objective);
        PlayerLoopRunner.CreatingAssets = false;
        // It is added before OpenChooseCountry, so that the screen offers a toggle for this
        // objective.
        gm.Scenario.countries.Single(c => c.id == "ALPHA").AdditionalTasks.Add(objective);
        UiChooseCountryMenu menu = GamePlayer.OpenChooseCountry();
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;

        // The start button is grey for a country the demo refuses, white for one it allows.
        GamePlayer.SelectCountry("GAMMA");
        // GAMMA is refused by the demo and its button is grey; ALPHA is allowed and its button is
        // white.
        Assert.Equal(Color.gray, menu.startScenarioButton.targetGraphic.color);
        GamePlayer.SelectCountry("ALPHA");
        Assert.Equal(Color.white, menu.startScenarioButton.targetGraphic.color);

        // The objective is offered locked and not chosen for the player.
        UiScenarioOptionToggle toggle = UnityEngine.Object.FindObjectsOfType<UiScenarioOptionToggle>().Single(t => t.CurrentTasksManager == objective);
        Assert.True(toggle.NotAviable);
        Assert.False(toggle.CurrentToggle.isOn);
        Country alpha = gm.Countries.GetPlayerFromCountryId("ALPHA").Country;
        // While the locked toggle is off, no objective id is set; turning it on sets the
        // managerId, "ALPHA_OBJECTIVE".
        Assert.Equal(string.Empty, alpha.AdditionalTasksId);

        // Chosen anyway, the demo refuses the start.
        toggle.CurrentToggle.isOn = true;
        // The handler is called by hand after isOn is set, so the test does not depend on the
        // toggle's own event.
        toggle.OnValueChange();
        Assert.Equal("ALPHA_OBJECTIVE", alpha.AdditionalTasksId);
        menu.StartGame();
        PlayerLoopRunner.RunFrames(60);
        Assert.True(popup.IsWindowVisible);
        Assert.Equal("This country is not available in the demo.", popup.CurrentPopup.Title);
        Assert.Equal(GlobalManager.GameStage.chooseCountry, gm.gameStage);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void PopupsShowOneAtATimeAndAnswersCallBackInOrder()
    {
        GamePlayer.OpenMainMenu();
        GamePlayer.OpenChooseCountry();
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        List<string> answers = new List<string>();

        // All three popups are queued in one frame. Only the first is shown, and PopupsArentQuered
        // stays false while the others wait.
        popup.ShowOkPopup(() => answers.Add("first ok"), "First", "one");
        popup.ShowYesNoPopup(() => answers.Add("second yes"), () => answers.Add("second no"), "Second", "two");
        popup.ShowOkPopup(() => answers.Add("third ok"), "Third", "three");
        PlayerLoopRunner.RunFrames(5);
        Assert.Equal("First", popup.CurrentPopup.Title);
        Assert.False(UnityUiRoot.Instance.WindowsManager.PopupsArentQuered);

        popup.ClickOk();
        PlayerLoopRunner.RunFrames(2);
        Assert.True(popup.IsWindowVisible);
        Assert.Equal("Second", popup.CurrentPopup.Title);
        // No on the yes/no popup runs its second callback, so "second no" is recorded, not "second
        // yes".
        popup.ClickNo();
        PlayerLoopRunner.RunFrames(2);
        Assert.Equal("Third", popup.CurrentPopup.Title);
        popup.ClickOk();
        PlayerLoopRunner.RunFrames(2);

        Assert.False(popup.IsWindowVisible);
        // Once the third popup is answered the queue is empty, and the answers match the click
        // order: first ok, second no, third ok.
        Assert.True(UnityUiRoot.Instance.WindowsManager.PopupsArentQuered);
        Assert.Equal(new[] { "first ok", "second no", "third ok" }, answers);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
