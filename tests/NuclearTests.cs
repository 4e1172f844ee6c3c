/*
 * Plays the nuclear side of a started game. StartNuclear unlocks the player's nuclear weapons
 * project at once. Tests then order warheads through UiNuclearWindow, advance the calendar with
 * RunDays and read the results from the player's NuclearPotential, the window labels and the side
 * notification bar. The environment tests write AddEnvironmentDamage and check that the
 * environment state and every country's HDI modifier follow. The war tests use WarTests to open a
 * theatre against BETA; FireAttack prepares the single listed attack, waits for it to fire and
 * opens its result window from the popup notification.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Nuclear arms from a started game: unlocked by their project, warheads built and cancelled through
// the nuclear window and its side icon; the environment damaged by attacks.
public class NuclearTests : IDisposable
{
    public NuclearTests()
    {
        // Each test starts from a reset loop, because each one ends by asserting that no frame
        // threw.
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// The window is looked up on every use because loading a save replaces UnityUiRoot.Instance,
    /// and a cached window would belong to the old root.
    /// </summary>
    static UiNuclearWindow Window { get { return UnityUiRoot.Instance.NuclearWindow; } }

    /// <summary>
    /// Days are counted from the current day. For example, called on day 100 with 5, it runs fast
    /// until the timer reads 105 or more, then pauses.
    /// </summary>
    static void RunDays(int days)
    {
        Timer timer = GlobalManager.Instance.timer;
        UiTimeControlView.Instance.FastTime();
        int end = timer.GetCurentTime() + days;
        GamePlayer.RunUntil(() => timer.GetCurentTime() >= end, days + " days");
        UiTimeControlView.Instance.PauseTime();
    }

    /// <summary>A started game where the player's nuclear weapons project runs.</summary>
    static GlobalManager StartNuclear(string countryId = "ALPHA")
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame(countryId);
        UiTimeControlView.Instance.PauseTime();
        Assert.False(gm.Player.NuclearPotential.IsNuclearPotentialActive);
        // The project is unlocked directly instead of researched, which makes the potential active
        // at once; Errors() supplies the failure message.
        gm.Player.Programs.UnlockProjectOnStart("NUCLEAR_WEAPONS");
        Assert.True(gm.Player.NuclearPotential.IsNuclearPotentialActive, GamePlayer.Errors());
        // Five frames let the UI follow the unlock before the tests open the window.
        PlayerLoopRunner.RunFrames(5);
        return gm;
    }

    /// <summary>
    /// Returns null when no warhead-building icon is shown, which the tests use to confirm the
    /// build task has ended.
    /// </summary>
    static UiSideNotificationIcon WarheadIcon()
    {
        return UnityEngine.Object.FindObjectsOfType<UiSideNotificationIcon>()
            .FirstOrDefault(i => i.CurrentNotification.NotificationIconType == IconNotificationType.WARHEAD_BUILDING);
    }

    [Fact]
    public void WarheadsOrderedInTheWindowAreBuiltOverTheirDays()
    {
        GlobalManager gm = StartNuclear();
        NuclearWarheadsManager manager = gm.WarheadsManager;
        Window.Show();
        // AddAmount raises the order from the default of one to two, so the cost label shows twice
        // the per-warhead price.
        Window.AddAmount();
        PlayerLoopRunner.RunFrames(2);
        Assert.Equal((2 * manager.MoneyToBuildWarhead).ToString(), Window.costLabel.text);
        int money = gm.Player.Economy.Money.ParameterValue;

        // Building charges the money at once and books resources for both warheads. None exist
        // yet, so the label stays 0 while the side icon shows the task.
        Window.BuildWarheads();
        PlayerLoopRunner.RunFrames(3);
        Assert.Equal(money - 2 * manager.MoneyToBuildWarhead, gm.Player.Economy.Money.ParameterValue);
        Assert.Equal(2 * manager.ResourcesPerWarhead, gm.Player.NuclearPotential.WarheadsResourcesCost);
        Assert.NotNull(WarheadIcon());
        Assert.Equal("0", Window.warheadsLabel.text);

        // The run lasts one day past the build time so the finishing day has passed. Afterwards
        // both warheads exist, the icon is gone and maintenance is counted for each warhead.
        RunDays(manager.TimeToBuildWarhead + 1);
        PlayerLoopRunner.RunFrames(3);
        Assert.Equal(2, gm.Player.NuclearPotential.WarheadsNumber);
        Assert.Equal("2", Window.warheadsLabel.text);
        Assert.Null(WarheadIcon());
        Assert.Equal(2 * manager.MoneyMaintenancePerWarhead, gm.Player.NuclearPotential.WarheadsMaintenanceCost);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void WarheadIconCancelsTheTaskAfterConfirmation()
    {
        GlobalManager gm = StartNuclear();
        Window.Show();
        // This orders the default of one warhead.
        Window.BuildWarheads();
        PlayerLoopRunner.RunFrames(3);
        // Clicking the icon asks for confirmation before cancelling; after ClickYes one day runs
        // before the task, its booked resources and its icon are checked.
        WarheadIcon().NotificationAction();
        PlayerLoopRunner.RunFrames(2);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        Assert.True(popup.IsWindowVisible);
        popup.ClickYes();
        RunDays(1);
        PlayerLoopRunner.RunFrames(3);
        Assert.Empty(gm.Player.NuclearPotential.BuildingTasks);
        Assert.Equal(0, gm.Player.NuclearPotential.WarheadsResourcesCost);
        Assert.Equal(0, gm.Player.NuclearPotential.WarheadsNumber);
        Assert.Null(WarheadIcon());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void WithoutTheProjectNoWarheadsAreBuilt()
    {
        GamePlayer.OpenMainMenu();
        // The project is not unlocked in this game.
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        UiTimeControlView.Instance.PauseTime();
        int money = gm.Player.Economy.Money.ParameterValue;
        Window.Show();
        PlayerLoopRunner.RunFrames(2);
        // The button is not interactable, and calling BuildWarheads directly neither starts a task
        // nor charges money.
        Assert.False(Window.buildButton.interactable);
        Window.BuildWarheads();
        Assert.Empty(gm.Player.NuclearPotential.BuildingTasks);
        Assert.Equal(money, gm.Player.Economy.Money.ParameterValue);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void EnvironmentDamageMovesItToTheDamagedStateForEveryCountryAndBack()
    {
        GlobalManager gm = StartNuclear();
        EnvironmentManager environment = gm.CurrentEnvironment;
        // The game starts in the clean state.
        Assert.Equal("ENV_CLEAN", environment.CurrentState.name);
        int hdiMod = gm.Player.Economy.HDI.HdiLevelMod;

        // Damage of 10 moves the state to damaged, which lowers every country's HDI level modifier
        // by 5.
        gm.Player.NuclearPotential.AddEnvironmentDamage = 10;
        Assert.Equal("ENV_DAMAGED", environment.CurrentState.name);
        Assert.All(gm.Countries.Gplayers, p => Assert.Equal(hdiMod - 5, p.Economy.HDI.HdiLevelMod));
        // The damage notification shows once a day has run.
        RunDays(1);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<UiSideNotificationIcon>(),
            i => i.CurrentNotification.NotificationIconType == IconNotificationType.ENVIROMENT_NUKE_DAMAGE);

        // Damage within the same state applies nothing twice; the saved state keeps the damage.
        gm.Player.NuclearPotential.AddEnvironmentDamage = 1;
        Assert.Equal(hdiMod - 5, gm.Player.Economy.HDI.HdiLevelMod);
        // AddEnvironmentDamage adds to the running total, so 10 plus 1 is saved as 11.
        Assert.Equal(11, environment.GetManagerSaveState().EnvironmentDamage);

        // Setting the damage back to 0 returns the state to clean and restores the original
        // modifier.
        environment.CurrentEnvironmentDamage = 0;
        Assert.Equal("ENV_CLEAN", environment.CurrentState.name);
        Assert.Equal(hdiMod, gm.Player.Economy.HDI.HdiLevelMod);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SavedGameKeepsWarheadsAndTheDamagedEnvironment()
    {
        // Old saves are deleted first, so the lookup by the default name below finds only this
        // game's save.
        string saves = System.IO.Path.Combine(Scenes.DataPath, "Saves");
        if (System.IO.Directory.Exists(saves)) System.IO.Directory.Delete(saves, true);
        GlobalManager gm = StartNuclear();
        int hdiMod = gm.Player.Economy.HDI.HdiLevelMod;
        Window.Show();
        // One warhead is finished before the second order starts, so the save holds one warhead
        // and one building task.
        Window.BuildWarheads();
        RunDays(gm.WarheadsManager.TimeToBuildWarhead + 1);
        Window.BuildWarheads();
        gm.Player.NuclearPotential.AddEnvironmentDamage = 10;
        PlayerLoopRunner.RunFrames(3);

        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        UiSaveWindow saveWindow = UnityUiRoot.Instance.SaveWindow;
        string name = saveWindow.GetComponentInChildren<UnityEngine.UI.InputField>(true).text;
        saveWindow.CreateNewSave();
        GamePlayer.RunUntil(() => !saveWindow.IsWindowVisible, "save written");
        // Clearing the damage after saving means a loaded value of 10 can only come from the save.
        gm.CurrentEnvironment.CurrentEnvironmentDamage = 0;

        UnityUiRoot before = UnityUiRoot.Instance;
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        saveWindow.GetComponentsInChildren<UiSaveEntry>(false).Single(r => r.CurrentSave.FileName == name).LoadSaveEntry();
        GamePlayer.RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance != before
            && gm.gameStage == GlobalManager.GameStage.actualyGame, "loaded game");

        // After loading, the saved damage of 10 brings back the damaged state and the HDI modifier
        // lowered by 5.
        Assert.Equal(10, gm.CurrentEnvironment.CurrentEnvironmentDamage);
        Assert.Equal("ENV_DAMAGED", gm.CurrentEnvironment.CurrentState.name);
        Assert.Equal(hdiMod - 5, gm.Player.Economy.HDI.HdiLevelMod);
        Assert.True(gm.Player.NuclearPotential.IsNuclearPotentialActive);
        Assert.Equal(1, gm.Player.NuclearPotential.WarheadsNumber);
        Assert.Single(gm.Player.NuclearPotential.BuildingTasks);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>A started game with the nuclear project, two warheads built, and a running theatre against BETA.</summary>
    static War WarWithWarheads(GlobalManager gm, bool buildWarheads)
    {
        // When buildWarheads is false the theatre opens with no warheads, which the refusal test
        // needs.
        if (buildWarheads)
        {
            Window.Show();
            Window.AddAmount();
            Window.BuildWarheads();
            // AddAmount makes two warheads, and the run passes the build time by one day.
            RunDays(gm.WarheadsManager.TimeToBuildWarhead + 1);
            Window.HideWindow();
        }
        War war = WarTests.StartTheatreAgainstBeta(gm);
        Window.Show();
        PlayerLoopRunner.RunFrames(2);
        return war;
    }

    /// <summary>Prepares the listed attack in the window, runs the calendar until it fires and opens
    /// the result window from its side icon.</summary>
    static UiNuclearAttackResultWindow FireAttack(PlayerNuclearPotential potential)
    {
        // The tests set up one theatre, so Single expects exactly one offered attack.
        NuclearAttackBase attack = Window.AttacksToShow.Single();
        Window.PrepareAttack(0);
        Assert.Same(attack, potential.CurrentNuclearAttackPreparation);
        // While an attack is prepared no other is available. The calendar then runs until the
        // preparation clears, which marks the firing.
        Assert.False(potential.IsNuclearAttackAvailableToUse());
        WarTests.RunDaysUntil(() => potential.CurrentNuclearAttackPreparation == null, "attack fired");
        PlayerLoopRunner.RunFrames(3);
        // Firing starts a cooldown.
        Assert.True(potential.CurrentAttackCooldown > 0);
        // The result window opens through the popup notification that carries a nuclear popup.
        UnityEngine.Object.FindObjectsOfType<UiSideNotificationIcon>()
            .Single(i => i.CurrentNotification is PopupNotification p && p.NuclearPopup != null).NotificationAction();
        PlayerLoopRunner.RunFrames(2);
        UiNuclearAttackResultWindow result = UnityUiRoot.Instance.NuclearAttackResultWindow;
        Assert.True(result.IsWindowVisible);
        return result;
    }

    [Fact]
    public void NuclearAttackInWarDamagesTheTargetAndTheEnvironmentAndRaisesWarmonger()
    {
        GlobalManager gm = StartNuclear();
        WarWithWarheads(gm, true);
        GlobalPlayer beta = WarTests.Country(gm, "BETA");
        // The one offered attack targets BETA.
        Assert.Equal(beta, Window.AttacksToShow.Single().TargetPlayer);
        int population = beta.Population.ParameterValue;
        int warmonger = gm.Player.BadBoy.ParameterValue;

        UiNuclearAttackResultWindow result = FireAttack(gm.Player.NuclearPotential);
        Assert.Equal(0, gm.Player.NuclearPotential.WarheadsNumber);
        // Both warheads are spent, BETA's population falls by more than 900 and warmonger rises by
        // 20.
        Assert.True(beta.Population.ParameterValue < population - 900, GamePlayer.Errors());
        Assert.Equal(warmonger + 20, gm.Player.BadBoy.ParameterValue);
        Assert.Equal("ENV_DAMAGED", gm.CurrentEnvironment.CurrentState.name);
        Assert.Equal("The warheads hit their target", result.resultLabel.text);
        Assert.Single(result.GetComponentsInChildren<UiEffectIcon>());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AttackStoppedByTheDefenceSpendsTheWarheadsAndDamagesOnlyTheEnvironment()
    {
        GlobalManager gm = StartNuclear();
        WarWithWarheads(gm, true);
        GlobalPlayer beta = WarTests.Country(gm, "BETA");
        // With BETA's defence modifier set to 1 the attack is stopped, as the result label
        // confirms. The warheads are still spent and the environment is still damaged.
        beta.NuclearPotential.DefenceProbabilityModifier = 1;
        int population = beta.Population.ParameterValue;

        UiNuclearAttackResultWindow result = FireAttack(gm.Player.NuclearPotential);
        Assert.Equal(0, gm.Player.NuclearPotential.WarheadsNumber);
        Assert.True(beta.Population.ParameterValue > population - 900);
        Assert.Equal("ENV_DAMAGED", gm.CurrentEnvironment.CurrentState.name);
        Assert.Equal("The warheads were stopped", result.resultLabel.text);
        // A stopped attack shows no effect icons.
        Assert.Empty(result.GetComponentsInChildren<UiEffectIcon>());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AttackWithoutEnoughWarheadsIsRefused()
    {
        GlobalManager gm = StartNuclear();
        WarWithWarheads(gm, false);
        Assert.Single(Window.AttacksToShow);
        // Without warheads the request is refused: no preparation is set and the label stays
        // empty.
        Window.PrepareAttack(0);
        Assert.Null(gm.Player.NuclearPotential.CurrentNuclearAttackPreparation);
        Assert.Equal(string.Empty, Window.preparationLabel.text);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
