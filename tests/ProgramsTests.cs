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
        Assert.Equal("Program succeeded", popup.Title);
        Assert.Equal(20, popup.Effects.Single().Value);
        Assert.Contains(gm.notificationCenter.HintNotifications, n => n is HintNotification);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void CircleMenuOnAnotherCountryOpensTheProgramWindow()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Other(gm, "BETA");
        gm.camSelector.SelectProvince(beta.CapialProvince);
        UnityUiRoot.Instance.TryShowCircularMenu(true);
        PlayerLoopRunner.RunFrames(2);

        UiCircleOpenOtherMenu diplomatic = UnityEngine.Object.FindObjectOfType<UiCircleOpenOtherMenu>();
        Assert.NotNull(diplomatic);
        diplomatic.ButtonAction();
        PlayerLoopRunner.RunFrames(2);
        UiCircleStartProgram trade = UnityEngine.Object.FindObjectsOfType<UiCircleStartProgram>().Single(b => b.CurrProgram.Type == Program.ProgramType.tradePromote);
        Assert.True(trade.IsEnabled);
        trade.ButtonAction();
        Assert.True(UnityUiRoot.Instance.ProgramWindow.IsWindowVisible);
        Assert.False(trade.gameObject.activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void CancellingAProgramFromItsNotificationRefundsIt()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        int money = player.Economy.Money.ParameterValue;
        int ap = player.ActionPoints.ParameterValue;
        gm.programs.ShowProgramWindow(player, beta, Program.ProgramType.tradePromote);
        UnityUiRoot.Instance.ProgramWindow.Confirm();

        // The side notification the program handler makes for a running program, clicked.
        ProgramInProcess running = player.Programs.GetRunningProgram(Program.ProgramType.tradePromote, beta);
        new ProgramNotification(running, GameNotificationCategory.PROGRAM).ExecuteAction();
        Assert.True(UnityUiRoot.Instance.ProgramWindow.IsWindowVisible);
        UnityUiRoot.Instance.ProgramWindow.Confirm();

        // Half of the cost (30 money, 2 AP) comes back, and the program no longer runs.
        Assert.Equal(money - 30 + 15, player.Economy.Money.ParameterValue);
        Assert.Equal(ap - 2 + 1, player.ActionPoints.ParameterValue);
        Assert.False(player.Programs.IsProgramRunning(beta, Program.ProgramType.tradePromote));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ProjectTakesEffectAndBooksMaintenanceAndNeedsAFreeSlot()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        Project schools = player.Programs.GetProject("SCHOOLS");
        Project roads = player.Programs.GetProject("ROADS");
        int hdiMod = player.Economy.HDI.HdiLevelMod;
        int money = player.Economy.Money.ParameterValue;

        gm.programs.ShowProjektWindow(player, schools.Pid);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        Assert.Equal(Program.ProgramState.Inplementing, schools.State);
        Assert.Equal(money - 50, player.Economy.Money.ParameterValue);

        // The only slot is taken: the second project is refused.
        gm.programs.ShowProjektWindow(player, roads.Pid);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        Assert.Equal(Program.ProgramState.Ready, roads.State);
        Assert.Equal(money - 50, player.Economy.Money.ParameterValue);

        GamePlayer.RunUntil(() => schools.IsProjectActive, "project active");
        Assert.Equal(hdiMod + 10, player.Economy.HDI.HdiLevelMod);
        Assert.Equal(4, player.Economy.ProjectMoneyCost);
        Assert.Equal(1, player.Economy.ProjectAPCost);
        Assert.Equal("Schools", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void IndustryProgramHoldsASlotAndKeepsTheLevelWhenItsRequirementsAreUnmet()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;

        // Industry needs HDI 50 and more resources than Alpha has: the program runs, holds the
        // project slot, then frees it and leaves the level as it was.
        gm.programs.ShowProgramWindow(player, null, Program.ProgramType.industryToProduction);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        Assert.Equal(0, player.Programs.AvailableSlots);
        Assert.False(player.Programs.GetProject("ROADS").HaveResources(player, null));
        GamePlayer.RunUntil(() => !player.Programs.IsProgramRunning(null, Program.ProgramType.industryToProduction), "industry program done");
        Assert.Equal(IndustryLevel.Type.Agriculture, player.Economy.CurrentIndustryLevel.type);
        Assert.Equal(1, player.Programs.AvailableSlots);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void UniqueProjectClaimedByAnotherNationIsRefunded()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        player.Programs.UnlockProjectOnStart("SCHOOLS");
        beta.Programs.UnlockProjectOnStart("SCHOOLS");
        Assert.True(beta.Programs.StartProject(beta.Programs.GetProject("UNIVERSITIES")));
        PlayerLoopRunner.RunFrames(60);

        Project universities = player.Programs.GetProject("UNIVERSITIES");
        int money = player.Economy.Money.ParameterValue;
        gm.programs.ShowProjektWindow(player, universities.Pid);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        Assert.Equal(money - 60, player.Economy.Money.ParameterValue);

        // Beta finishes first: Alpha's run is dismissed with half its cost back, and told so.
        GamePlayer.RunUntil(() => beta.Programs.IsProjectActive("UNIVERSITIES"), "beta's project active");
        Assert.Equal(beta, gm.programs.UniqueProjects[universities.Definition]);
        Assert.Equal(Program.ProgramState.Ready, universities.State);
        Assert.Equal(money - 60 + 30, player.Economy.Money.ParameterValue);
        Assert.Equal("Unique project", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Title);
        Assert.False(universities.HaveResources(player, null) && universities.IsUniqueProjectAvailable());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void HiddenProgramStartedByTheCodeCostsNothingAndShowsNothing()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        int money = player.Economy.Money.ParameterValue;
        gm.programs.ImplememntHiddenProgram(player, beta, Program.ProgramType.afterLeaveBlock);
        Assert.Equal(money, player.Economy.Money.ParameterValue);
        GamePlayer.RunUntil(() => player.Programs.GetRunningProgram(Program.ProgramType.afterLeaveBlock, beta).State == Program.ProgramState.Active, "hidden program active");
        Assert.Equal(-5, player.Economy.Money.IterativeAddedMoneyPerMonth);
        Assert.False(UnityUiRoot.Instance.PopupWindow.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void EndingAProjectTreeRevertsItsEffectsAndMaintenance()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        int hdiMod = player.Economy.HDI.HdiLevelMod;
        int slots = player.Programs.TotalProjectImplementationSlots;
        player.Programs.UnlockProjectOnStart("SCHOOLS");
        player.Programs.UnlockProjectOnStart("UNIVERSITIES");
        Project schools = player.Programs.GetProject("SCHOOLS");
        Assert.Equal(slots + 1, player.Programs.TotalProjectImplementationSlots);
        Assert.Equal(10, player.Economy.ProjectMoneyCost);
        Assert.False(schools.ProjectCanBeDisabled(player));

        // A parent cannot be disabled while its child runs; ending the tree ends both.
        player.Programs.EndProjectTree("SCHOOLS");
        Assert.Equal(Program.ProgramState.Cooldown, schools.State);
        Assert.Equal(Program.ProgramState.Cooldown, player.Programs.GetProject("UNIVERSITIES").State);
        Assert.Equal(hdiMod, player.Economy.HDI.HdiLevelMod);
        Assert.Equal(slots, player.Programs.TotalProjectImplementationSlots);
        Assert.Equal(0, player.Economy.ProjectMoneyCost);
        Assert.Equal(0, player.Economy.ProjectAPCost);

        // After the cooldown the root can be started again.
        GamePlayer.RunUntil(() => schools.IsProjectReadyToActivation, "cooldown over");
        Assert.True(schools.HaveResources(player, null));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
