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
        return GlobalManager.Instance.Countries.Gplayers.Single(p => p.Country.id == id);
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
        Assert.Equal(money, alpha.Economy.Money.ParameterValue);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
