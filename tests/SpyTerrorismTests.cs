/*
 * Drives a full game through its UI and player loop to check spy operations and the scenario's
 * terrorism chain. Each test opens the main menu, starts a new game as ALPHA, then clicks buttons,
 * confirms windows and runs frames until a condition holds. The spy tests pin the fail chance
 * through the player's custom settings so the outcome is fixed. They then compare money, income,
 * warmonger score and relations taken before and after. The terrorism tests share TerroristsFound,
 * which leans on WaitForTerrorEvent to answer unrelated events until the wanted one appears.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Spy operations started from the circle menu, and the scenario's terrorism: trigger, terrorists
// found, their attack, and the player's strike.
public class SpyTerrorismTests : IDisposable
{
    /// <summary>
    /// xUnit creates one instance per test, so the reset here and in Dispose brackets every test
    /// with fresh PlayerLoopRunner state, keeping one test's frames from leaking into the next.
    /// </summary>
    public SpyTerrorismTests()
    {
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// Dispose runs after each test whether it passed or failed, so a failed assertion still leaves
    /// the runner reset.
    /// </summary>
    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    /// <summary>Opens the circle menu on Beta's capital and returns the button of the operation.</summary>
    static UiCircleStartSpyOperation SpyButtonOnBeta(GlobalManager gm, Program.ProgramType type = Program.ProgramType.spyCreateDissent)
    {
        // The circle menu acts on the selected province, so Beta's capital is selected first to
        // make Beta's operations the ones offered.
        gm.camSelector.SelectProvince(gm.Countries.GetPlayerFromCountryId("BETA").CapialProvince);
        UnityUiRoot.Instance.TryShowCircularMenu(true);
        // The buttons are searched only after two frames have run, giving the menu time to create
        // them.
        PlayerLoopRunner.RunFrames(2);
        // Single throws if no button, or more than one button, has the requested type, so a
        // missing or duplicated operation fails the test here.
        return UnityEngine.Object.FindObjectsOfType<UiCircleStartSpyOperation>().Single(b => b.CurrSpy.Type == type);
    }

    [Fact]
    public void SpyOperationFromTheCircleMenuSucceedsAndItsEffectStandsUntilItsEnd()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = gm.Countries.GetPlayerFromCountryId("BETA");
        // A scenario setting that makes this operation sure (fail chance 30 - 100).
        player.CustomSettings.ChanceToSpyOperationFail = new IntPropertyWithTarget { TargetId = "SPY_CREATE_DISSENT", Value = -100 };
        // Money and Beta's monthly income are captured first, so the later asserts measure the
        // changes: a cost of 20 and an income cut of 10.
        int money = player.Economy.Money.ParameterValue;
        int betaIncome = beta.Economy.Money.IterativeAddedMoneyPerMonth;

        UiCircleStartSpyOperation spy = SpyButtonOnBeta(gm);
        Assert.True(spy.IsEnabled, GamePlayer.Errors());
        // The label shows the success chance, and it stays within 0..100: a fail chance of 30 -
        // 100 = -70 still reads 100%.
        Assert.Equal("100%", spy.GetComponentsInChildren<Text>(true).First(t => t.name == "Chance").text);
        // The button opens the program window; the money is checked only after Confirm.
        spy.ButtonAction();
        Assert.True(UnityUiRoot.Instance.ProgramWindow.IsWindowVisible);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        Assert.Equal(money - 20, player.Economy.Money.ParameterValue);

        // The running program is looked up by type and target, giving a handle whose state can be
        // polled as days pass.
        ProgramInProcess process = player.Programs.GetRunningProgram(Program.ProgramType.spyCreateDissent, beta);
        UiTimeControlView.Instance.FastTime();
        // Fast speed lets the operation's days pass in few frames; the state turning Active is
        // when its effect is in place.
        GamePlayer.RunUntil(() => process.State == Program.ProgramState.Active, "operation done");
        Assert.False(process.WasFail);
        // Create dissent lowers the target's monthly income by 10, for example from 50 to 40.
        Assert.Equal(betaIncome - 10, beta.Economy.Money.IterativeAddedMoneyPerMonth);
        Assert.Equal("Spy operation succeeded", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Title);
        Assert.Equal("Create dissent succeeded in Beta. ", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);

        // At the end of its duration the effect goes.
        GamePlayer.RunUntil(() => process.State != Program.ProgramState.Active, "operation ended");
        // Returning to the captured income shows the effect is taken back when the operation
        // leaves Active.
        Assert.Equal(betaIncome, beta.Economy.Money.IterativeAddedMoneyPerMonth);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void FailedSpyOperationRaisesWarmongerAndSpoilsRelationsWithoutItsEffect()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = gm.Countries.GetPlayerFromCountryId("BETA");
        // A fail chance of 30 + 100 = 130 is shown as 0%, so this operation surely fails.
        player.CustomSettings.ChanceToSpyOperationFail = new IntPropertyWithTarget { TargetId = "SPY_CREATE_DISSENT", Value = 100 };
        // BadBoy is the warmonger score that a failure raises by 5. It and the relation modifier
        // with all countries are captured to measure the penalties.
        int badBoy = player.BadBoy.ParameterValue;
        float relationWithAll = player.RelationModificators.RelationModifierWithAll;
        int betaIncome = beta.Economy.Money.IterativeAddedMoneyPerMonth;

        UiCircleStartSpyOperation spy = SpyButtonOnBeta(gm);
        Assert.Equal("0%", spy.GetComponentsInChildren<Text>(true).First(t => t.name == "Chance").text);
        spy.ButtonAction();
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        ProgramInProcess process = player.Programs.GetRunningProgram(Program.ProgramType.spyCreateDissent, beta);
        UiTimeControlView.Instance.FastTime();
        // The wait is on WasFail, since this test needs only the failure to be known, not a later
        // state.
        GamePlayer.RunUntil(() => process.WasFail, "operation failed");

        Assert.Equal(badBoy + 5, player.BadBoy.ParameterValue);
        // A failure starts a second program, afterSpyFailRelation, against the same target. The
        // relation penalty of 10 is checked only once that program turns Active.
        ProgramInProcess caught = player.Programs.GetRunningProgram(Program.ProgramType.afterSpyFailRelation, beta);
        GamePlayer.RunUntil(() => caught.State == Program.ProgramState.Active, "relation penalty");
        Assert.Equal(relationWithAll - 10, player.RelationModificators.RelationModifierWithAll);
        // Beta's income is unchanged: the failed operation brings the penalties but not the
        // dissent effect.
        Assert.Equal(betaIncome, beta.Economy.Money.IterativeAddedMoneyPerMonth);
        Assert.Equal("Spy operation failed", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Title);
        Assert.Equal("Our spies were caught in Beta during Create dissent.", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void MakeCoreOperationAsksForAProvinceOnTheMapAndClaimsIt()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = gm.Countries.GetPlayerFromCountryId("BETA");
        // TargetId picks the operation the setting applies to, here the make-core operation rather
        // than create dissent.
        player.CustomSettings.ChanceToSpyOperationFail = new IntPropertyWithTarget { TargetId = "SPY_MAKE_CORE_PROVINCE", Value = -100 };

        UiCircleStartSpyOperation spy = SpyButtonOnBeta(gm, Program.ProgramType.spyMakeCoreProvince);
        Assert.True(spy.IsEnabled, GamePlayer.Errors());
        spy.ButtonAction();
        // Make core needs a province first, so the button opens the province chooser instead of
        // the program window, and the timer is paused while the player picks.
        UiChooseCountriesConfirm choose = UnityUiRoot.Instance.ChooseCountriesConfirm;
        Assert.True(choose.IsWindowVisible);
        Assert.True(gm.timer.IsPaused);

        // Beta's coast borders Alpha's hills: picked on the map and confirmed, the operation's window opens.
        ProvinceOnMap coast = beta.ProvincesOnMap.Single(p => p.PlayerProv.Prov.id == "P_COAST");
        // Selecting a province while the chooser is open fills its Province label, read back next
        // as Coast.
        gm.camSelector.SelectProvince(coast);
        Assert.Equal("Coast", choose.GetComponentsInChildren<Text>(true).First(t => t.name == "Province").text);
        choose.ConfirmProvinceAction();
        Assert.False(choose.IsWindowVisible);
        Assert.True(UnityUiRoot.Instance.ProgramWindow.IsWindowVisible);
        UnityUiRoot.Instance.ProgramWindow.Confirm();

        ProgramInProcess process = player.Programs.GetRunningProgram(Program.ProgramType.spyMakeCoreProvince, beta);
        UiTimeControlView.Instance.FastTime();
        // Inplementing is the phase while the operation runs. Leaving it in any direction ends the
        // wait, and WasFail then tells how it ended.
        GamePlayer.RunUntil(() => process.State != Program.ProgramState.Inplementing, "operation done");
        Assert.False(process.WasFail);
        // Only the picked province becomes a core; P_SOUTH is checked to show no other province
        // was added.
        Assert.True(player.Country.ProvinceInCountryCore("P_COAST"));
        Assert.False(player.Country.ProvinceInCountryCore("P_SOUTH"));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>Runs the calendar, answering other events with their first option, until the event
    /// titled so shows; returns its window.</summary>
    static UiEventWindow WaitForTerrorEvent(string title)
    {
        UiEventWindow window = UnityUiRoot.Instance.EventWindow;
        // On each frame where another event shows, its first active option is chosen to clear the
        // window so the calendar keeps moving. After 4000 frames the assertion fails with the
        // collected errors.
        Assert.True(PlayerLoopRunner.RunUntil(() =>
        {
            if (!window.IsWindowVisible) return false;
            if (window.eventTitle.text == title) return true;
            // Only options whose objects are active are considered, matching what the window
            // shows; First throws if none is active.
            window.GetComponentsInChildren<UiEventOption>().First(o => o.gameObject.activeSelf).SelectOption();
            return false;
        }, 4000), "event " + title + "\n" + GamePlayer.Errors());
        return window;
    }

    /// <summary>From a new game: the war on terror accepted, then the first terrorists found.</summary>
    static TerroristsFoundNotification TerroristsFound(GlobalManager gm)
    {
        // Fast speed brings the dated events within WaitForTerrorEvent's frame budget.
        UiTimeControlView.Instance.FastTime();
        // An event's option applies on the next day.
        GamePlayer.ChooseOption(WaitForTerrorEvent("War on terror"), 0);
        // Single requires exactly one terrorism manager. The wait lasts until the accepted option
        // has taken effect and terror is running.
        GamePlayer.RunUntil(() => gm.terrorism.Single().TerrorIsRunning, "war on terror");
        // Starting terror also posts a side notification of the trigger type.
        Assert.Contains(gm.notificationCenter.SideNotifications, n => n is TerrorTriggerNotification);

        UiEventWindow found = WaitForTerrorEvent("Terrorists found");
        // The province name follows this fixed prefix; the test does not fix which province it is.
        Assert.StartsWith("Terrorists are preparing an attack in ", found.text.text);
        GamePlayer.ChooseOption(found, 0);
        // Answering the found event leads to a TerroristsFoundNotification, which is returned for
        // the tests to inspect or click.
        GamePlayer.RunUntil(() => gm.notificationCenter.SideNotifications.OfType<TerroristsFoundNotification>().Any(), "preparation");
        return gm.notificationCenter.SideNotifications.OfType<TerroristsFoundNotification>().Single();
    }

    [Fact]
    public void TerrorismPreparationTriggersAnAttackAndItsNotificationExpires()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer player = gm.Player;
        // The income is captured before the attack, whose effect is an income cut of 10.
        int income = player.Economy.Money.IterativeAddedMoneyPerMonth;

        TerroristsFoundNotification notification = TerroristsFound(gm);
        TerrorismManager.TerrorismPreparation preparation = notification.CurrentPreparation;
        // The notification holds the very preparation object the manager stores under its province
        // key, so both read one state.
        Assert.Same(preparation, gm.terrorism.Single().RunningTerrorismPreparation[preparation.Province]);
        // The preparation lies in one of the player's own provinces.
        Assert.Equal(player, preparation.Province.Owner);

        // Ten days later (10% a day) the unanswered preparation strikes.
        GamePlayer.ChooseOption(WaitForTerrorEvent("Terrorist attack"), 0);
        // Once the attack event shows, the preparation is gone from the manager's map and its
        // notification reports expired.
        Assert.False(gm.terrorism.Single().RunningTerrorismPreparation.ContainsKey(preparation.Province));
        Assert.True(notification.HasExpired);
        // The income cut lands after the event, so the test waits for it instead of asserting at
        // once.
        GamePlayer.RunUntil(() => player.Economy.Money.IterativeAddedMoneyPerMonth == income - 10, "attack's effect");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void TheFoundNotificationAsksToStrikeAndADeclinedStrikeLeavesThePreparation()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        TerroristsFoundNotification notification = TerroristsFound(gm);
        PlayerProvince province = notification.CurrentPreparation.Province;

        // ExecuteAction stands for clicking the notification; it asks through a War popup before
        // starting anything.
        notification.ExecuteAction();
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        Assert.True(popup.IsWindowVisible);
        Assert.Equal("War", popup.CurrentPopup.Title);
        Assert.Equal("Strike the terrorists in " + province.Prov.interialName + "?", popup.CurrentPopup.Description);
        popup.ClickNo();

        // Declining changes nothing: the preparation is not confirmed, there is no war, and after
        // some frames the preparation is still registered and its notification has not expired.
        Assert.False(notification.CurrentPreparation.Confirmed);
        Assert.Empty(gm.Player.RunningWars);
        PlayerLoopRunner.RunFrames(5);
        Assert.False(notification.HasExpired);
        Assert.Same(notification.CurrentPreparation, gm.terrorism.Single().RunningTerrorismPreparation[province]);

        // Asked again and confirmed: a war on the terrorists, who hold the province.
        notification.ExecuteAction();
        popup.ClickYes();
        PlayerLoopRunner.RunFrames(5);
        // This check comes before the war asserts, so an exception thrown while starting the war
        // shows up with the collected errors.
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
        Assert.True(notification.CurrentPreparation.Confirmed);
        War war = Assert.Single(gm.Player.RunningWars);
        Assert.True(war.IsTerrorWar);
        // The defenders' leader is a temporary player created for the terrorists, and its country
        // is named after the province.
        Assert.True(war.DefendersLider.IsTemporaryPlayer);
        Assert.Equal("Terrorists from " + province.Prov.interialName, war.DefendersLider.Country.interialName);
        // The province's owner is still the player while the terror war runs.
        Assert.Same(gm.Player, province.Owner);
    }
}
