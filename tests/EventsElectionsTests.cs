/*
 * Each test plays a started game through the GamePlayer helpers: it launches, starts as ALPHA,
 * answers the first-day event and then runs frames until a game state or window appears. FastTime
 * is called before each long wait so the game reaches delayed effects and monthly checks within
 * RunUntil's 600-frame limit. Option indexes passed to ChooseOption are positions in the event's
 * own option list, not in the window's children. Every test ends by asserting that the runner
 * recorded no exceptions, so a test can fail even when all the game state is right.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// World events and elections in a started game: the event window and its options, the option's
// effects applied after their delay and ended after their duration, the voting window.
public class EventsElectionsTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the runner is reset before every test and
    /// again in Dispose after it.
    /// </summary>
    public EventsElectionsTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    [Fact]
    public void FirstDayEventOptionStandsForItsDurationAndEnds()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer player = gm.Player;
        // WaitForEvent returns the shared event window only once it shows this event id, so the
        // asserts below read the first-day event's content.
        UiEventWindow window = GamePlayer.WaitForEvent("EV_NEW_GOVERNMENT");
        Assert.Equal("A new government", window.eventTitle.text);
        Assert.Equal(new[] { "Take the economy in hand", "Let the market decide" },
            window.GetComponentsInChildren<UiEventOption>().Where(o => o.gameObject.activeSelf).Select(o => o.optionText.text));

        // The other countries are its targets, each shown with its relation to the player.
        UiEventWindowCountryRelations[] relations = window.GetComponentsInChildren<UiEventWindowCountryRelations>();
        // The first Text of each relations row holds the country name and the second holds the
        // relation value.
        Assert.Equal(new[] { "Beta", "Gamma" }, relations.Select(r => r.GetComponentsInChildren<Text>()[0].text));
        // The relation is shown with "F0", a whole number rounded to nearest, so 37.6 appears as
        // "38".
        Assert.Equal(gm.relations.GetPlayerRelation(player, gm.Countries.GetPlayerFromCountryId("BETA")).ToString("F0"),
            relations[0].GetComponentsInChildren<Text>()[1].text);

        // The value is read before the option is chosen, so the later waits can detect a rise of
        // one and a return to this value.
        int control = player.EconomyControl.ParameterValue;
        GamePlayer.ChooseOption(window, 0);
        Assert.False(window.IsWindowVisible);
        UiTimeControlView.Instance.FastTime();

        // Option 0 raises economy control by one once its delay has passed; the time at that
        // moment is recorded as the start of its duration.
        GamePlayer.RunUntil(() => player.EconomyControl.ParameterValue == control + 1, "option applied");
        int applied = gm.timer.CurrTime;
        // The modifier is found by the event's title, not by its id.
        Assert.Contains(player.EconomyControl.DynamicModificator, m => m.EffectName == "A new government");
        GamePlayer.RunUntil(() => player.EconomyControl.ParameterValue == control, "option ended");
        // The effect ends exactly 10 timer units after it was applied; for example, applied at 12
        // means removed at 22.
        Assert.Equal(10, gm.timer.CurrTime - applied);
        Assert.DoesNotContain(player.EconomyControl.DynamicModificator, m => m.EffectName == "A new government");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ElectionMonthAppliesTheResultAndRevokingFiresTheEvent()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer player = gm.Player;
        // Option 1, "Let the market decide", leaves the player authoritarian, which is the system
        // whose voting window offers per-parameter revokes.
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_NEW_GOVERNMENT"), 1);
        Assert.Equal(PoliticSystem.Type.Autoritarism, player.CurrentPoliticalSystem);
        // The elections brought forward to the next month.
        player.MonthWhenWillBeVoting = gm.timer.GetCurentTimeInMonths() + 1;
        UiTimeControlView.Instance.FastTime();

        // A month before, the system's pre-election event, with the system parameters shown.
        UiEventWindow campaign = GamePlayer.WaitForEvent("EV_ELECTION_CAMPAIGN");
        // The parameter row reads current then target, for example "5 -> 4".
        Assert.Equal(player.EconomyControl.ParameterValueClamped + " -> " + player.EconomyControl.TargetValueClamped,
            campaign.GetComponentsInChildren<UiEventWindowSystemParameter>()[0].GetComponentInChildren<Text>().text);
        GamePlayer.ChooseOption(campaign, 0);
        UiTimeControlView.Instance.FastTime();

        UiVotingWindow voting = UnityUiRoot.Instance.VotingWindow;
        GamePlayer.RunUntil(() => voting.IsWindowVisible, "voting window");
        Assert.True(player.ShouldReactElections);
        Assert.Equal("Election results", voting.title.text);
        // Only active buttons count, because the window keeps spare buttons hidden.
        Button[] buttons = voting.GetComponentsInChildren<Button>().Where(b => b.gameObject.activeSelf).ToArray();
        // An authoritarian system may revoke one parameter, not the whole elections.
        Assert.Equal(new[] { "Accept the result", "Revoke the change of Economy control", "Revoke the change of personal control", "Revoke the change of militarism" },
            buttons.Select(b => b.GetComponentInChildren<Text>().text));

        // The values and the changes planned for the election are read before the click, because
        // accepting or revoking applies them.
        int economy = player.EconomyControl.ParameterValue;
        int control = player.Control.ParameterValue;
        int militarism = player.Militarism.ParameterValue;
        int controlChange = player.Control.GetParameterChangeInNextElection();
        int militarismChange = player.Militarism.GetParameterChangeInNextElection();
        // A non-zero change is needed here, or the control assert below could not tell applied
        // from revoked.
        Assert.NotEqual(0, controlChange);
        // Button 1 revokes economy control only. Economy control stays put while control and
        // militarism still move by their planned change.
        buttons[1].onClick.Invoke();

        Assert.False(voting.IsWindowVisible);
        Assert.False(player.ShouldReactElections);
        Assert.Equal(economy, player.EconomyControl.ParameterValue);
        Assert.Equal(control + controlChange, player.Control.ParameterValue);
        Assert.Equal(militarism + militarismChange, player.Militarism.ParameterValue);
        // The next election is scheduled votingFrequency months after the current month.
        Assert.Equal(gm.timer.GetCurentTimeInMonths() + player.PoliticSystem.votingFrequency, player.MonthWhenWillBeVoting);

        // Revoking raises this event for an authoritarian system; its option 0 costs 20 money, so
        // 100 becomes 80.
        UiEventWindow window = GamePlayer.WaitForEvent("EV_IGNORE_PARAMETER_AUTORITARISM");
        int money = player.Economy.Money.ParameterValue;
        GamePlayer.ChooseOption(window, 0);
        GamePlayer.RunUntil(() => player.Economy.Money.ParameterValue == money - 20, "revoke event applied");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AcceptedElectionsMoveAllControlsAndChangeTheSystem()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer player = gm.Player;
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_NEW_GOVERNMENT"), 1);
        player.MonthWhenWillBeVoting = gm.timer.GetCurentTimeInMonths() + 1;
        UiTimeControlView.Instance.FastTime();
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_ELECTION_CAMPAIGN"), 0);
        UiTimeControlView.Instance.FastTime();
        UiVotingWindow voting = UnityUiRoot.Instance.VotingWindow;
        GamePlayer.RunUntil(() => voting.IsWindowVisible, "voting window");

        // The current system object is kept to check that the change stores it as the previous
        // one.
        PoliticSystem before = player.PoliticSystem;
        // Button 0 accepts the whole result.
        voting.GetComponentsInChildren<Button>()[0].onClick.Invoke();

        // 5, 5 and 4 move toward the shipped targets of a low-developed country at peace with low
        // unemployment (economy and personal control 4, militarism 0), by at most 2 a vote.
        Assert.Equal(new[] { 4, 4, 2 }, new[] { player.EconomyControl.ParameterValue, player.Control.ParameterValue, player.Militarism.ParameterValue });
        // The mean of the controls fell below the authoritarian level: a democracy, voting every 48 months.
        Assert.Equal(PoliticSystem.Type.Democracy, player.CurrentPoliticalSystem);
        // Assert.Same checks reference identity: the old system object itself is kept, not a copy.
        Assert.Same(before, player.PreviousPoliticSystem);
        Assert.Equal(gm.timer.GetCurentTimeInMonths() + 48, player.MonthWhenWillBeVoting);
        // After acceptance no revoke event follows, so the event window stays hidden through 60
        // frames.
        PlayerLoopRunner.RunFrames(60);
        Assert.False(UnityUiRoot.Instance.EventWindow.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void MapDealShowsItsEventWithTheDealCountry()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_NEW_GOVERNMENT"), 1);
        UiTimeControlView.Instance.FastTime();
        // After the first event and some fast time, one deal is offered for each other country, in
        // country order.
        MapDealsManager deals = gm.events.MapDeals;
        GamePlayer.RunUntil(() => deals.Deals.Count == 2, "deals offered");
        Assert.Equal(new[] { "BETA", "GAMMA" }, deals.Deals.Select(d => d.Player.Country.id));

        // What clicking the deal's marker does.
        deals.Deals[1].Activate();
        // Activating the second deal opens the trade event with a single relations row, for that
        // deal's country.
        UiEventWindow window = GamePlayer.WaitForEvent("EV_DEAL_TRADE");
        Assert.Equal("Gamma", window.GetComponentsInChildren<UiEventWindowCountryRelations>().Single().GetComponentsInChildren<Text>()[0].text);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void DebugStarterTriggersAnEventOnlyWhenItsConditionHolds()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_NEW_GOVERNMENT"), 1);
        DebugEventStarterWindow starter = UnityUiRoot.Instance.DebugEventStarterWindow;
        starter.Show();
        // The starter's label lists event ids one per line.
        Assert.Contains("EV_EMPTY_TREASURY", starter.eventsLabel.text.Split('\n'));
        // With conditions checked, a triggered event fires only if its condition holds now.
        starter.useConditions.isOn = true;

        // With money above zero the empty-treasury condition fails, so 60 frames pass with no
        // window.
        starter.TriggerEvent("EV_EMPTY_TREASURY");
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(60);
        Assert.False(UnityUiRoot.Instance.EventWindow.IsWindowVisible);

        // Zero money makes the condition hold.
        gm.Player.Economy.Money.ParameterValue = 0;
        starter.TriggerEvent("EV_EMPTY_TREASURY");
        UiTimeControlView.Instance.FastTime();
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_EMPTY_TREASURY"), 0);
        // Option 0 takes a loan that brings the treasury from 0 to 50.
        GamePlayer.RunUntil(() => gm.Player.Economy.Money.ParameterValue == 50, "loan taken");

        // Without the conditions checked it fires as the effects and tasks trigger it.
        starter.useConditions.isOn = false;
        // The treasury now holds 50 and the condition fails, but with the check off the event
        // still fires.
        starter.TriggerEvent("EV_EMPTY_TREASURY");
        UiTimeControlView.Instance.FastTime();
        GamePlayer.WaitForEvent("EV_EMPTY_TREASURY");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
