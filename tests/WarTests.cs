using System;
using System.Linq;
using UnityEngine;
using Xunit;

// War: declaring war from the circle menu, the theatre set up and accepted in its window, operations
// started from the running theatre window and fought day by day.
public class WarTests : IDisposable
{
    public WarTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalManager StartAlpha()
    {
        GamePlayer.Launch();
        GamePlayer.WaitForMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        PlayerLoopRunner.RunFrames(10);
        UiTimeControlView.Instance.PauseTime();
        return gm;
    }

    static GlobalPlayer Country(GlobalManager gm, string id)
    {
        return gm.Countries.Gplayers.Single(p => p.Country.id == id);
    }

    static MilitaryUnit Unit(string id)
    {
        return GlobalManager.Instance.WorldData.GetUnit(id);
    }

    static void RunDaysUntil(Func<bool> cond, string what)
    {
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(cond, what);
        UiTimeControlView.Instance.PauseTime();
    }

    /// <summary>Opens the circle menu on the country's capital.</summary>
    static void OpenCircleMenuOn(GlobalManager gm, GlobalPlayer country)
    {
        gm.camSelector.SelectProvince(country.CapialProvince);
        UnityUiRoot.Instance.TryShowCircularMenu(true);
        PlayerLoopRunner.RunFrames(2);
    }

    /// <summary>Circle menu on BETA, declare war, accept the declaration: returns the war.</summary>
    static War DeclareWarOnBeta(GlobalManager gm)
    {
        OpenCircleMenuOn(gm, Country(gm, "BETA"));
        UnityEngine.Object.FindObjectOfType<UiCircleDeclarateWar>().ButtonAction();
        UiDeclatrateWarWindow window = UnityUiRoot.Instance.DeclarateWarWindow;
        Assert.True(window.IsWindowVisible);
        window.DeclareWar();
        PlayerLoopRunner.RunFrames(3);
        return gm.war.CountriesIsInWar(gm.Player, Country(gm, "BETA"));
    }

    static void SendUnits(UiBaseWindow window, string unitId, int number)
    {
        window.GetComponentsInChildren<UiTheatreUnitRow>(true).Single(r => r.Unit.id == unitId).SetUnitsNumber(number);
    }

    [Fact]
    public void DeclaredWarIsFoughtInATheatreAndTheOperationCostsBothSidesUnits()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer alpha = gm.Player;
        GlobalPlayer beta = Country(gm, "BETA");
        int warmonger = alpha.BadBoy.ParameterValue;

        War war = DeclareWarOnBeta(gm);
        Assert.NotNull(war);
        Assert.True(alpha.BadBoy.ParameterValue > warmonger);
        Assert.Contains(beta, alpha.InWarWith);

        // The theatre's window: all units sent, then accepted.
        UiCreateTheatreWindow create = UnityUiRoot.Instance.CreateTheatreWindow;
        Assert.True(create.IsWindowVisible);
        SendUnits(create, "INFANTRY", 20);
        SendUnits(create, "TANKS", 5);
        Assert.Equal(0, alpha.Army.GetAvailableUnitsNumber(Unit("INFANTRY")));
        create.AcceptTheatre();
        // BETA's side, as its AI's unit handler would commit it.
        war.Theatre.GetParticipator(beta).AddUnitsToTheatre(Unit("INFANTRY"), 15);

        RunDaysUntil(() => war.Theatre.TheatreState == TheatreOfWar.State.WasStarted, "theatre started");
        UiRunningTheatreView running = UnityUiRoot.Instance.RunningTheatreWindow;
        Assert.True(running.IsWindowVisible);
        PlayerLoopRunner.RunFrames(3);
        running.GetComponentsInChildren<UiTheatreOperationRow>().Single(r => r.CurrentOperation.name == "FRONT_ATTACK").ClickStart();
        TheatreParticipator alphaSide = war.Theatre.GetParticipator(alpha);
        Assert.NotNull(alphaSide.CurrentOperation);

        RunDaysUntil(() => alphaSide.CurrentOperation == null, "operation decided");
        Assert.True(alpha.Army.GetUnitNumber(Unit("INFANTRY")) + alpha.Army.GetUnitNumber(Unit("TANKS")) < 25);
        Assert.True(beta.Army.GetUnitNumber(Unit("INFANTRY")) < 15);
        Assert.True(alpha.WarExhaustion.ParameterValue > 0 || beta.WarExhaustion.ParameterValue > 0);
        System.IO.File.WriteAllText("/tmp/wardebug.txt", string.Format("alpha inf {0} tanks {1} beta inf {2} wm {3}->{4} exh {5} {6} progress {7} won {8} day {9} money {10} ap {11} dist {12} popup {13}",
            alpha.Army.GetUnitNumber(Unit("INFANTRY")), alpha.Army.GetUnitNumber(Unit("TANKS")), beta.Army.GetUnitNumber(Unit("INFANTRY")), warmonger, alpha.BadBoy.ParameterValue,
            alpha.WarExhaustion.ParameterValue, beta.WarExhaustion.ParameterValue, war.Theatre.Progress, string.Join(",", alphaSide.OperationsWon.Select(o => o.name)), gm.timer.GetCurentTime(), war.Theatre.StartingMoneyCost, war.Theatre.StartingAPCost, war.MinimalDistanceBetween,
            UnityUiRoot.Instance.WindowsManager.CurrentVisiblePopup == null ? "" : UnityUiRoot.Instance.WindowsManager.CurrentVisiblePopup.Title + "|" + UnityUiRoot.Instance.WindowsManager.CurrentVisiblePopup.Description));
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }
}
