/*
 * Drives a started game as ALPHA through the program and project windows, the side bar icons and
 * the programs handler, then lets days pass and checks money, action points, HDI, slots, project
 * states and popups. The constructor and Dispose both reset PlayerLoopRunner, and each test opens
 * the main menu and starts a new ALPHA game, so no test inherits another's recorded exceptions or
 * running programs. Costs are read before an action and compared after it, so the tests rest on
 * differences such as 30 money for the trade program or 50 for SCHOOLS, not on starting balances.
 * Each test ends by asserting that the loop recorded no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Programs and national projects: started from their windows, run day by day, cancelled and refunded.
public class ProgramsTests : IDisposable
{
    /// <summary>
    /// Resets the player loop so exceptions recorded by an earlier test cannot fail the Exceptions
    /// assertions here.
    /// </summary>
    public ProgramsTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// Finds a country by its id through GamePlayer.
    /// </summary>
    static GlobalPlayer Other(GlobalManager gm, string id)
    {
        return GamePlayer.Country(id);
    }

    /// <summary>Runs the calendar until the condition holds (at most 600 frames).</summary>
    static void RunDaysUntil(Func<bool> cond, string what)
    {
        GamePlayer.RunUntil(cond, what);
    }

    /// <summary>The side bar icon (of type T) whose notification matches.</summary>
    static T SideIcon<T>(Func<GameNotification, bool> match) where T : UiSideNotificationIcon
    {
        // FirstOrDefault yields null while no icon matches, so callers can use it inside a
        // RunUntil condition until the icon exists.
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(i => match(i.CurrentNotification));
    }

    /// <summary>The text of the shown effect rows below a view or window.</summary>
    static string[] EffectRows(Component root)
    {
        // Only rows active in the hierarchy count, so hidden rows are left out; each row is its
        // name and value joined by one space, e.g. "Monthly income +20".
        return root.GetComponentsInChildren<UiEffectIcon>().Where(i => i.gameObject.activeInHierarchy)
            .Select(i => i.effectName.text + " " + i.effectValue.text).ToArray();
    }

    static string ChildText(Component root, string name)
    {
        // The true argument includes inactive children; First throws if no Text object has that
        // name, which fails the test.
        return root.GetComponentsInChildren<Text>(true).First(t => t.gameObject.name == name).text;
    }

    static GlobalManager StartAlpha()
    {
        // Each test here begins this way, so each starts from the same new ALPHA game.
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

        // Opens the start window for the trade program aimed at BETA; Confirm pays the cost at
        // once, so money has dropped by 30 before any day passes.
        gm.programs.ShowProgramWindow(player, beta, Program.ProgramType.tradePromote);
        UiProgramInplementWindow window = UnityUiRoot.Instance.ProgramWindow;
        Assert.True(window.IsWindowVisible, GamePlayer.Errors());
        window.Confirm();
        Assert.Equal(money - 30, player.Economy.Money.ParameterValue);
        Assert.True(player.Programs.IsProgramRunning(beta, Program.ProgramType.tradePromote));

        // The program first implements and turns Active only after its days; its effect of 20
        // extra monthly income is checked only after that.
        RunDaysUntil(() => player.Programs.GetRunningProgram(Program.ProgramType.tradePromote, beta).State == Program.ProgramState.Active, "program active");
        Assert.Equal(20, player.Economy.Money.IterativeAddedMoneyPerMonth);
        // The success popup with the program's effects, and a hint.
        UiWindowsManager.PopupDescription popup = UnityUiRoot.Instance.PopupWindow.CurrentPopup;
        Assert.Equal("Program succeeded", popup.Title);
        // The popup holds a single effect of value 20, and the rendered row shows that same value.
        Assert.Equal(20, popup.Effects.Single().Value);
        Assert.Equal(new[] { "Monthly income +20" }, EffectRows(UnityUiRoot.Instance.PopupWindow));
        Assert.Contains(gm.notificationCenter.HintNotifications, n => n is HintNotification);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void CircleMenuOnAnotherCountryOpensTheProgramWindow()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Other(gm, "BETA");
        // Selecting BETA's capital makes the circular menu open on BETA; two frames let the menu
        // build its buttons before they are searched.
        gm.camSelector.SelectProvince(beta.CapialProvince);
        UnityUiRoot.Instance.TryShowCircularMenu(true);
        PlayerLoopRunner.RunFrames(2);

        UiCircleOpenOtherMenu diplomatic = UnityEngine.Object.FindObjectOfType<UiCircleOpenOtherMenu>();
        Assert.NotNull(diplomatic);
        // The diplomatic button opens a submenu with a start button per program; the trade one is
        // picked by its program type.
        diplomatic.ButtonAction();
        PlayerLoopRunner.RunFrames(2);
        UiCircleStartProgram trade = UnityEngine.Object.FindObjectsOfType<UiCircleStartProgram>().Single(b => b.CurrProgram.Type == Program.ProgramType.tradePromote);
        Assert.True(trade.IsEnabled);
        trade.ButtonAction();
        Assert.True(UnityUiRoot.Instance.ProgramWindow.IsWindowVisible);
        // Pressing it opens the program window and deactivates the button itself.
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
        // Starts the trade program on BETA, paying 30 money and 2 action points.
        gm.programs.ShowProgramWindow(player, beta, Program.ProgramType.tradePromote);
        UnityUiRoot.Instance.ProgramWindow.Confirm();

        // The side bar icon of the notification the program handler pushes for a running program, clicked.
        GamePlayer.RunUntil(() => SideIcon<UiSideNotificationIcon>(n => n is ProgramNotification) != null, "program icon");
        // Clicking the running program's icon reopens the program window for that program, and
        // confirming it there cancels the program.
        SideIcon<UiSideNotificationIcon>(n => n is ProgramNotification).NotificationAction();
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

        // Confirm puts SCHOOLS into Inplementing and charges its 50 money.
        gm.programs.ShowProjektWindow(player, schools.Pid);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        Assert.Equal(Program.ProgramState.Inplementing, schools.State);
        Assert.Equal(money - 50, player.Economy.Money.ParameterValue);

        // The only slot is taken: the second project is refused.
        gm.programs.ShowProjektWindow(player, roads.Pid);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        // The refusal has no side effect: ROADS stays Ready and no more money is taken.
        Assert.Equal(Program.ProgramState.Ready, roads.State);
        Assert.Equal(money - 50, player.Economy.Money.ParameterValue);

        GamePlayer.RunUntil(() => schools.IsProjectActive, "project active");
        // Once active, SCHOOLS adds 10 to the HDI level modifier and books a running maintenance
        // of 4 money and 1 action point.
        Assert.Equal(hdiMod + 10, player.Economy.HDI.HdiLevelMod);
        Assert.Equal(4, player.Economy.ProjectMoneyCost);
        Assert.Equal(1, player.Economy.ProjectAPCost);
        // The completion popup's description is the project's name.
        Assert.Equal("Schools", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void IndustryProgramHoldsASlotAndKeepsTheLevelWhenItsRequirementsAreUnmet()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;

        // Industry needs HDI 50, Alpha has 40: the program runs, holds the project slot, then
        // frees it and leaves the level as it was.
        gm.programs.ShowProgramWindow(player, null, Program.ProgramType.industryToProduction);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        // While the program runs, no slot is free and ROADS lacks what it needs to start.
        Assert.Equal(0, player.Programs.AvailableSlots);
        Assert.False(player.Programs.GetProject("ROADS").HaveResources(player, null));
        GamePlayer.RunUntil(() => !player.Programs.IsProgramRunning(null, Program.ProgramType.industryToProduction), "industry program done");
        Assert.Equal(IndustryLevel.Type.Agriculture, player.Economy.CurrentIndustryLevel.type);
        // Freed: the base slot and, once ranked, the top score rank's slot.
        Assert.Equal(2, player.Programs.AvailableSlots);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void FailedIndustryProgramEndsWithoutAnError()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        // Sets the chance to fail to 100 on the definition held by the programs handler, so this
        // run fails; the test checks only that it ends, leaves the level as it was and throws
        // nothing.
        gm.programs.GetProgram(Program.ProgramType.industryToProduction).ChanceToFail = 100;

        gm.programs.ShowProgramWindow(player, null, Program.ProgramType.industryToProduction);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        GamePlayer.RunUntil(() => !player.Programs.IsProgramRunning(null, Program.ProgramType.industryToProduction), "industry program done");
        Assert.Equal(IndustryLevel.Type.Agriculture, player.Economy.CurrentIndustryLevel.type);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void UniqueProjectClaimedByAnotherNationIsRefunded()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        // SCHOOLS is unlocked for both countries first, as UNIVERSITIES sits below it in the
        // project tree.
        player.Programs.UnlockProjectOnStart("SCHOOLS");
        beta.Programs.UnlockProjectOnStart("SCHOOLS");
        // BETA starts directly through its programs and gets 60 frames of head start, so it
        // completes before ALPHA.
        Assert.True(beta.Programs.StartProject(beta.Programs.GetProject("UNIVERSITIES")));
        PlayerLoopRunner.RunFrames(60);

        Project universities = player.Programs.GetProject("UNIVERSITIES");
        int money = player.Economy.Money.ParameterValue;
        gm.programs.ShowProjektWindow(player, universities.Pid);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        // ALPHA pays 60 money for its own run.
        Assert.Equal(money - 60, player.Economy.Money.ParameterValue);

        // Beta finishes first: Alpha's run is dismissed with half its cost back, and told so.
        GamePlayer.RunUntil(() => beta.Programs.IsProjectActive("UNIVERSITIES"), "beta's project active");
        // UniqueProjects maps a project definition to the nation that completed it.
        Assert.Equal(beta, gm.programs.UniqueProjects[universities.Definition]);
        Assert.Equal(Program.ProgramState.Ready, universities.State);
        // Worked: 60 paid and 30 returned leaves a net cost of 30.
        Assert.Equal(money - 60 + 30, player.Economy.Money.ParameterValue);
        Assert.Equal("Unique project", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Title);
        // Either ALPHA lacks the resources or the unique project is no longer open to it, so it
        // cannot be started again.
        Assert.False(universities.HaveResources(player, null) && universities.IsUniqueProjectAvailable());
        // Its view in the projects window opens no start window for it.
        GamePlayer.ProjectView("PROJECTS_SOCIETY", "UNIVERSITIES").OnButtonClickAction();
        Assert.False(UnityUiRoot.Instance.ProgramWindow.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ProjectViewOpensNoEndWindowForAProjectWhoseChildRuns()
    {
        GlobalPlayer player = StartAlpha().Player;
        player.Programs.UnlockProjectOnStart("ROADS");
        player.Programs.UnlockProjectOnStart("RAILWAYS");
        // With its child RAILWAYS running, clicking ROADS' view must open no program window.
        GamePlayer.ProjectView("PROJECTS_INFRASTRUCTURE", "ROADS").OnButtonClickAction();
        Assert.False(UnityUiRoot.Instance.ProgramWindow.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void HiddenProgramStartedByTheCodeCostsNothingAndShowsNothing()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        int money = player.Economy.Money.ParameterValue;
        // A hidden program is started from code, not from a window: nothing is charged and, once
        // Active, it lowers monthly income by 5 without any popup.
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
        // Slots are counted before unlocking; the unlocked pair adds one implementation slot,
        // which ending the tree takes away again.
        int slots = player.Programs.TotalProjectImplementationSlots;
        player.Programs.UnlockProjectOnStart("SCHOOLS");
        player.Programs.UnlockProjectOnStart("UNIVERSITIES");
        Project schools = player.Programs.GetProject("SCHOOLS");
        Assert.Equal(slots + 1, player.Programs.TotalProjectImplementationSlots);
        // The two active projects together book 10 money of maintenance.
        Assert.Equal(10, player.Economy.ProjectMoneyCost);
        Assert.False(schools.ProjectCanBeDisabled(player));

        // A parent cannot be disabled while its child runs; ending the tree ends both.
        player.Programs.EndProjectTree("SCHOOLS");
        // Ending from the root puts each project of the tree into Cooldown and returns HDI, slots
        // and both maintenance costs to their values before unlocking.
        Assert.Equal(Program.ProgramState.Cooldown, schools.State);
        Assert.Equal(Program.ProgramState.Cooldown, player.Programs.GetProject("UNIVERSITIES").State);
        Assert.Equal(hdiMod, player.Economy.HDI.HdiLevelMod);
        Assert.Equal(slots, player.Programs.TotalProjectImplementationSlots);
        Assert.Equal(0, player.Economy.ProjectMoneyCost);
        Assert.Equal(0, player.Economy.ProjectAPCost);

        // After the cooldown the root can be started again.
        GamePlayer.RunUntil(() => schools.IsProjectReadyToActivation, "cooldown over");
        // Once the cooldown is over, HaveResources holds again for SCHOOLS.
        Assert.True(schools.HaveResources(player, null));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ProjectsWindowFromTheSlotIconStartsAProjectFromItsView()
    {
        StartAlpha();
        // Waits for the empty slot icon; the match accepts any notification since only the icon
        // type matters. Its action opens the projects window.
        GamePlayer.RunUntil(() => SideIcon<UiEmptyProjectSlot>(n => true) != null, "free slot icon");
        SideIcon<UiEmptyProjectSlot>(n => true).NotificationAction();
        UiProjectsWindow window = UnityUiRoot.Instance.ProjectsWindow;
        Assert.True(window.IsWindowVisible, GamePlayer.Errors());

        // The society category's toggle shows its project views with their effect rows, and its list.
        UiProjectCategoryToggle society = UnityEngine.Object.FindObjectsOfType<UiProjectCategoryToggle>()
            .Single(t => t.Category != null && t.Category.descriptionTextKey == "PROJECTS_SOCIETY");
        // The toggle is switched on and its handler is called, so the society category's views get
        // built.
        society.CurrentToggle.isOn = true;
        society.StateChanged(true);
        // ViewsDictionary is keyed by project id.
        UiSingleProjectView schools = window.CurrentCategory.ViewsDictionary["SCHOOLS"].ProjectView;
        Assert.True(schools.gameObject.activeInHierarchy);
        Assert.Equal(new[] { "HDI +10" }, EffectRows(schools));

        PlayerLoopRunner.RunFrames(2);
        // After two frames the simplified list shows a row per society project, in order: Schools,
        // then Universities.
        UiSimplifiedProjectView[] rows = UnityEngine.Object.FindObjectsOfType<UiSimplifiedProjectView>();
        Assert.Equal(new[] { "Schools", "Universities" }, rows.Select(r => ChildText(r, "projectNameLabel")));

        // Clicking the view shows its details and opens the start window.
        schools.OnButtonClickAction();
        // The click creates a second view of the same project holding its details; it is told
        // apart from the clicked view by reference.
        UiSingleProjectView details = UnityEngine.Object.FindObjectsOfType<UiSingleProjectView>().Single(v => v != schools && v.CurrentProject == schools.CurrentProject);
        Assert.Equal("Schools", ChildText(details, "projectNameLabel"));
        // Confirm on the start window that the click opened starts SCHOOLS.
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        Assert.Equal(Program.ProgramState.Inplementing, schools.CurrentProject.State);
        GamePlayer.RunUntil(() => schools.CurrentProject.IsProjectActive, "project active");
        // The completion popup shows the same single effect row as the project view did.
        Assert.Equal(new[] { "HDI +10" }, EffectRows(UnityUiRoot.Instance.PopupWindow));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void IndustryProfilesInTheProjectsWindowAndTheIndustryProgramReachingOne()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer player = gm.Player;
        UiProjectsWindowDetails window = UnityUiRoot.Instance.ProjectFullscreenWindow;
        window.Show();
        // The industry profile labelled Industry is found by its label; ShowDetails creates a
        // second view of it with the details.
        UiIndustryProfileView industry = UnityEngine.Object.FindObjectsOfType<UiIndustryProfileView>().Single(v => v.Label.text == "Industry");
        industry.ShowDetails();
        UiIndustryProfileView details = UnityEngine.Object.FindObjectsOfType<UiIndustryProfileView>().Single(v => v != industry && v.Label.text == "Industry");
        // The HDI label reads current over needed: ALPHA's 40 against the 50 that Industry needs.
        Assert.Equal("40/50", ChildText(details, "hdiLabel"));
        window.HideWindow();

        // The schools project lifts Alpha's HDI to the 50 industry needs; the program then reaches it.
        Project schools = player.Programs.GetProject("SCHOOLS");
        // SCHOOLS adds 10 HDI, lifting ALPHA from 40 to 50.
        Assert.True(player.Programs.StartProject(schools));
        GamePlayer.RunUntil(() => schools.IsProjectActive, "schools active");
        // The SCHOOLS popup is dismissed so the later wait finds the industry popup.
        UnityUiRoot.Instance.PopupWindow.ClickOk();
        gm.programs.ShowProgramWindow(player, null, Program.ProgramType.industryToProduction);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        // Reaching Industry shows as the Mining_Production level.
        GamePlayer.RunUntil(() => player.Economy.CurrentIndustryLevel.type == IndustryLevel.Type.Mining_Production, "industry reached");
        GamePlayer.RunUntil(() => UnityUiRoot.Instance.PopupWindow.IsWindowVisible && UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description == "Industry", "industry popup");
        // The base slot and the top score rank's slot.
        Assert.Equal(2, player.Programs.AvailableSlots);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
