using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Peace: the player's proposition built in the negotiation window (provinces chosen on the map),
// its cooldown, and AI propositions accepted in the window; the terms applied and the war ended.
public class PeaceTests : IDisposable
{
    public PeaceTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static ProposeOfPeace Term(ProposeOfPeace.ProposeType type)
    {
        return GlobalManager.Instance.war.proposesOfPeace.Single(p => p.type == type);
    }

    /// <summary>ALPHA at war with BETA, the front attack won (war score 50).</summary>
    static War WarWonHalfway(GlobalManager gm)
    {
        War war = WarTests.StartTheatreAgainstBeta(gm);
        WarTests.RunOperation(war, "FRONT_ATTACK");
        return war;
    }

    /// <summary>BETA's proposition, made as its AI's peace handler makes one, and shown to the player
    /// in the negotiation window.</summary>
    static UiPeaceNegotiationWindow BetaProposes(GlobalManager gm, War war, PeaceNegotiation.PeacePropoposeCategory category, PlayerProvince given)
    {
        PeaceNegotiation negotiation = war.PeaceNegotiationDefender;
        negotiation.PeacePropose();
        negotiation.SelectCategory(category);
        if (given != null) negotiation.ToggleProvinceToAcquire(given, Term(ProposeOfPeace.ProposeType.AccuireProvince));
        negotiation.CheckPeacePropose();
        UiPeaceNegotiationWindow window = UnityUiRoot.Instance.PeaceNegotiationWindow;
        // Shown on a day when no other window (an event) is open.
        while (!window.IsWindowVisible)
        {
            WarTests.AnswerEvents();
            WarTests.RunDaysUntil(() => window.IsWindowVisible || UnityUiRoot.Instance.EventWindow.IsWindowVisible, "AI proposition shown");
        }
        Assert.Same(negotiation, window.CurrentNegotiation);
        return window;
    }

    [Fact]
    public void PlayersPropositionTakesAProvinceChosenOnTheMapAndWaitsOutItsCooldownAfterARefusal()
    {
        GlobalManager gm = WarTests.StartAlpha();
        GlobalPlayer beta = WarTests.Country(gm, "BETA");
        War war = WarWonHalfway(gm);
        PlayerProvince coast = beta.GetProvince("P_COAST");

        WarTests.OpenCircleMenuOn(gm, beta);
        UnityEngine.Object.FindObjectOfType<UiCirclePeaceNegotiation>().ButtonAction();
        UiPeaceNegotiationWindow window = UnityUiRoot.Instance.PeaceNegotiationWindow;
        Assert.True(window.IsWindowVisible);
        window.SelectCategory((int)PeaceNegotiation.PeacePropoposeCategory.ProposePeace);
        window.ToggleTerm(Term(ProposeOfPeace.ProposeType.AccuireProvince));
        UiPeaceNegotiationProvinceMenu menu = UnityUiRoot.Instance.PeaceNegotiationProvinceMenu;
        Assert.True(menu.IsWindowVisible);
        // BETA's capital cannot be taken; the coast (not in ALPHA's core: 4 points x 5) can.
        gm.camSelector.SelectProvince(beta.GetProvince("P_SOUTH").InstanceOnMap);
        gm.camSelector.SelectProvince(coast.InstanceOnMap);
        PeaceNegotiation negotiation = window.CurrentNegotiation;
        Assert.Equal(new[] { coast }, negotiation.ProvinceToTake);
        Assert.Equal(20f, negotiation.NeededWarScoreToPeace);
        menu.ClickDone();
        Assert.True(window.IsWindowVisible);
        // BETA's AI refuses at once (no province given while its theatre is fought); the player is told.
        window.Propose();
        PlayerLoopRunner.RunFrames(3);
        Assert.Equal("Your proposition was refused.", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);
        UnityUiRoot.Instance.PopupWindow.ClickOk();
        Assert.Same(beta, coast.Owner);

        // During the cooldown the circle button is disabled and the window sends nothing.
        WarTests.OpenCircleMenuOn(gm, beta);
        Assert.False(UnityEngine.Object.FindObjectOfType<UiCirclePeaceNegotiation>().IsEnabled);
        gm.war.TryEndWar(war, gm.Player);
        window.Propose();
        Assert.Equal(PeaceNegotiation.ProposeState.Idle, negotiation.DecisionState);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void AcceptedSurrenderGivesTheProvinceAndEndsTheWarWithAPeaceTreaty()
    {
        GlobalManager gm = WarTests.StartAlpha();
        GlobalPlayer alpha = gm.Player;
        GlobalPlayer beta = WarTests.Country(gm, "BETA");
        War war = WarWonHalfway(gm);
        PlayerProvince coast = beta.GetProvince("P_COAST");
        int warmonger = alpha.BadBoy.ParameterValue;

        BetaProposes(gm, war, PeaceNegotiation.PeacePropoposeCategory.ProposeSurrender, coast).AcceptProposition();
        PlayerLoopRunner.RunFrames(3);

        Assert.Same(alpha, coast.Owner);
        Assert.Contains(coast, alpha.Provinces);
        Assert.DoesNotContain(coast, beta.Provinces);
        Assert.Empty(alpha.RunningWars);
        Assert.Null(gm.war.CountriesIsInWar(alpha, beta));
        Assert.NotNull(gm.war.peaceHandler.GetPeaceBetween(alpha, beta, PeaceHandler.EPeaceType.AFTER_WAR));
        // Taking a province outside the own core: 7 warmonger.
        Assert.Equal(warmonger + 7, alpha.BadBoy.ParameterValue);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void WhitePeaceAwardsHalfTheWarScore()
    {
        GlobalManager gm = WarTests.StartAlpha();
        GlobalPlayer alpha = gm.Player;
        War war = WarWonHalfway(gm);
        int score = alpha.ScorePoints.ParameterValue;

        BetaProposes(gm, war, PeaceNegotiation.PeacePropoposeCategory.WhitePeace, null).AcceptProposition();

        // ALPHA's war score 50 at the shipped 0.5.
        Assert.Equal(score + 25, alpha.ScorePoints.ParameterValue);
        Assert.Empty(alpha.RunningWars);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }
}
