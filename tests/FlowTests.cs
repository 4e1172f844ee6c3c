using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The flows around the start that a player goes through in one run: back to the menu and a new game,
// and the first-run language choice.
public class FlowTests : IDisposable
{
    public FlowTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GameObject MenuPanel()
    {
        return UnityEngine.Object.FindObjectOfType<UiStartMenu>().transform.Find("Panel").gameObject;
    }

    /// <summary>Days the calendar moves in the given frames at the current speed.</summary>
    static double DaysIn(GlobalManager gm, int frames)
    {
        DateTime start = gm.timer.CurrDate;
        PlayerLoopRunner.RunFrames(frames);
        return (gm.timer.CurrDate - start).TotalDays;
    }

    [Fact]
    public void QuitToMenuThenNewGameRunsAtTheSameRate()
    {
        GamePlayer.Launch();
        GamePlayer.WaitForMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        PlayerLoopRunner.RunFrames(30);
        double firstRate = DaysIn(gm, 300);
        Assert.True(firstRate >= 5, "days in the first game: " + firstRate + "\n" + GamePlayer.Errors());

        // Left at fast speed; the next game still starts at the normal rate.
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(30);
        UiPauseMenu pause = UnityUiRoot.Instance.PauseMenu;
        pause.Show();
        PlayerLoopRunner.RunFrames(5);
        pause.QuitToMenu();
        GamePlayer.WaitForMainMenu();
        Assert.Empty(PlayerLoopRunner.Exceptions);

        gm = GamePlayer.NewGame("BETA");
        // One calendar: the menu's GlobalManager replaced the old one with its Timer.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Timer>(true));
        PlayerLoopRunner.RunFrames(30);
        double secondRate = DaysIn(gm, 300);
        Assert.Equal(firstRate, secondRate);
        Assert.Equal("BETA", gm.Player.Country.id);
        Assert.True(gm.Player.IsHumanPlayer);
        Assert.Single(gm.Countries.Gplayers, p => p.IsHumanPlayer);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void FirstRunLanguageChoiceReloadsTheMenuAndTheGameStarts()
    {
        GamePlayer.Launch();
        GamePlayer.WaitForMainMenu();
        GlobalManager firstGm = GlobalManager.Instance;

        // The first run shows the languages, one flag each, before the menu.
        UiFirstRunLanguageSelect select = UnityEngine.Object.FindObjectOfType<UiFirstRunLanguageSelect>();
        Assert.True(select.IsWindowVisible);
        Assert.False(MenuPanel().activeSelf);
        UiLanguageFlag[] flags = UnityEngine.Object.FindObjectsOfType<UiLanguageFlag>();
        Assert.Equal(2, flags.Length);
        flags.Single(f => f.GetComponentsInChildren<Text>(true).Any(t => t.text == "LANGUAGE_POLISH")).ClickChooseLanguage();

        GamePlayer.RunUntil(() => GlobalManager.Instance != firstGm, "menu reloaded");
        GamePlayer.WaitForMainMenu();
        Assert.Equal("Alfa", LanguageManager.Instance.GetValue("COUNTRY_ALPHA"));
        // Not the first run any more: the menu itself shows.
        Assert.False(UnityEngine.Object.FindObjectOfType<UiFirstRunLanguageSelect>().IsWindowVisible);
        Assert.True(MenuPanel().activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);

        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        double days = DaysIn(gm, 300);
        Assert.True(days >= 5, "days: " + days + "\n" + GamePlayer.Errors());
        Assert.Equal("ALPHA", gm.Player.Country.id);
        Assert.Equal("Alfa", LanguageManager.Instance.GetValue(gm.Player.Country.localzationKey));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
