/*
 * Plays wars through the game's own UI and calendar. A test starts ALPHA paused, declares war or
 * has one declared on it, commits units in the create-theatre window, then runs days at fast speed
 * until a theatre state or an operation result is reached. The helpers chain into each other:
 * StartTheatreAgainstBeta needs DeclareWarOnBeta to leave the create-theatre window open, and
 * RunOperation needs a theatre that has started. Where BETA must fight, its infantry is added to
 * its theatre side directly. Each test ends by checking that the player loop recorded no
 * exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// War: declaring war from the circle menu, the theatre set up and accepted in its window, operations
// started from the running theatre window and fought day by day.
public class WarTests : IDisposable
{
    /// <summary>
    /// The constructor and Dispose both reset the PlayerLoopRunner, so each test starts and ends
    /// with a reset runner.
    /// </summary>
    public WarTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    internal static GlobalManager StartAlpha()
    {
        // The calendar starts paused; only RunDaysUntil below advances days.
        return GamePlayer.StartPaused("ALPHA");
    }

    internal static GlobalPlayer Country(GlobalManager gm, string id)
    {
        return GamePlayer.Country(id);
    }

    internal static MilitaryUnit Unit(string id)
    {
        // Looks the unit type up by id in the world data of GlobalManager.Instance.
        return GlobalManager.Instance.WorldData.GetUnit(id);
    }

    internal static void RunDaysUntil(Func<bool> cond, string what)
    {
        // Fast time runs only for the wait and the calendar is paused again afterwards, so every
        // later step acts on a stopped calendar; `what` names the awaited condition for RunUntil.
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(cond, what);
        UiTimeControlView.Instance.PauseTime();
    }

    /// <summary>Answers the events shown (their first option).</summary>
    internal static void AnswerEvents()
    {
        UiEventWindow events = UnityUiRoot.Instance.EventWindow;
        // Loops while the window stays visible, so an event shown right after another one is
        // answered too.
        while (events.IsWindowVisible)
        {
            UiEventOption option = events.GetComponentsInChildren<UiEventOption>().First(o => o.gameObject.activeSelf);
            // Waits for the option's main button to be enabled before selecting it; First throws
            // if no option is active.
            GamePlayer.RunUntil(() => option.MainButton.enabled, "event option enabled");
            option.SelectOption();
            // Two frames run before the visibility check repeats.
            PlayerLoopRunner.RunFrames(2);
        }
    }

    /// <summary>Opens the circle menu on the country's capital (after answering any event shown).</summary>
    internal static void OpenCircleMenuOn(GlobalManager gm, GlobalPlayer country)
    {
        // Events are answered first, so no event window is up when the province is selected and
        // the menu opened.
        AnswerEvents();
        gm.camSelector.SelectProvince(country.CapialProvince);
        UnityUiRoot.Instance.TryShowCircularMenu(true);
        // The two frames run before callers look for the menu's buttons.
        PlayerLoopRunner.RunFrames(2);
    }

    /// <summary>Circle menu on BETA, declare war, accept the declaration: returns the war.</summary>
    static War DeclareWarOnBeta(GlobalManager gm)
    {
        OpenCircleMenuOn(gm, Country(gm, "BETA"));
        // Presses the declare-war button of the open circle menu; its window must then be visible.
        UnityEngine.Object.FindObjectOfType<UiCircleDeclarateWar>().ButtonAction();
        UiDeclatrateWarWindow window = UnityUiRoot.Instance.DeclarateWarWindow;
        Assert.True(window.IsWindowVisible);
        window.DeclareWar();
        PlayerLoopRunner.RunFrames(3);
        // Returns the war that CountriesIsInWar finds between the player and BETA; the first test
        // asserts it is not null.
        return gm.war.CountriesIsInWar(gm.Player, Country(gm, "BETA"));
    }

    static void SendUnits(UiBaseWindow window, string unitId, int number)
    {
        // Includes inactive rows; Single throws unless exactly one row has this unit id. The
        // number is how many units to send into the theatre.
        window.GetComponentsInChildren<UiTheatreUnitRow>(true).Single(r => r.Unit.id == unitId).SetUnitsNumber(number);
    }

    /// <summary>Declares war on BETA, sends ALPHA's whole army and BETA's infantry (as BETA's AI would)
    /// and runs the calendar until the theatre has started.</summary>
    internal static War StartTheatreAgainstBeta(GlobalManager gm)
    {
        War war = DeclareWarOnBeta(gm);
        UiCreateTheatreWindow create = UnityUiRoot.Instance.CreateTheatreWindow;
        // Sends ALPHA's 20 infantry and 5 tanks, its whole army, as the first test shows by the
        // zero infantry left available.
        SendUnits(create, "INFANTRY", 20);
        SendUnits(create, "TANKS", 5);
        create.AcceptTheatre();
        // BETA's 15 infantry are added straight to its participator after ALPHA accepts the
        // theatre.
        war.Theatre.GetParticipator(Country(gm, "BETA")).AddUnitsToTheatre(Unit("INFANTRY"), 15);
        RunDaysUntil(() => war.Theatre.TheatreState == TheatreOfWar.State.WasStarted, "theatre started");
        // Three frames run before any caller reads the running theatre window.
        PlayerLoopRunner.RunFrames(3);
        return war;
    }

    /// <summary>Clicks the operation in the running theatre window and runs the calendar until it is
    /// decided; the result popup is closed.</summary>
    internal static void RunOperation(War war, string operation)
    {
        UiRunningTheatreView running = UnityUiRoot.Instance.RunningTheatreWindow;
        // Single needs exactly one offered row with this name, so an operation that is not offered
        // at the current progress fails here.
        running.GetComponentsInChildren<UiTheatreOperationRow>().Single(r => r.CurrentOperation.name == operation).ClickStart();
        // The player's participator holds the running operation; when its CurrentOperation is null
        // again, the operation is decided.
        TheatreParticipator side = war.Theatre.GetParticipator(GlobalManager.Instance.Player);
        Assert.NotNull(side.CurrentOperation);
        RunDaysUntil(() => side.CurrentOperation == null, operation + " decided");
        PlayerLoopRunner.RunFrames(3);
        // Closes the operation's result popup before the next step.
        UnityUiRoot.Instance.PopupWindow.ClickOk();
        PlayerLoopRunner.RunFrames(3);
    }

    [Fact]
    public void DeclaredWarIsFoughtInATheatreAndTheOperationCostsBothSidesUnits()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer alpha = gm.Player;
        GlobalPlayer beta = Country(gm, "BETA");
        int warmonger = alpha.BadBoy.ParameterValue;
        // Money and action points are read before declaring, so the charge can be compared
        // exactly.
        int money = alpha.Economy.Money.ParameterValue, ap = alpha.ActionPoints.ParameterValue;

        War war = DeclareWarOnBeta(gm);
        Assert.NotNull(war);
        // The declaration charges what its window showed (the provinces lie 1 apart: 50 money, 3 AP).
        UiDeclatrateWarWindow shown = UnityUiRoot.Instance.DeclarateWarWindow;
        // The costs the window shows and the actual charge must agree: 50 money and 3 AP taken
        // from the starting values.
        Assert.Equal(new[] { "50", "3" }, new[] { shown.moneyCost.text, shown.apCost.text });
        Assert.Equal(new[] { money - 50, ap - 3 }, new[] { alpha.Economy.Money.ParameterValue, alpha.ActionPoints.ParameterValue });
        Assert.True(alpha.BadBoy.ParameterValue > warmonger);
        Assert.Contains(beta, alpha.InWarWith);
        // BETA's block partner GAMMA is in the war on BETA's side.
        Assert.Same(war, gm.war.CountriesIsInWar(alpha, Country(gm, "GAMMA")));

        // The theatre's window: all units sent, then accepted.
        UiCreateTheatreWindow create = UnityUiRoot.Instance.CreateTheatreWindow;
        Assert.True(create.IsWindowVisible);
        SendUnits(create, "INFANTRY", 20);
        SendUnits(create, "TANKS", 5);
        // With all 20 infantry sent, none stays available at home.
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
        // 20 infantry plus 5 tanks made 25 at the start; any total below 25 shows that ALPHA lost
        // units.
        Assert.True(alpha.Army.GetUnitNumber(Unit("INFANTRY")) + alpha.Army.GetUnitNumber(Unit("TANKS")) < 25);
        Assert.True(beta.Army.GetUnitNumber(Unit("INFANTRY")) < 15);
        // Lost units and the lost operation weigh on both countries.
        Assert.True(alpha.WarExhaustion.ParameterValue > 0);
        Assert.True(beta.WarExhaustion.ParameterValue > alpha.WarExhaustion.ParameterValue);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void AtWarTheWarIconAndTheCircleMenuOpenTheTheatreAndNoSecondDeclarationIsOffered()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Country(gm, "BETA");
        OpenCircleMenuOn(gm, beta);
        // Before the war, the menu offers the declaration and hides the theatre button.
        Assert.True(UnityEngine.Object.FindObjectOfType<UiCircleDeclarateWar>(true).gameObject.activeSelf);
        Assert.False(UnityEngine.Object.FindObjectOfType<UiCircleWarTheatre>(true).gameObject.activeSelf);

        War war = StartTheatreAgainstBeta(gm);
        UiRunningTheatreView running = UnityUiRoot.Instance.RunningTheatreWindow;
        running.HideWindow();
        // The war's side icon opens the theatre again.
        UiSideNotificationIcon warIcon = UnityEngine.Object.FindObjectsOfType<UiSideNotificationIcon>()
            .Single(i => i.CurrentNotification is WarNotification && ((WarNotification)i.CurrentNotification).CurrentWar == war);
        // The icon is matched by its WarNotification's CurrentWar, so only this war's icon is
        // clicked.
        warIcon.NotificationAction();
        Assert.True(running.IsWindowVisible);
        running.HideWindow();

        OpenCircleMenuOn(gm, beta);
        // At war, the declaration button is hidden and peace negotiation is offered instead.
        Assert.False(UnityEngine.Object.FindObjectOfType<UiCircleDeclarateWar>(true).gameObject.activeSelf);
        Assert.True(UnityEngine.Object.FindObjectOfType<UiCirclePeaceNegotiation>(true).gameObject.activeSelf);
        UnityEngine.Object.FindObjectOfType<UiCircleWarTheatre>().ButtonAction();
        Assert.True(running.IsWindowVisible);
        // The circle menu's theatre button shows this war's theatre.
        Assert.Same(war.Theatre, running.CurTheatre);
        // A second declaration on the same country makes no second war.
        Assert.Null(gm.war.CreateWar(gm.Player, beta, true));
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void WinningTheOperationsAndTheFinalOffensiveWinsTheTheatre()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer alpha = gm.Player;
        GlobalPlayer beta = Country(gm, "BETA");
        War war = StartTheatreAgainstBeta(gm);

        RunOperation(war, "FRONT_ATTACK");
        // Progress after each won operation: 50 after FRONT_ATTACK, then 95 after FLANK_ATTACK.
        Assert.Equal(50, war.Theatre.Progress);
        // The losing side's capital burns.
        Assert.NotNull(beta.WarParticleEffect);
        RunOperation(war, "FLANK_ATTACK");
        Assert.Equal(95, war.Theatre.Progress);
        // Past the final-attack threshold only the final offensive is offered.
        UiTheatreOperationRow[] offered = UnityUiRoot.Instance.RunningTheatreWindow.GetComponentsInChildren<UiTheatreOperationRow>();
        // The names are sorted, so the check does not depend on row order.
        Assert.Equal(new[] { "FINAL_OFFENSIVE", "HOLD_THE_LINE" }, offered.Select(r => r.CurrentOperation.name).OrderBy(n => n));
        RunOperation(war, "FINAL_OFFENSIVE");

        Assert.Equal(TheatreOfWar.State.WasEnded, war.Theatre.TheatreState);
        Assert.True(war.TheatreFinish);
        // The effect set on BETA after the first operation is gone once the theatre has ended.
        Assert.Null(beta.WarParticleEffect);
        // The surviving units are home again; the war waits for the peace.
        Assert.Equal(alpha.Army.GetUnitNumber(Unit("INFANTRY")), alpha.Army.GetAvailableUnitsNumber(Unit("INFANTRY")));
        Assert.Contains(war, alpha.RunningWars);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void RebelsBeatenInTheirTheatreGiveTheProvinceBack()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer alpha = gm.Player;
        PlayerProvince hills = alpha.GetProvince("P_HILLS");
        int money = alpha.Economy.Money.ParameterValue;
        // The riot is created on P_HILLS with the province's current unhappiness.
        gm.riot.CreateRiot(alpha, hills, hills.CurrentUnhappy);

        GlobalPlayer rebels = alpha.RiotPlayer;
        Assert.True(rebels.IsRiotPlayer);
        Assert.Same(rebels, hills.Owner);
        War war = Assert.Single(alpha.RunningWars);
        Assert.True(war.IsInternalWar);
        // The rebels' whole army is in the theatre at once.
        Assert.InRange(war.Theatre.GetParticipator(rebels).CurrentArmy.TotalUnitsInTheatreNr, 5, 10);

        // Frames run so the create-theatre window can open for the player's side of the internal
        // war.
        PlayerLoopRunner.RunFrames(3);
        UiCreateTheatreWindow create = UnityUiRoot.Instance.CreateTheatreWindow;
        Assert.True(create.IsWindowVisible);
        SendUnits(create, "INFANTRY", 20);
        SendUnits(create, "TANKS", 5);
        create.AcceptTheatre();
        RunDaysUntil(() => war.Theatre.TheatreState == TheatreOfWar.State.WasStarted, "theatre started");
        PlayerLoopRunner.RunFrames(3);
        RunOperation(war, "FRONT_ATTACK");
        RunOperation(war, "FLANK_ATTACK");
        RunOperation(war, "FINAL_OFFENSIVE");

        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
        // After the three won operations, the rebel player is gone, the province is ALPHA's again
        // and no war is running.
        Assert.Null(alpha.RiotPlayer);
        Assert.Same(alpha, hills.Owner);
        Assert.Empty(alpha.RunningWars);
        Assert.DoesNotContain(rebels, gm.Countries.TemoraryPlayers);
        // The riot manager's program for a won internal war: +20 money, told in a popup.
        Assert.Equal(money + 20, alpha.Economy.Money.ParameterValue);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void AWarDeclaredOnThePlayerOpensTheDefenceTheatreOnceThePopupIsClosed()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Country(gm, "BETA");
        // BETA declares on the player; no theatre exists while the declaration popup is still
        // open.
        War war = gm.war.CreateWar(beta, gm.Player, true);
        PlayerLoopRunner.RunFrames(3);
        Assert.Equal("Beta has declared war on you", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);
        Assert.Null(war.Theatre);

        UnityUiRoot.Instance.PopupWindow.ClickOk();
        PlayerLoopRunner.RunFrames(3);
        // The player defends on the theatre's left side.
        Assert.Same(gm.Player, war.Theatre.LeftSidePlayer.Player);
        Assert.True(UnityUiRoot.Instance.CreateTheatreWindow.IsWindowVisible);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void AWarWithNoTheatreYetIsSavedAndLoadedBack()
    {
        GlobalManager gm = StartAlpha();
        War war = gm.war.CreateWar(Country(gm, "BETA"), gm.Player, true);
        PlayerLoopRunner.RunFrames(3);
        Assert.Null(war.Theatre);

        // SaveFromPauseMenu returns the file name, which picks this save's row in the load window.
        string save = SaveTests.SaveFromPauseMenu();
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        SaveTests.Rows().Single(r => r.CurrentSave.FileName == save).LoadSaveEntry();
        SaveTests.WaitForLoadedGame(gm);
        // After the load, the war is read from the loaded player again rather than from the old
        // War object.
        War loaded = Assert.Single(gm.Player.RunningWars);
        // The attacker and the still-missing theatre both survive the save and load.
        Assert.Same(Country(gm, "BETA"), loaded.AttackersLider);
        Assert.Null(loaded.Theatre);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }
}
