using System;
using System.Linq;
using UnityEngine;
using Xunit;

// AI players: the scenario's AI manager gives every computer country its handlers, which act on the days.
public class AiTests : IDisposable
{
    public AiTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalPlayer Country(string id)
    {
        return GlobalManager.Instance.Countries.GetPlayerFromCountryId(id);
    }

    static void RunDays(int days)
    {
        Timer timer = GlobalManager.Instance.timer;
        UiTimeControlView.Instance.FastTime();
        int end = timer.GetCurentTime() + days;
        while (timer.GetCurentTime() < end && PlayerLoopRunner.Exceptions.Count == 0)
            PlayerLoopRunner.RunFrames(60);
        UiTimeControlView.Instance.PauseTime();
    }

    static GlobalManager StartAlpha()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA", true);
        UiTimeControlView.Instance.PauseTime();
        return gm;
    }

    [Fact]
    public void ComputerCountriesActOverMonths()
    {
        GlobalManager gm = StartAlpha();
        Assert.Null(gm.Player.AIController);
        GlobalPlayer beta = Country("BETA");
        Assert.NotNull(beta.AIController);
        int debt = beta.Economy.Debt.ParameterValue;
        int army = beta.Army.ArmyPower.ParameterValue;

        RunDays(120);

        Assert.Empty(PlayerLoopRunner.Exceptions);
        Assert.True(beta.Economy.Debt.ParameterValue < debt, "debt " + debt + " -> " + beta.Economy.Debt.ParameterValue);
        Assert.True(beta.Army.ArmyPower.ParameterValue + beta.Army.GetUnitNumberInBuild() > army, "army");
        Assert.Contains(beta.Programs.Projects, p => p.State != Program.ProgramState.Ready);
    }
}
