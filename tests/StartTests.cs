/*
 * Plays the start of a game through the menus. It checks that the calendar runs and obeys the
 * speed buttons, that a country outside the allowed set cannot be started by any route, and that
 * the month's end moves the treasury. Each test opens the main menu and the country chooser and
 * starts a country. It then steps the player loop and reads the timer, the game stage and the
 * player's money.
 */
using System;
using UnityEngine;
using Xunit;

// The start, behind the trial locks: main menu, new game, choose a country, start, days pass.
public class StartTests : IDisposable
{
    /// <summary>
    /// A fresh PlayerLoopRunner before and after each test keeps the frames of one test apart from
    /// the next.
    /// </summary>
    public StartTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    [Fact]
    public void ChosenCountryStartsAndDaysPass()
    {
        GamePlayer.OpenMainMenu();
        Assert.Equal(GlobalManager.GameStage.mainMenu, GlobalManager.Instance.gameStage);
        GamePlayer.OpenChooseCountry();
        GamePlayer.StartCountry("ALPHA");
        GlobalManager gm = GlobalManager.Instance;
        // The stage changes only as frames run, so the test waits until it reads actualyGame.
        GamePlayer.RunUntil(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "game started");
        DateTime start = gm.timer.CurrDate;

        // 300 frames must cover at least five days at the start speed; the message prints the days
        // that did pass.
        PlayerLoopRunner.RunFrames(300);

        Assert.True((gm.timer.CurrDate - start).TotalDays >= 5, "days passed: " + (gm.timer.CurrDate - start).TotalDays + "\n" + GamePlayer.Errors());
        Assert.Equal("ALPHA", gm.Player.Country.id);
        Assert.Equal("Alpha", LanguageManager.Instance.GetValue(gm.Player.Country.localzationKey));
        Assert.True(gm.Player.IsHumanPlayer);

        // The speed buttons: pause stops the calendar, fast runs four days a second.
        UiTimeControlView.Instance.PauseTime();
        DateTime paused = gm.timer.CurrDate;
        PlayerLoopRunner.RunFrames(60);
        // An equal date after 60 paused frames shows that no day ticked.
        Assert.Equal(paused, gm.timer.CurrDate);
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(60);
        // In the same 60 frames that the pause held still, fast speed must advance at least five
        // days.
        Assert.True((gm.timer.CurrDate - paused).TotalDays >= 5, "days at fast speed: " + (gm.timer.CurrDate - paused).TotalDays);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void CountryTheDemoDoesNotAllowIsRefused()
    {
        GamePlayer.OpenMainMenu();
        Assert.Equal(GlobalManager.GameStage.mainMenu, GlobalManager.Instance.gameStage);
        GamePlayer.OpenChooseCountry();
        GlobalManager gm = GlobalManager.Instance;
        GamePlayer.StartCountry("GAMMA");
        PlayerLoopRunner.RunFrames(60);

        // Starting the refused country leaves the stage short of the game and shows a popup
        // instead.
        Assert.NotEqual(GlobalManager.GameStage.actualyGame, gm.gameStage);
        Assert.True(UnityUiRoot.Instance.PopupWindow.IsWindowVisible);

        // Nor does the game start it when asked directly.
        gm.SetMainPlayer(gm.Countries.GetPlayerFromCountryId("GAMMA"));
        // Calling the start directly, after setting the main player, checks that the lock holds
        // inside the game's own start and not only in the chooser; the timer must stay stopped
        // too.
        gm.StartActualGame();
        PlayerLoopRunner.RunFrames(60);
        Assert.NotEqual(GlobalManager.GameStage.actualyGame, gm.gameStage);
        Assert.False(gm.timer.IsTimeRunning);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
    [Fact]
    public void MonthEndPaysTheBalance()
    {
        GamePlayer.OpenMainMenu();
        Assert.Equal(GlobalManager.GameStage.mainMenu, GlobalManager.Instance.gameStage);
        GamePlayer.OpenChooseCountry();
        GamePlayer.StartCountry("ALPHA");
        GlobalManager gm = GlobalManager.Instance;
        GamePlayer.RunUntil(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "game started");
        GlobalPlayer player = gm.Player;
        UiTimeControlView.Instance.FastTime();

        // Day by day the treasury stays put; on the month's turn it moves by the balance the
        // upper menu showed the frame before.
        int money = player.Economy.Money.ParameterValue;
        int balance = player.Economy.Money.GetMoneyBillanse();
        DateTime start = gm.timer.CurrDate;
        int frames = 0;
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        // The loop stops on the first frame the treasury changes. The 600-frame cap turns a
        // missing month end into a failed assert that reports the days elapsed.
        while (player.Economy.Money.ParameterValue == money && frames < 600)
        {
            // The computer countries act: Beta's war popup on day 30 pauses the calendar until answered.
            if (popup.IsWindowVisible) { popup.ClickOk(); UiTimeControlView.Instance.FastTime(); }
            // The balance is read before Step, so when a Step pays the month, balance still holds
            // the value from just before the payment.
            balance = player.Economy.Money.GetMoneyBillanse();
            PlayerLoopRunner.Step();
            frames++;
        }

        Assert.True(frames < 600, "no month end in " + (gm.timer.CurrDate - start).TotalDays + " days\n" + GamePlayer.Errors());
        // A zero balance would let the equality below pass without showing that any payment was
        // made.
        Assert.NotEqual(0, balance);
        Assert.Equal(money + balance, player.Economy.Money.ParameterValue);
        // The payment is expected on the month's last day.
        Assert.True(gm.timer.CurrDayIsLastInTheMonth);
        PlayerLoopRunner.RunFrames(30);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
