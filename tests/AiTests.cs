using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// AI players: the scenario's AI manager gives every computer country the default profile's handlers,
// which act on the days through the calls the player's windows use.
public class AiTests : IDisposable
{
    public AiTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
        string saves = Path.Combine(Scenes.DataPath, "Saves");
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
    }

    static GlobalPlayer Country(string id)
    {
        return GlobalManager.Instance.Countries.GetPlayerFromCountryId(id);
    }

    static GlobalManager StartAlpha()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA", true);
        UiTimeControlView.Instance.PauseTime();
        return gm;
    }

    static void RunDays(int days)
    {
        Timer timer = GlobalManager.Instance.timer;
        UiTimeControlView.Instance.FastTime();
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        int end = timer.GetCurentTime() + days;
        while (timer.GetCurentTime() < end && PlayerLoopRunner.Exceptions.Count == 0)
        {
            // A computer country's war on the player: its popup paused the calendar.
            if (popup.IsWindowVisible) { popup.ClickOk(); UiTimeControlView.Instance.FastTime(); }
            PlayerLoopRunner.RunFrames(60);
        }
        UiTimeControlView.Instance.PauseTime();
    }

    [Fact]
    public void ComputerCountriesActOverMonths()
    {
        GlobalManager gm = StartAlpha();
        // The player joins Beta's pact: Beta, who declares war on the others, keeps the peace with a member.
        BlockTests.Accept(BlockTests.BlockButtonOn("BETA"));
        GlobalPlayer beta = Country("BETA"), gamma = Country("GAMMA");
        // The human gets no AI (the scenario ships no player AI); each computer country its own.
        Assert.Null(gm.Player.AIController);
        Assert.Equal(new[] { beta, gamma }, gm.AI.aiPlayers.Select(ai => ai.Player));
        Assert.Equal(0.25f, beta.Economy.TaxRate.FloatValue);
        int debt = beta.Economy.Debt.ParameterValue;
        int army = beta.Army.ArmyPower.ParameterValue;
        List<string> programs = new List<string>();
        beta.Programs.OnProgramChange += p => programs.Add("BETA " + p.Type);
        gamma.Programs.OnProgramChange += p => programs.Add("GAMMA " + p.Type);

        RunDays(180);

        Assert.Empty(PlayerLoopRunner.Exceptions);
        // Debt paid, the profile's tax rate, units recruited, projects started.
        Assert.True(beta.Economy.Debt.ParameterValue < debt, "debt " + debt + " -> " + beta.Economy.Debt.ParameterValue);
        Assert.Equal(0.3f, beta.Economy.TaxRate.FloatValue);
        Assert.True(beta.Army.ArmyPower.ParameterValue + beta.Army.GetUnitNumberInBuild() > army, "army");
        Assert.True(beta.Army.ArmyPower.ParameterValue + beta.Army.GetUnitNumberInBuild() <= beta.Army.ArmyPower.TotalPowerLimit / 2 + 1, "army within the peace share");
        Assert.Contains(beta.Programs.Projects, p => p.State != Program.ProgramState.Ready);
        // The industry program towards production, once Beta meets that level's requirements, and a spy
        // operation on Alpha, whom Gamma likes least.
        Assert.Contains("BETA " + Program.ProgramType.industryToProduction, programs);
        Assert.Contains("GAMMA " + Program.ProgramType.spyCreateDissent, programs);
        Assert.DoesNotContain("BETA " + Program.ProgramType.spyCreateDissent, programs);
        // Gamma's stock exchange, opened once its project stood, with the other two as members (taken
        // as its action points allow: its projects, the nuclear weapons one among them, come first).
        Assert.True(gamma.Economy.StockExchange.IsStockExchangeOpen);
        Assert.NotNull(gamma.Economy.StockExchange.GetMember(beta));
        Assert.NotNull(gamma.Economy.StockExchange.GetMember(gm.Player));
    }

    [Fact]
    public void ComputerCountryAtPeaceDeclaresWar()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Country("BETA");
        Assert.False(beta.InWar);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        WarTests.RunDaysUntil(() => popup.IsWindowVisible && popup.CurrentPopup.Title == "War", "war popup");
        Assert.Equal("Beta has declared war on you", popup.CurrentPopup.Description);
        Assert.Same(beta, Assert.Single(gm.Player.RunningWars).AttackersLider);
    }

    [Fact]
    public void ProjectsEndedByASpyOperationAreBuiltAgain()
    {
        StartAlpha();
        BlockTests.Accept(BlockTests.BlockButtonOn("BETA")); // in Beta's pact, at peace
        GlobalPlayer gamma = Country("GAMMA");
        Project project = gamma.Programs.GetProject("STOCK_EXCHANGE_PROJECT");
        RunDays(120);
        Assert.True(gamma.Economy.StockExchange.IsStockExchangeOpen);

        // The stock-closing operation's effect ends the exchange's project tree; the AI starts it again.
        gamma.Economy.StockExchange.SpyDisableStock = 1;
        Assert.False(project.IsProjectActive);
        RunDays(90);
        Assert.Contains(project.State, new[] { Program.ProgramState.Inplementing, Program.ProgramState.Active });
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ComputerCountrySettlesItsElections()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Country("BETA");
        beta.MonthWhenWillBeVoting = gm.timer.GetCurentTimeInMonths() + 1;

        RunDays(45);

        Assert.False(beta.ShouldReactElections);
        Assert.Equal(gm.timer.GetCurentTimeInMonths() + beta.PoliticSystem.votingFrequency, beta.MonthWhenWillBeVoting);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void LoadedGameGivesTheComputerCountriesTheirAiAgain()
    {
        GlobalManager gm = StartAlpha();
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        UiSaveWindow window = UnityUiRoot.Instance.SaveWindow;
        string name = window.GetComponentInChildren<UnityEngine.UI.InputField>(true).text;
        window.CreateNewSave();
        GamePlayer.RunUntil(() => !window.IsWindowVisible, "saved");

        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        UnityUiRoot before = UnityUiRoot.Instance;
        window.GetComponentsInChildren<UiSaveEntry>(false).Single(r => r.CurrentSave.FileName == name).LoadSaveEntry();
        GamePlayer.RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance != before
            && gm.gameStage == GlobalManager.GameStage.actualyGame, "loaded game");

        GlobalPlayer beta = Country("BETA");
        // The AIs of the game left went with its scene.
        Assert.Equal(new[] { beta, Country("GAMMA") }, gm.AI.aiPlayers.Where(ai => ai != null).Select(ai => ai.Player));
        Assert.NotNull(beta.AIController);
        int debt = beta.Economy.Debt.ParameterValue;
        RunDays(30);
        Assert.True(beta.Economy.Debt.ParameterValue < debt, "debt");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>ALPHA declares war on BETA and accepts its theatre, with its infantry or no units.</summary>
    static War DeclareWarOnBetaWithoutUnits(GlobalManager gm, int infantry = 0)
    {
        WarTests.OpenCircleMenuOn(gm, Country("BETA"));
        UnityEngine.Object.FindObjectOfType<UiCircleDeclarateWar>().ButtonAction();
        UnityUiRoot.Instance.DeclarateWarWindow.DeclareWar();
        PlayerLoopRunner.RunFrames(3);
        UiCreateTheatreWindow create = UnityUiRoot.Instance.CreateTheatreWindow;
        create.GetComponentsInChildren<UiTheatreUnitRow>(true).Single(r => r.Unit.id == "INFANTRY").SetUnitsNumber(infantry);
        create.AcceptTheatre();
        return gm.war.CountriesIsInWar(gm.Player, Country("BETA"));
    }

    [Fact]
    public void ComputerCountryAtWarCommitsUnitsRunsOperationsAndWinsItsPeace()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Country("BETA");
        War war = DeclareWarOnBetaWithoutUnits(gm);
        TheatreParticipator betaSide = war.Theatre.GetParticipator(beta);

        // BETA's war handlers: its units sent to the theatre, an operation started once it runs.
        WarTests.RunDaysUntil(() => war.Theatre.TheatreState == TheatreOfWar.State.WasStarted, "theatre started");
        Assert.True(betaSide.CurrentArmy.TotalUnitsInTheatreNr > 0, "BETA's units in the theatre");
        WarTests.RunDaysUntil(() => betaSide.CurrentOperation != null, "BETA's operation");
        PlayerLoopRunner.RunFrames(3);
        UnityUiRoot.Instance.RunningTheatreWindow.HideWindow();

        // Its won theatre is followed by its peace proposition, shown to the player.
        UiPeaceNegotiationWindow window = UnityUiRoot.Instance.PeaceNegotiationWindow;
        while (!window.IsWindowVisible)
        {
            UiPopup popup = UnityUiRoot.Instance.PopupWindow;
            if (popup.IsWindowVisible) popup.ClickOk();
            WarTests.AnswerEvents();
            WarTests.RunDaysUntil(() => window.IsWindowVisible || popup.IsWindowVisible || UnityUiRoot.Instance.EventWindow.IsWindowVisible, "BETA's proposition");
        }
        Assert.True(war.Theatre.WinByRightPlayer);
        PeaceNegotiation negotiation = window.CurrentNegotiation;
        Assert.Same(war.PeaceNegotiationDefender, negotiation);
        // The province its war score pays for.
        Assert.Equal(PeaceNegotiation.PeacePropoposeCategory.ProposePeace, negotiation.PeaceCategory);
        PlayerProvince hills = Assert.Single(negotiation.ProvinceToTake);
        window.AcceptProposition();
        Assert.Same(beta, hills.Owner);
        Assert.Empty(gm.Player.RunningWars);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void ComputerCountryAheadInTheWarRefusesAWhitePeaceAtOnce()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Country("BETA");
        War war = DeclareWarOnBetaWithoutUnits(gm);
        WarTests.RunDaysUntil(() => war.Theatre.Progress < 0, "BETA ahead");
        PlayerLoopRunner.RunFrames(3);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        if (popup.IsWindowVisible) popup.ClickOk();

        WarTests.OpenCircleMenuOn(gm, beta);
        UnityEngine.Object.FindObjectOfType<UiCirclePeaceNegotiation>().ButtonAction();
        UiPeaceNegotiationWindow window = UnityUiRoot.Instance.PeaceNegotiationWindow;
        window.SelectCategory((int)PeaceNegotiation.PeacePropoposeCategory.WhitePeace);
        window.Propose();

        // BETA's peace handler answered in the same call; the player is told.
        Assert.Equal("Your proposition was refused.", popup.CurrentPopup.Description);
        Assert.Equal(PeaceNegotiation.ProposeState.Idle, war.PeaceNegotiationAttacker.DecisionState);
        Assert.Contains(war, gm.Player.RunningWars);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void ComputerCountryWithNuclearArmsAtWarBuildsWarheadsAndPreparesAnAttack()
    {
        GlobalManager gm = StartAlpha();
        GlobalPlayer beta = Country("BETA");
        beta.Programs.UnlockProjectOnStart("NUCLEAR_WEAPONS");
        PlayerNuclearPotential potential = beta.NuclearPotential;
        War war = DeclareWarOnBetaWithoutUnits(gm, 20);

        WarTests.RunDaysUntil(() => potential.BuildingTasks.Count > 0, "warheads ordered");
        WarTests.RunDaysUntil(() => potential.CurrentNuclearAttackPreparation != null || war.TheatreFinish, "attack prepared");
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
        Assert.False(war.TheatreFinish, "theatre " + war.Theatre.Progress + " day " + gm.timer.GetCurentTime());
        Assert.Same(gm.Player, potential.CurrentNuclearAttackPreparation.TargetPlayer);
    }
}
