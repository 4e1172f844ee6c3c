using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Programs and national projects: started from their windows, run day by day, cancelled and refunded.
public class ProgramsTests : IDisposable
{
    public ProgramsTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalPlayer Other(GlobalManager gm, string id)
    {
        return gm.Countries.Gplayers.Single(p => p.Country.id == id);
    }

    /// <summary>Runs the calendar until the condition holds (at most 600 frames).</summary>
    static void RunDaysUntil(Func<bool> cond, string what)
    {
        GamePlayer.RunUntil(cond, what);
    }

    static GlobalManager StartAlpha()
    {
        GamePlayer.OpenMainMenu();
        return GamePlayer.NewGame("ALPHA");
    }

    [Fact]
    public void ProgramFromItsWindowTakesEffectAfterItsDays()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        int money = player.Economy.Money.ParameterValue;

        gm.programs.ShowProgramWindow(player, beta, Program.ProgramType.tradePromote);
        UiProgramInplementWindow window = UnityUiRoot.Instance.ProgramWindow;
        Assert.True(window.IsWindowVisible, GamePlayer.Errors());
        window.Confirm();
        Assert.Equal(money - 30, player.Economy.Money.ParameterValue);
        Assert.True(player.Programs.IsProgramRunning(beta, Program.ProgramType.tradePromote));

        RunDaysUntil(() => player.Programs.GetRunningProgram(Program.ProgramType.tradePromote, beta).State == Program.ProgramState.Active, "program active");
        Assert.Equal(20, player.Economy.Money.IterativeAddedMoneyPerMonth);
        // The success popup with the program's effects, and a hint.
        UiWindowsManager.PopupDescription popup = UnityUiRoot.Instance.PopupWindow.CurrentPopup;
        Assert.Equal("PROGRAM_SUCCESS", popup.Title);
        Assert.Equal(20, popup.Effects.Single().Value);
        Assert.Contains(gm.notificationCenter.HintNotifications, n => n is HintNotification);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
