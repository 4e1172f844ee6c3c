/*
 * Plays started games to check that relations match sums of their parts (base 50, shared
 * civilization and culture, block leadership, historic enmity, war and warmonger terms), that
 * effects and embargoes change relations and trade only after the daily or monthly updates, and
 * that the non-aggression pact follows its roll. Effects are set by assigning target-and-value
 * pairs built by To, then frames or days are run before reading. The pact tests seed
 * UnityEngine.Random so a roll's outcome repeats. The player loop is reset before and after each
 * test, and each test ends by checking that no exception was recorded.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Relations, trade and the non-aggression pact in a started game.
public class RelationsTests : IDisposable
{
    public RelationsTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalPlayer P(string id)
    {
        return GamePlayer.Country(id);
    }

    static GlobalManager StartAlpha()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        // Runs the new game at fast time, so the later RunFrames calls let days pass.
        UiTimeControlView.Instance.FastTime();
        return gm;
    }

    static FloatPropertyWithTarget To(string countryId, float value)
    {
        // Builds the target-and-value pair that effect properties such as AddPlayerRelation and
        // TradeEmbargoPlayer take: the target country id and the amount.
        return new FloatPropertyWithTarget { TargetId = countryId, Value = value };
    }

    [Fact]
    public void RelationsFollowCultureHistoryEffectsAndDailyUpdates()
    {
        GlobalManager gm = StartAlpha();
        RelationManager rel = gm.relations;
        // Sixty frames let the first daily updates set the relations before they are read.
        PlayerLoopRunner.RunFrames(60);

        // All share the civilization; Beta and Gamma the culture too, and the starting block led by Beta;
        // Alpha and Gamma are historic enemies.
        float alphaBeta = 50 + rel.sameCivilization;
        Assert.Equal(alphaBeta, rel.GetPlayerRelation(P("ALPHA"), P("BETA")));
        Assert.Equal(50 + rel.sameCivilization + rel.sameCulture + rel.joinLeaveBlockRelationsLeader, rel.GetPlayerRelation(P("GAMMA"), P("BETA")));
        Assert.Equal(50 + rel.sameCivilization + gm.Scenario.defaultHistoricEnemyRelation, rel.GetPlayerRelation(P("ALPHA"), P("GAMMA")));
        Assert.True(rel.GetRelationClass(P("ALPHA").ID, P("BETA").ID).IsConnectedByLand);

        // The tooltip of Beta's relation to the selected Gamma breaks it down.
        gm.camSelector.SelectProvince(P("GAMMA").CapialProvince);
        PlayerRelation tooltip = P("BETA").RelationModificators;
        tooltip.CalculateModificators();
        // Entries are indexed by the enum's int value; the Base entry is 50.
        Assert.Equal(rel.sameCulture, tooltip.StaticModificator[(int)PlayerRelation.RelationModificators.SameCulture].CurrentValue);
        Assert.Equal(50f, tooltip.StaticModificator[(int)PlayerRelation.RelationModificators.Base].CurrentValue);

        // Effects: a world-wide modifier of the human is taken in by the daily updates; a
        // relation change is kept, clamped at 100.
        float gammaBeta = rel.GetPlayerRelation(P("GAMMA"), P("BETA"));
        // The relation is still alphaBeta right after this set and only becomes alphaBeta - 20
        // after 120 frames, while GAMMA's relation to BETA stays as it was.
        P("BETA").RelationModificators.NgoRelationModifierWithAllToPlayer = -20;
        Assert.Equal(alphaBeta, rel.GetPlayerRelation(P("ALPHA"), P("BETA")));
        PlayerLoopRunner.RunFrames(120);
        Assert.Equal(alphaBeta - 20, rel.GetPlayerRelation(P("ALPHA"), P("BETA")));
        Assert.Equal(gammaBeta, rel.GetPlayerRelation(P("GAMMA"), P("BETA")));
        // Worked: from alphaBeta - 20, adding 10 gives alphaBeta - 10 at once, read in the
        // BETA-to-ALPHA order.
        P("ALPHA").RelationModificators.AddPlayerRelation = To("BETA", 10);
        Assert.Equal(alphaBeta - 10, rel.GetPlayerRelation(P("BETA"), P("ALPHA")));
        // Adding 500 would overshoot the maximum, so the result is clamped to MAX_RELATION.
        P("ALPHA").RelationModificators.AddPlayerRelation = To("BETA", 500);
        Assert.Equal(RelationManager.MAX_RELATION, rel.GetPlayerRelation(P("BETA"), P("ALPHA")));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void EmbargoLowersTradeUntilLifted()
    {
        GlobalManager gm = StartAlpha();
        // ExportEffiency holds ALPHA's trade: a total value and a share per partner country.
        PlayerTrade trade = P("ALPHA").Economy.ExportEffiency;
        float before = trade.ParameterValue;
        float betaShare = trade.GetTradeReltion(P("BETA")).TradeShareTotal;
        // BETA's share must be positive and part of the total, or an embargo could not lower it.
        Assert.True(betaShare > 0 && before >= betaShare, before + " " + betaShare);

        // A value of 1 sets an embargo on the target; -1 below lifts it.
        trade.TradeEmbargoPlayer = To("BETA", 1);
        // Bloc partners too: Gamma embargoes Beta.
        P("GAMMA").Economy.ExportEffiency.TradeEmbargoPlayer = To("BETA", 1);
        Assert.True(P("ALPHA").RelationModificators.HaveEmbargoWithCountry("BETA", 0, true));
        // Shares are read only after the month's last day plus 30 frames, so the month's update
        // has run.
        GamePlayer.RunUntil(() => gm.timer.CurrDayIsLastInTheMonth, "month end");
        PlayerLoopRunner.RunFrames(30);
        Assert.Equal(0f, trade.GetTradeReltion(P("BETA")).TradeShareTotal);
        Assert.Equal(0f, P("GAMMA").Economy.ExportEffiency.GetTradeReltion(P("BETA")).TradeShareTotal);
        Assert.True(trade.ParameterValue < before, trade.ParameterValue + " < " + before);
        // The efficiency string toward BETA begins with its 0% share.
        Assert.StartsWith("0% / ", trade.GetEffiencyToPlayerStr(P("BETA")));

        trade.TradeEmbargoPlayer = To("BETA", -1);
        Assert.False(P("ALPHA").RelationModificators.HaveEmbargoWithCountry("BETA", 0, true));
        GamePlayer.RunUntil(() => gm.timer.CurrDayIsLastInTheMonth, "next month end");
        PlayerLoopRunner.RunFrames(30);
        Assert.True(trade.GetTradeReltion(P("BETA")).TradeShareTotal > 0);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void PactSucceedsOrFailsByItsRoll()
    {
        GlobalManager gm = StartAlpha();
        RelationManager rel = gm.relations;
        // The probability is a percentage that must lie within 1 to 99, so both outcomes can
        // occur.
        float probability = rel.GetNonAggressionPactSuccessProbability(P("ALPHA"), P("BETA"));
        Assert.InRange(probability, 1f, 99f);
        bool sawSuccess = false, sawFailure = false;
        // Tries seeds 1 to 199 and stops once a success and a failure have both been seen.
        for (int seed = 1; seed < 200 && !(sawSuccess && sawFailure); seed++)
        {
            // Seeding twice with the same value makes the draw taken here equal to the check's
            // first draw over the same range.
            UnityEngine.Random.InitState(seed);
            float roll = UnityEngine.Random.Range(RelationManager.MIN_RELATION, RelationManager.MAX_RELATION);
            UnityEngine.Random.InitState(seed);
            bool success = rel.CheckNonAggressionPactForSuccess(P("ALPHA"), P("BETA"));
            // Success must equal roll <= probability, e.g. a roll of 40 against 55 succeeds and a
            // roll of 60 fails.
            Assert.Equal(roll <= probability, success);
            sawSuccess |= success;
            sawFailure |= !success;
        }
        Assert.True(sawSuccess && sawFailure);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void PactProgramSetsTheCooldownByItsOutcome()
    {
        GlobalManager gm = StartAlpha();
        RelationManager rel = gm.relations;
        // (the host's own Program class hides the game's here)
        var pact = gm.programs.Programs.Find(p => p.Type.ToString() == "nonAggressionPact");
        GlobalPlayer beta = P("BETA");
        // CanPact takes no country, so it reads the pact availability the relation manager keeps
        // for all countries.
        Assert.True(rel.CanPact());
        Assert.True(beta.Programs.CanImplementProgram(P("GAMMA"), pact));

        // What the program window's confirm does, here for a computer country (no popups).
        beta.Programs.ImplementProgram(pact, P("GAMMA"));
        ProgramInProcess process = beta.Programs.GetRunningProgram(pact.Pid, P("GAMMA"));
        // Days are counted on the game timer.
        int started = gm.timer.CurrTime;
        GamePlayer.RunUntil(() => !rel.CanPact(), "pact decided");
        int decided = gm.timer.CurrTime;
        // The decision comes no earlier than the implementation time after the start.
        Assert.True(decided >= started + pact.InplementationTime);
        // Worked: decided on day d, the next pact is open on d + CooldownWhenFailed after a lost
        // roll, otherwise on d + ColdownTime.
        Assert.Equal(decided + (process.WasFail ? pact.CooldownWhenFailed : pact.ColdownTime), rel.DayWhenPactWillBeAvailable);
        // Because the availability day is held on the relation manager, ALPHA cannot start a pact
        // with GAMMA either.
        Assert.False(P("ALPHA").Programs.CanImplementProgram(P("GAMMA"), pact));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void WonPactRollMakesThePactThatWarOnThatCountryBreaksAtAPrice()
    {
        GlobalManager gm = GamePlayer.StartPaused("ALPHA");
        GlobalPlayer alpha = P("ALPHA"), beta = P("BETA");
        UiDeclatrateWarWindow war = UnityUiRoot.Instance.DeclarateWarWindow;
        WarTests.OpenCircleMenuOn(gm, beta);
        UnityEngine.Object.FindObjectOfType<UiCircleDeclarateWar>().ButtonAction();
        // The declare-war window shows the warmonger cost as text; it is read before any pact, and
        // the window is closed without declaring.
        int warmonger = int.Parse(war.warmonger.text);
        war.HideWindow();

        // The program window shows the pact's chance, as its circle button does.
        WarTests.OpenCircleMenuOn(gm, beta);
        UiCircleNonAggressionPact button = UnityEngine.Object.FindObjectOfType<UiCircleNonAggressionPact>();
        // The circle button's probabilityLabel text must match the program window's chanceLabel.
        string chance = button.transform.Find("probabilityLabel").GetComponent<Text>().text;
        button.ButtonAction();
        UiProgramInplementWindow window = UnityUiRoot.Instance.ProgramWindow;
        Assert.Equal(chance, window.transform.Find("chanceLabel").GetComponent<Text>().text);
        window.Confirm();
        // This seed wins the roll (about half of them do).
        UnityEngine.Random.InitState(3);
        WarTests.RunDaysUntil(() => !gm.relations.CanPact(), "pact decided");

        // The pact holds: the circle menu no longer offers it, and a war on Beta costs the pact's
        // warmonger on top.
        Assert.False(alpha.Programs.GetRunningProgram(Program.ProgramType.nonAggressionPact, beta).WasFail);
        // A won roll leaves the running program with WasFail false and records a
        // NON_AGGRESSION_PACT peace between the two countries.
        Assert.NotNull(gm.war.peaceHandler.GetPeaceBetween(alpha, beta, PeaceHandler.EPeaceType.NON_AGGRESSION_PACT));
        // The pact's popup is closed before the circle menu opens again.
        UnityUiRoot.Instance.PopupWindow.ClickOk();
        WarTests.OpenCircleMenuOn(gm, beta);
        UiCircleDeclarateWar declare = UnityEngine.Object.FindObjectOfType<UiCircleDeclarateWar>();
        Assert.False(button.gameObject.activeSelf);
        declare.ButtonAction();
        // Worked: the warmonger read before the pact plus badBoyForWarAfterNonAggressionPact.
        Assert.Equal(warmonger + gm.war.badBoyForWarAfterNonAggressionPact, int.Parse(war.warmonger.text));
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void WarAndBlockRelationsAndTradeFollowTheRulesAfterDaysPass()
    {
        GlobalManager gm = GamePlayer.StartPaused("ALPHA");
        RelationManager rel = gm.relations;
        // Alpha declares war on Beta from the circle menu; Beta's bloc partner Gamma joins Beta's side.
        WarTests.OpenCircleMenuOn(gm, P("BETA"));
        UnityEngine.Object.FindObjectOfType<UiCircleDeclarateWar>().ButtonAction();
        UnityUiRoot.Instance.DeclarateWarWindow.DeclareWar();
        // Three frames let the declaration take hold.
        PlayerLoopRunner.RunFrames(3);
        Assert.NotNull(gm.war.CountriesIsInWar(P("ALPHA"), P("BETA")));
        // Running to the month's last day and then one day past it lets the month's relation and
        // trade updates run before reading.
        WarTests.RunDaysUntil(() => gm.timer.CurrDayIsLastInTheMonth, "month end");
        WarTests.RunDaysUntil(() => !gm.timer.CurrDayIsLastInTheMonth, "next day");

        // HightBadBoyMod is the warmonger term of the ALPHA-BETA relation, added to base,
        // civilization and war terms.
        float warmonger = rel.GetRelationClass(P("ALPHA").ID, P("BETA").ID).HightBadBoyMod;
        Assert.Equal(50 + rel.sameCivilization + rel.inWarRelation + warmonger, rel.GetPlayerRelation(P("ALPHA"), P("BETA")));
        // BETA-GAMMA: base, civilization, culture and block leader bonus, plus the bonus for
        // allies in war.
        Assert.Equal(50 + rel.sameCivilization + rel.sameCulture + rel.joinLeaveBlockRelationsLeader + rel.alianceInWarRelation,
            rel.GetPlayerRelation(P("BETA"), P("GAMMA")));
        PlayerTrade trade = P("ALPHA").Economy.ExportEffiency;
        // Trade with the enemy and with its bloc partner drops to zero, while the bloc's own trade
        // between BETA and GAMMA stays positive.
        Assert.Equal(0f, trade.GetTradeReltion(P("BETA")).TradeShareTotal);
        Assert.Equal(0f, trade.GetTradeReltion(P("GAMMA")).TradeShareTotal);
        Assert.True(P("BETA").Economy.ExportEffiency.GetTradeReltion(P("GAMMA")).TradeShareBlock > 0);
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void CriticalRelationsOfTwoComputerCountriesShowTheEvent()
    {
        // Playing BETA makes ALPHA and GAMMA both computer countries.
        GlobalManager gm = GamePlayer.StartPaused("BETA");
        RelationManager rel = gm.relations;
        // Alpha and Gamma, historic enemies, are at or below the critical limit.
        Assert.True(rel.GetPlayerRelation(P("ALPHA"), P("GAMMA")) <= 10);
        // Days pass (other events are answered) until the event on the critical pair shows.
        UiEventWindow window = UnityUiRoot.Instance.EventWindow;
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(() => window.IsWindowVisible, "an event");
        while (window.CurrEvent.id != "Critical relations event")
        {
            // An unrelated event is answered with its first active option once its button is
            // enabled, then the loop waits for the next event.
            UiEventOption other = window.GetComponentsInChildren<UiEventOption>().First(o => o.gameObject.activeSelf);
            GamePlayer.RunUntil(() => other.MainButton.enabled, "event option enabled");
            other.SelectOption();
            GamePlayer.RunUntil(() => window.IsWindowVisible, "critical relations event");
        }
        var options = window.GetComponentsInChildren<UiEventOption>().Where(o => o.gameObject.activeSelf).ToList();
        // The critical event offers two options, one per side, each named with the country's
        // interialName.
        Assert.Equal(2, options.Count);
        Assert.Equal("Support " + P("ALPHA").Country.interialName, options[0].optionText.text);
        Assert.Equal("Support " + P("GAMMA").Country.interialName, options[1].optionText.text);
        GamePlayer.RunUntil(() => options[1].MainButton.enabled, "option enabled");
        // Relations to BETA are read before choosing, to compare afterwards.
        float alphaBeta = rel.GetPlayerRelation(P("ALPHA"), P("BETA")), gammaBeta = rel.GetPlayerRelation(P("GAMMA"), P("BETA"));
        options[1].SelectOption();
        // A day later the supported Gamma stands better with all and embargoes Alpha, which stands worse.
        GamePlayer.RunUntil(() => P("GAMMA").Economy.ExportEffiency.HaveTradeEmbargo(P("ALPHA")), "option applied");
        // Worked: ALPHA's relation to BETA drops by 5 and GAMMA's rises by 5.
        Assert.Equal(new[] { alphaBeta - 5, gammaBeta + 5 }, new[] { rel.GetPlayerRelation(P("ALPHA"), P("BETA")), rel.GetPlayerRelation(P("GAMMA"), P("BETA")) });
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }
}
