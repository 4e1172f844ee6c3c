using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The start, behind the trial locks: main menu, new game, choose a country, start, days pass.
public class StartTests : IDisposable
{
    public StartTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static string Errors()
    {
        return string.Join("\n", PlayerLoopRunner.Exceptions.Select(e => e.ToString()));
    }

    static void Run(Func<bool> cond, string what)
    {
        Assert.True(PlayerLoopRunner.RunUntil(cond, 600), what + "\n" + Errors());
    }

    /// <summary>The main menu, then New game: the choose-country screen with the scenario's countries.</summary>
    static UiChooseCountryMenu OpenChooseCountry()
    {
        Scenes.BuildFirstScene(false);
        PlayerPrefs.DeleteAll();
        Run(() => GlobalManager.Instance != null && GlobalManager.Instance.Countries != null && UnityUiRoot.Instance != null, "main menu");
        PlayerLoopRunner.RunFrames(30);
        Assert.Equal(GlobalManager.GameStage.mainMenu, GlobalManager.Instance.gameStage);
        UnityEngine.Object.FindObjectOfType<UiStartMenu>().NewGame();
        Run(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance.ChooseCountryMenu != null
            && GlobalManager.Instance.gameStage == GlobalManager.GameStage.chooseCountry
            && UnityEngine.Object.FindObjectsOfType<UiCountryToChoose>().Length == 3, "choose country");
        PlayerLoopRunner.RunFrames(30);
        // The first run asks whether to play the tutorial: no.
        if (UnityUiRoot.Instance.PopupWindow.IsWindowVisible) UnityUiRoot.Instance.PopupWindow.ClickNo();
        PlayerLoopRunner.RunFrames(5);
        return UnityUiRoot.Instance.ChooseCountryMenu;
    }

    static void ChooseAndStart(UiChooseCountryMenu menu, string countryId)
    {
        UnityEngine.Object.FindObjectsOfType<UiScenarioButton>().Single().SelectScenario();
        UnityEngine.Object.FindObjectsOfType<UiCountryToChoose>().Single(b => b.CurrentCountry.id == countryId).SelectCountry();
        PlayerLoopRunner.RunFrames(5);
        menu.StartGame();
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        // A weak country is started only after the warning is confirmed.
        if (popup.IsWindowVisible && GlobalManager.Instance.DemoOptions.IsCountryAvailable(countryId, GlobalManager.Instance.Scenario.id)) popup.ClickYes();
        PlayerLoopRunner.RunFrames(10);
    }

    [Fact]
    public void ChosenCountryStartsAndDaysPass()
    {
        UiChooseCountryMenu menu = OpenChooseCountry();
        ChooseAndStart(menu, "ALPHA");
        GlobalManager gm = GlobalManager.Instance;
        Run(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "game started");
        DateTime start = gm.timer.CurrDate;

        PlayerLoopRunner.RunFrames(300);

        Assert.True((gm.timer.CurrDate - start).TotalDays >= 5, "days passed: " + (gm.timer.CurrDate - start).TotalDays + "\n" + Errors());
        Assert.Equal("ALPHA", gm.Player.Country.id);
        Assert.Equal("Alpha", LanguageManager.Instance.GetValue(gm.Player.Country.localzationKey));
        Assert.True(gm.Player.IsHumanPlayer);

        // The speed buttons: pause stops the calendar, fast runs four days a second.
        UiTimeControlView.Instance.PauseTime();
        DateTime paused = gm.timer.CurrDate;
        PlayerLoopRunner.RunFrames(60);
        Assert.Equal(paused, gm.timer.CurrDate);
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(60);
        Assert.True((gm.timer.CurrDate - paused).TotalDays >= 5, "days at fast speed: " + (gm.timer.CurrDate - paused).TotalDays);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void CountryTheDemoDoesNotAllowIsRefused()
    {
        UiChooseCountryMenu menu = OpenChooseCountry();
        GlobalManager gm = GlobalManager.Instance;
        ChooseAndStart(menu, "GAMMA");
        PlayerLoopRunner.RunFrames(60);

        Assert.NotEqual(GlobalManager.GameStage.actualyGame, gm.gameStage);
        Assert.True(UnityUiRoot.Instance.PopupWindow.IsWindowVisible);

        // Nor does the game start it when asked directly.
        gm.SetMainPlayer(gm.Countries.GetPlayerFromCountryId("GAMMA"));
        gm.StartActualGame();
        PlayerLoopRunner.RunFrames(60);
        Assert.NotEqual(GlobalManager.GameStage.actualyGame, gm.gameStage);
        Assert.False(gm.timer.IsTimeRunning);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
    [Fact]
    public void MonthEndPaysTheBalance()
    {
        UiChooseCountryMenu menu = OpenChooseCountry();
        ChooseAndStart(menu, "ALPHA");
        GlobalManager gm = GlobalManager.Instance;
        Run(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "game started");
        GlobalPlayer player = gm.Player;
        UiTimeControlView.Instance.FastTime();

        // Day by day the treasury stays put; on the month's turn it moves by the balance the
        // upper menu showed the frame before.
        int money = player.Economy.Money.ParameterValue;
        int balance = player.Economy.Money.GetMoneyBillanse();
        DateTime start = gm.timer.CurrDate;
        int frames = 0;
        while (player.Economy.Money.ParameterValue == money && frames < 600)
        {
            balance = player.Economy.Money.GetMoneyBillanse();
            PlayerLoopRunner.Step();
            frames++;
        }

        Assert.True(frames < 600, "no month end in " + (gm.timer.CurrDate - start).TotalDays + " days\n" + Errors());
        Assert.NotEqual(0, balance);
        Assert.Equal(money + balance, player.Economy.Money.ParameterValue);
        Assert.True(gm.timer.CurrDayIsLastInTheMonth);
        PlayerLoopRunner.RunFrames(30);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
