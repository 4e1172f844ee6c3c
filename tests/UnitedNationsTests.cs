using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// United Nations: the council of the top-GDP members, proposing from the UN window (confirm popup,
// targets from the countries selector), the members' votes by the resolution's rating, activation
// of the effect on the target, cooldowns, lobbying, cancelling and the AI's proposals.
public class UnitedNationsTests : IDisposable
{
    public UnitedNationsTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalManager StartGame()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GamePlayer.RunUntil(() => gm.resolutionsManager.CurrentMembers.Count == 3, "council elected");
        return gm;
    }

    static GlobalPlayer Player(string id)
    {
        return GamePlayer.Country(id);
    }

    /// <summary>Opens the UN window and proposes its selected available resolution, confirming the popup
    /// and, when the selector opens, picking the countries by name.</summary>
    static void Propose(string resolutionId, params string[] targets)
    {
        UiUnitedNationWindow window = UnityUiRoot.Instance.UnityNationsWindow;
        window.Show();
        PlayerLoopRunner.RunFrames(3);
        UiUNAviableResolutionView row = window.AviableList.ResolutionsSlots.Cast<UiUNAviableResolutionView>()
            .Single(v => v.gameObject.activeSelf && v.CurrentResolution.ResolutionId == resolutionId);
        row.SelectMe();
        UnityEngine.Object.FindObjectOfType<UiUNCurrentAviableResolution>().ProposeResolution();
        Assert.True(UnityUiRoot.Instance.ResolutionConfirmPopup.IsWindowVisible);
        UnityUiRoot.Instance.ResolutionConfirmPopup.OnConfirmClick();
        if (targets.Length > 0)
        {
            UiCountriesSelectorWindow selector = UnityUiRoot.Instance.CountriesSelector;
            Assert.True(selector.IsWindowVisible);
            Assert.False(window.IsWindowVisible);
            foreach (string name in targets)
            {
                selector.GetComponentsInChildren<Toggle>().Single(t => t.GetComponentInChildren<Text>().text == name).OnPointerClick(null);
            }
            selector.ConfirmSelection();
            Assert.True(window.IsWindowVisible);
        }
        PlayerLoopRunner.RunFrames(3);
    }

    /// <summary>Runs the days until the condition holds.</summary>
    static void RunDaysUntil(Func<bool> cond, string what)
    {
        Assert.True(PlayerLoopRunner.RunUntil(cond, 3000), what + "\n" + GamePlayer.Errors());
    }

    /// <summary>A text of the UN window, by the name of the field showing it.</summary>
    static string WindowText(Component view, string field)
    {
        return view.GetComponentsInChildren<Text>(true).Single(t => t.name == field).text;
    }

    [Fact]
    public void ProposedResolutionIsVotedByRatingAndItsEffectStandsOnTheTarget()
    {
        GlobalManager gm = StartGame();
        ResolutionsManager un = gm.resolutionsManager;
        GlobalPlayer alpha = gm.Player, beta = Player("BETA"), gamma = Player("GAMMA");
        int money = alpha.Economy.Money.ParameterValue;
        int actionPoints = alpha.ActionPoints.ParameterValue;
        int armyLose = gamma.Army.ArmyPower.ArmyDemilitarisationLose;

        Propose("UN_DEMILITARIZATION", "Gamma");

        // Paid on proposing; Beta (good relations with Alpha, poor with Gamma) supports, Gamma, the
        // target, opposes: 2 of 3 members reach the 50% required.
        ResolutionProposition proposition = un.GetPropositionFromPlayer(alpha);
        Assert.Equal(new[] { gamma }, proposition.DefinedTargetPlayers);
        Assert.Equal(money - 20, alpha.Economy.Money.ParameterValue);
        Assert.Equal(actionPoints - 2, alpha.ActionPoints.ParameterValue);
        Assert.True(proposition.MemberShouldAccept(beta));
        Assert.False(proposition.MemberShouldAccept(gamma));
        Assert.Equal(new[] { alpha, beta }, proposition.SupportersList);
        float sum;
        Assert.Contains("We are a target: -50", proposition.GetMessages(gamma, out sum).Value);
        UiUNCurrentVotingResolution votingPanel = UnityEngine.Object.FindObjectOfType<UiUNCurrentVotingResolution>();
        Assert.Equal("67% / 50%", WindowText(votingPanel, "propositionProgressBarText"));
        // A supporter's flag: its tooltip gives the reasons, a click selects its capital.
        UiUNVotingFlag betaFlag = votingPanel.GetComponentsInChildren<UiUNVotingFlag>().Single(f => f.gameObject.activeInHierarchy
            && f.GetComponentsInChildren<Image>(true).Any(i => i.sprite == beta.Country.flagSprite));
        betaFlag.OnPointerEnter(null);
        Assert.Contains("Total : 9%", string.Join("\n", UnityEngine.Object.FindObjectsOfType<UiTooltipLine>().Select(l => l.Label.text)));
        betaFlag.OnClickAction();
        Assert.Equal(beta.CapialProvince, gm.camSelector.SelectedProvince);

        // After the voting days the resolution is active and its effect cuts Gamma's army limit.
        RunDaysUntil(() => un.ApprovedResolutions.Contains(proposition), "resolution approved");
        Assert.True(gamma.Army.ArmyPower.ArmyDemilitarisationLose < armyLose);
        Assert.Equal(new[] { gamma }, proposition.TargetPlayers);
        Assert.Equal("United Nations vote passed", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Title);
        UnityUiRoot.Instance.PopupWindow.ClickOk();

        // During the cooldown a new proposal is refused and nothing is paid.
        Assert.True(un.GetProposerCooldown(alpha) > 0);
        money = alpha.Economy.Money.ParameterValue;
        Propose("UN_WARMONGER_SANCTIONS");
        Assert.Null(un.GetPropositionFromPlayer(alpha));
        Assert.StartsWith("You can propose again in", WindowText(UnityUiRoot.Instance.UnityNationsWindow.AviableList, "alreadyVotingText"));
        Assert.Equal(money, alpha.Economy.Money.ParameterValue);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void LobbyingWinsOverAMemberWhoThenVotesFor()
    {
        GlobalManager gm = StartGame();
        ResolutionsManager un = gm.resolutionsManager;
        GlobalPlayer alpha = gm.Player, beta = Player("BETA"), gamma = Player("GAMMA");
        Propose("UN_DEMILITARIZATION", "Beta");
        ResolutionProposition proposition = un.GetPropositionFromPlayer(alpha);
        Assert.Equal(new[] { alpha }, proposition.SupportersList);
        Assert.False(proposition.IsVotingIsPositive());

        // Every roll succeeds: both members get the lobby points; paid once for the two of them.
        un.LobbySuccessProbability = 1f;
        int actionPoints = alpha.ActionPoints.ParameterValue;
        UnityEngine.Object.FindObjectOfType<UiUNCurrentVotingResolution>().LobbyClick();
        Assert.Equal(actionPoints - 2, alpha.ActionPoints.ParameterValue);
        Assert.Equal(un.LobbyCooldown, un.CurrentLobbyCooldown);
        Assert.True(UnityUiRoot.Instance.LobbingResultWindow.IsWindowVisible);

        // Gamma now accepts, Beta, the target, still does not; the vote passes.
        RunDaysUntil(() => proposition.SupportersList.Contains(gamma), "lobbied member supports");
        Assert.DoesNotContain(beta, proposition.SupportersList);
        RunDaysUntil(() => un.ApprovedResolutions.Contains(proposition), "resolution approved");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ActiveResolutionIsCancelledByAVoteAndItsEffectLifted()
    {
        GlobalManager gm = StartGame();
        ResolutionsManager un = gm.resolutionsManager;
        GlobalPlayer alpha = gm.Player, beta = Player("BETA"), gamma = Player("GAMMA");
        int armyLose = gamma.Army.ArmyPower.ArmyDemilitarisationLose;
        // The AI members do not ask to cancel it themselves while Alpha's cooldown runs.
        un.AvailableResolutions[0].ProposeProbability.CancelProbability.ForEach(r => r.Value = 0f);
        Propose("UN_DEMILITARIZATION", "Gamma");
        ResolutionProposition resolution = un.GetPropositionFromPlayer(alpha);
        RunDaysUntil(() => un.ApprovedResolutions.Contains(resolution) && un.GetProposerCooldown(alpha) == 0, "approved, cooldown over");
        UnityUiRoot.Instance.PopupWindow.ClickOk();

        // The active list's detail panel: cancel, confirmed in the yes/no popup, opens a cancel vote.
        UiUnitedNationWindow window = UnityUiRoot.Instance.UnityNationsWindow;
        window.ActiveList.ResolutionsSlots[0].SelectMe();
        UnityEngine.Object.FindObjectOfType<UiUNCurrentActiveResolution>().CloseResolution();
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        Assert.True(resolution.VoteForCancel);
        Assert.Equal(alpha, resolution.CancelProposer);

        // Gamma, the target, supports the cancel; Beta, who wanted it, does not: 2 of 3 cancel it.
        Assert.Equal(new[] { alpha, gamma }, resolution.SupportersList);
        RunDaysUntil(() => !un.ApprovedResolutions.Contains(resolution), "resolution cancelled");
        Assert.Equal(armyLose, gamma.Army.ArmyPower.ArmyDemilitarisationLose);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void CancelVoteOnAnAiResolutionStaysThePlayersAfterLoadingAndCanBeWithdrawn()
    {
        GlobalManager gm = StartGame();
        ResolutionsManager un = gm.resolutionsManager;
        GlobalPlayer alpha = gm.Player, beta = Player("BETA");
        alpha.BadBoy.ParameterValue = 10;
        un.AvailableResolutions[1].ProposeProbability.ProposeProbability.ForEach(r => r.Value = 1f);
        un.AvailableResolutions[1].ProposeProbability.CancelProbability.ForEach(r => r.Value = 0f);
        un.AiProposeProbabilityBySupport = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        RunDaysUntil(() => un.ApprovedResolutions.Count > 0, "AI resolution approved");
        ResolutionProposition resolution = un.ApprovedResolutions.Single();
        Assert.Equal(beta, resolution.Proposer);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        if (popup.IsWindowVisible) popup.ClickOk();

        // Alpha asks to cancel Beta's resolution: the cancel vote is Alpha's.
        UiUnitedNationWindow window = UnityUiRoot.Instance.UnityNationsWindow;
        window.Show();
        PlayerLoopRunner.RunFrames(3);
        window.ActiveList.ResolutionsSlots[0].SelectMe();
        UnityEngine.Object.FindObjectOfType<UiUNCurrentActiveResolution>().CloseResolution();
        popup.ClickYes();
        Assert.Same(resolution, un.GetPropositionFromPlayer(alpha));

        // Saved and loaded, the cancel vote is still Alpha's, not Beta's.
        SaveTests.SaveFromPauseMenu();
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        SaveTests.Rows().Single().LoadSaveEntry();
        SaveTests.WaitForLoadedGame(gm);
        un = gm.resolutionsManager;
        ResolutionProposition cancelVote = un.GetPropositionFromPlayer(gm.Player);
        Assert.NotNull(cancelVote);
        Assert.True(cancelVote.VoteForCancel);
        Assert.Null(un.GetPropositionFromPlayer(Player("BETA")));

        // Alpha withdraws it from the voting panel: the vote is gone.
        window = UnityUiRoot.Instance.UnityNationsWindow;
        window.Show();
        PlayerLoopRunner.RunFrames(3);
        window.VotingList.ResolutionsSlots[0].SelectMe();
        UnityEngine.Object.FindObjectOfType<UiUNCurrentVotingResolution>().CancelProposition();
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        Assert.Empty(un.CurrentPropositions);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AiMemberProposesAgainstTheWarmongerAndTheNewCouncilIsAnnounced()
    {
        GlobalManager gm = StartGame();
        ResolutionsManager un = gm.resolutionsManager;
        GlobalPlayer alpha = gm.Player, beta = Player("BETA"), gamma = Player("GAMMA");
        alpha.BadBoy.ParameterValue = 10;
        // The AI proposes at its first chance and whatever the support it expects.
        un.AvailableResolutions[1].ProposeProbability.ProposeProbability.ForEach(r => r.Value = 1f);
        un.AiProposeProbabilityBySupport = AnimationCurve.Linear(0f, 1f, 1f, 1f);

        RunDaysUntil(() => un.CurrentPropositions.Count > 0, "AI proposal");
        ResolutionProposition proposition = un.CurrentPropositions.Values.Single();
        Assert.Equal("UN_WARMONGER_SANCTIONS", proposition.ResolutionId);
        Assert.Equal(beta, proposition.Proposer);

        // The human member votes in the window's voting panel, and may take the vote back.
        UiUnitedNationWindow window = UnityUiRoot.Instance.UnityNationsWindow;
        window.Show();
        PlayerLoopRunner.RunFrames(3);
        window.VotingList.ResolutionsSlots[0].SelectMe();
        UiUNCurrentVotingResolution votingPanel = UnityEngine.Object.FindObjectOfType<UiUNCurrentVotingResolution>();
        votingPanel.ApproveWidgetHandle(true);
        Assert.Contains(alpha, proposition.SupportersList);
        votingPanel.ApproveWidgetHandle(false);
        Assert.DoesNotContain(alpha, proposition.SupportersList);

        // Gamma, on bad terms with Alpha, supports; the warmonger Alpha becomes the target.
        RunDaysUntil(() => un.ApprovedResolutions.Contains(proposition), "resolution approved");
        Assert.Equal(new[] { alpha }, proposition.TargetPlayers);
        Assert.True(un.IsPlayerAffectByCasusBelliResolution(alpha));
        Assert.Contains(gm.notificationCenter.SideNotifications, n => n.NotificationIconType == IconNotificationType.ATTACK_RESOLUTION);

        // The next council is elected after the cadence, with a notification.
        RunDaysUntil(() => gm.notificationCenter.SideNotifications.Any(n => n.NotificationIconType == IconNotificationType.UNITED_NATION_VOTING_RESULTS), "new council");
        Assert.Equal(3, un.CurrentMembers.Count);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SelectingAnotherVoteKeepsTheSupportGivenToTheOneShown()
    {
        GlobalManager gm = StartGame();
        ResolutionsManager un = gm.resolutionsManager;
        GlobalPlayer alpha = gm.Player;
        // The AI members propose both resolutions, a day apart, whatever the support they expect.
        un.AvailableResolutions.ForEach(r => r.ProposeProbability.ProposeProbability.ForEach(p => p.Value = 1f));
        un.AiProposeProbabilityBySupport = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        un.DaysBetweenAiPropositions = 1;
        RunDaysUntil(() => un.CurrentPropositions.Count == 2, "two AI proposals");

        UiUnitedNationWindow window = UnityUiRoot.Instance.UnityNationsWindow;
        window.Show();
        PlayerLoopRunner.RunFrames(3);
        UiUNCurrentVotingResolution votingPanel = UnityEngine.Object.FindObjectOfType<UiUNCurrentVotingResolution>();
        Toggle approve = votingPanel.GetComponentsInChildren<Toggle>(true).Single(t => t.name == "aproveVoting");
        approve.onValueChanged.AddListener(votingPanel.ApproveWidgetHandle); // as the game's prefab wires the toggle
        window.VotingList.ResolutionsSlots[0].SelectMe();
        ResolutionProposition first = votingPanel.CurrResolution;
        approve.OnPointerClick(null);
        Assert.Contains(alpha, first.SupportersList);

        // The other vote, which Alpha does not back, is shown: Alpha still backs the first.
        window.VotingList.ResolutionsSlots[1].SelectMe();
        Assert.NotSame(first, votingPanel.CurrResolution);
        Assert.DoesNotContain(alpha, votingPanel.CurrResolution.SupportersList);
        Assert.Contains(alpha, first.SupportersList);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void NewGameStartsWithoutTheLastGamesLobbying()
    {
        GlobalManager gm = StartGame();
        Propose("UN_DEMILITARIZATION", "Beta");
        gm.resolutionsManager.LobbySuccessProbability = 1f;
        UnityEngine.Object.FindObjectOfType<UiUNCurrentVotingResolution>().LobbyClick();
        ResolutionRating rating = gm.resolutionsManager.AvailableResolutions[0].Rating;
        Assert.NotEmpty(rating.LobbyPoints);

        UiPauseMenu pause = UnityUiRoot.Instance.PauseMenu;
        pause.Show();
        PlayerLoopRunner.RunFrames(5);
        pause.QuitToMenu();
        GamePlayer.WaitForMainMenu();
        gm = GamePlayer.NewGame("ALPHA");
        GamePlayer.RunUntil(() => gm.resolutionsManager.CurrentMembers.Count == 3, "council elected");

        // The rating is the shipped asset, shared by the games: its lobby points are gone.
        Assert.Same(rating, gm.resolutionsManager.AvailableResolutions[0].Rating);
        Assert.Empty(rating.LobbyPoints);
        Assert.Empty(gm.resolutionsManager.CurrentPropositions);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
