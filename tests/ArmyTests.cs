using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The army of a started game: the army panel, recruiting and discarding units through the unit window,
// the recruitment queue, the army-size limit and demilitarisation, and the army's save data.
public class ArmyTests : IDisposable
{
    public ArmyTests()
    {
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// The mobile test switches Application.platform to Android; putting it back to WindowsPlayer
    /// here keeps that static setting from reaching the tests that follow.
    /// </summary>
    public void Dispose()
    {
        Application.platform = RuntimePlatform.WindowsPlayer;
        PlayerLoopRunner.Reset();
    }

    static GlobalPlayer StartAlpha()
    {
        return GamePlayer.StartPaused("ALPHA").Player;
    }

    /// <summary>
    /// Looks the unit definition up by id in the world data, so assertions use the definition the
    /// scenario loaded.
    /// </summary>
    static MilitaryUnit Unit(string id)
    {
        return GlobalManager.Instance.WorldData.GetUnit(id);
    }

    /// <summary>Opens the side menu's army tab (the window holding the army views) and lets it update.</summary>
    static UiBaseWindow ShowArmyPanel()
    {
        ImSideMenu.Instance.TeleportToElement("SIDE_ARMY");
        // Five frames let the tab's views refresh their labels before a test reads them.
        PlayerLoopRunner.RunFrames(5);
        // The panel is found through the unit list view it holds, taking the nearest UiBaseWindow
        // above that view.
        UiBaseWindow panel = UnityEngine.Object.FindObjectOfType<UiMilitaryUnitsView>().GetComponentInParent<UiBaseWindow>();
        Assert.True(panel.IsWindowVisible);
        return panel;
    }

    static string LabelOf<T>() where T : UiBasicView
    {
        // The true argument lets FindObjectOfType return a view on an inactive object too; the
        // army power label reads like "25 / limit".
        return UnityEngine.Object.FindObjectOfType<T>(true).Label.text;
    }

    /// <summary>Clicks the unit's icon on the army panel, which opens the unit window.</summary>
    static UiMilitaryUnitWindow ClickUnitIcon(string unitId)
    {
        // Matches the icon whose child texts include the unit's display name; Single fails the
        // test if no icon, or more than one, carries that name.
        UiMilitaryUnitIcon icon = UnityEngine.Object.FindObjectsOfType<UiMilitaryUnitIcon>(true)
            .Single(i => i.GetComponentsInChildren<Text>(true).Any(t => t.text == Unit(unitId).interialName));
        icon.ButtonAction();
        // Three frames give the click time to open and fill the unit window.
        PlayerLoopRunner.RunFrames(3);
        UiMilitaryUnitWindow window = UnityUiRoot.Instance.MilitaryUnitWindow;
        Assert.True(window.IsWindowVisible);
        return window;
    }

    static void RunDays(int days)
    {
        Timer timer = GlobalManager.Instance.timer;
        UiTimeControlView.Instance.FastTime();
        // The target day is fixed before running: current day 4 and days 10 give 14, and RunUntil
        // stops on the first frame where the timer has reached it.
        int end = timer.GetCurentTime() + days;
        GamePlayer.RunUntil(() => timer.GetCurentTime() >= end, days + " days");
        // Pausing again keeps the frames a test runs afterwards from moving the calendar, so the
        // next RunDays counts from an exact day.
        UiTimeControlView.Instance.PauseTime();
    }

    [Fact]
    public void BoughtUnitIsQueuedThenJoinsTheArmyAndUpkeepRises()
    {
        GlobalPlayer player = StartAlpha();
        ShowArmyPanel();
        // The scenario's starting army: 20 infantry and 5 tanks.
        Assert.Equal("25 / " + player.Army.ArmyPower.TotalPowerLimit, LabelOf<UiArmyPower>());
        // The cost label shows upkeep as a negative number: an upkeep of 12 reads "-12".
        int upkeep = player.Army.ArmyCosts.GetArmyUpkeepCost();
        Assert.True(upkeep > 0);
        Assert.Equal((-upkeep).ToString(), LabelOf<UiArmyCost>());
        int money = player.Economy.Money.ParameterValue;
        int ap = player.ActionPoints.ParameterValue;

        UiMilitaryUnitWindow window = ClickUnitIcon("TANKS");
        Assert.Equal("Tanks", window.unitName.text);
        Assert.Equal("Land", window.unitType.text);
        Assert.Equal("30", window.moneyCost.text);
        Assert.Equal("20", window.timeToImpl.text);
        // Tanks attack infantry with +2.
        Assert.Contains(window.GetComponentsInChildren<UiMilitaryUnitAttackMod>(), m => m.attackBonus.text == "2");
        // Buying takes the money and action points at once but only queues the unit.
        window.ClickBuy();
        PlayerLoopRunner.RunFrames(3);

        Assert.Equal(money - 30, player.Economy.Money.ParameterValue);
        Assert.Equal(ap - 2, player.ActionPoints.ParameterValue);
        Army.BuildUnitTask task = Assert.Single(player.Army.BuildTasks);
        // Still 5: a queued tank is not counted until its task finishes.
        Assert.Equal(5, player.Army.GetUnitNumber(Unit("TANKS")));
        // The recruitment list shows a row for the task.
        UiUnitBuildTasksView tasksView = UnityEngine.Object.FindObjectOfType<UiUnitBuildTasksView>(true);
        Assert.True(tasksView.gameObject.activeSelf);
        Assert.NotNull(tasksView.GetComponentInChildren<UiUnitBuildTaskProgressView>());

        // Half of the 20-day build: 10 days left and a progress stage of 10 / 20 = 0.5, compared
        // to three decimal places.
        RunDays(10);
        Assert.Equal(10, task.GetDayLeft());
        Assert.Equal(0.5f, task.GetProceessStage(), 3);
        RunDays(10);
        // The extra frames let the finished task hand its unit to the army and the views refresh.
        PlayerLoopRunner.RunFrames(3);

        Assert.True(task.IsFinished);
        Assert.Empty(player.Army.BuildTasks);
        Assert.Equal(6, player.Army.GetUnitNumber(Unit("TANKS")));
        Assert.Equal(6, player.Army.GetAvailableUnitsNumber(Unit("TANKS")));
        // Power counts units: 20 infantry plus 6 tanks give 26.
        Assert.Equal(26, player.Army.ArmyPower.ParameterValue);
        Assert.True(player.Army.ArmyCosts.GetArmyUpkeepCost() > upkeep);
        Assert.StartsWith("26 / ", LabelOf<UiArmyPower>());
        Assert.False(tasksView.gameObject.activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AUnitBoughtWhileAnotherOfItsTypeIsQueuedArrivesAfterItsFullTime()
    {
        GlobalPlayer player = StartAlpha();
        ShowArmyPanel();
        // The first tank is bought on day 0, the second on day 15 when the first has 5 of its 20
        // days left; the second takes no share of that progress and starts at the full 20.
        ClickUnitIcon("TANKS").ClickBuy();
        RunDays(15);
        ClickUnitIcon("TANKS").ClickBuy();
        PlayerLoopRunner.RunFrames(3);
        UiUnitBuildTasksView tasksView = UnityEngine.Object.FindObjectOfType<UiUnitBuildTasksView>(true);
        // Each recruit has its own row.
        Assert.Equal(new[] { "5 days left", "20 days left" }, tasksView.GetComponentsInChildren<UiUnitBuildTaskProgressView>().Select(DaysLeft));

        // Five days later the first tank has joined (6 tanks), and the second, bought 5 days ago,
        // has 15 days left in the only row still shown.
        RunDays(5);
        PlayerLoopRunner.RunFrames(3);
        Assert.Equal(6, player.Army.GetUnitNumber(Unit("TANKS")));
        Assert.Equal("15 days left", DaysLeft(tasksView.GetComponentInChildren<UiUnitBuildTaskProgressView>()));
        RunDays(15);
        Assert.Equal(7, player.Army.GetUnitNumber(Unit("TANKS")));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>
    /// The row keeps its days-left label in a non-public field named dayLeft, so its Text is read
    /// by reflection.
    /// </summary>
    static string DaysLeft(UiUnitBuildTaskProgressView row)
    {
        return ((Text)typeof(UiUnitBuildTaskProgressView).GetField("dayLeft", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(row)).text;
    }

    [Fact]
    public void DismissingAQueuedUnitFromItsRowRefundsItAfterThePopup()
    {
        GlobalPlayer player = StartAlpha();
        ShowArmyPanel();
        int money = player.Economy.Money.ParameterValue;
        int ap = player.ActionPoints.ParameterValue;
        ClickUnitIcon("TANKS").ClickBuy();
        PlayerLoopRunner.RunFrames(3);
        UiUnitBuildTasksView tasksView = UnityEngine.Object.FindObjectOfType<UiUnitBuildTasksView>(true);

        // Stopping from the row does not refund at once; it opens the program window, which shows
        // the refund before anything changes.
        tasksView.GetComponentInChildren<UiUnitBuildTaskProgressView>().StopBuildingUnit();
        UiProgramInplementWindow popup = UnityUiRoot.Instance.ProgramWindow;
        Assert.True(popup.IsWindowVisible);
        // The refund multiplier is unitBuildProgramDissmistRefundMultiply (1 unless set): the 30 paid back.
        float ratio = GlobalManager.Instance.programs.unitBuildProgramDissmistRefundMultiply;
        // The amount is truncated by the int cast: a ratio of 0.5 would make the label read 15.
        Assert.Equal(((int)(30 * ratio)).ToString(), popup.transform.Find("moneyLabel").GetComponent<Text>().text);
        popup.Confirm();
        PlayerLoopRunner.RunFrames(3);

        Assert.False(popup.IsWindowVisible);
        Assert.Empty(player.Army.BuildTasks);
        Assert.Equal(money - 30 + (int)(30 * ratio), player.Economy.Money.ParameterValue);
        // Action points come back by the same ratio and truncation: with 0.5, (int)(2 * 0.5) = 1
        // of the 2 spent.
        Assert.Equal(ap - 2 + (int)(2 * ratio), player.ActionPoints.ParameterValue);
        Assert.Equal(5, player.Army.GetUnitNumber(Unit("TANKS")));
        Assert.False(tasksView.gameObject.activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void OnMobileTheSideMenusArmyCategoryShowsTheArmy()
    {
        // Set before the game starts, so the game is created on the mobile platform; the side menu
        // is then driven through its tab and category buttons found by path.
        Application.platform = RuntimePlatform.Android;
        GlobalPlayer player = StartAlpha();
        Transform menu = ImSideMenu.Instance.transform;
        menu.Find("Tabs/ArmyTab").GetComponent<UiMobileSideTabButton>().Click();
        menu.Find("Window/ArmyCategories/Army").GetComponent<UiMobileSideCategoryButton>().Click();
        PlayerLoopRunner.RunFrames(5);

        Assert.True(menu.Find("Window/Contents/Army").GetComponent<UiBaseWindow>().IsWindowVisible);
        Assert.Equal("25 / " + player.Army.ArmyPower.TotalPowerLimit, LabelOf<UiArmyPower>());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void DiscardingDemobilisesOneUnitAndLowersUpkeep()
    {
        GlobalPlayer player = StartAlpha();
        ShowArmyPanel();
        int upkeep = player.Army.ArmyCosts.GetArmyUpkeepCost();

        // A discard removes one tank within a few frames, with no queue: 5 tanks become 4 and the
        // power 25 becomes 24.
        ClickUnitIcon("TANKS").ClickDiscard();
        PlayerLoopRunner.RunFrames(3);

        Assert.Equal(4, player.Army.GetUnitNumber(Unit("TANKS")));
        Assert.Equal(24, player.Army.ArmyPower.ParameterValue);
        Assert.True(player.Army.ArmyCosts.GetArmyUpkeepCost() < upkeep);
        Assert.StartsWith("24 / ", LabelOf<UiArmyPower>());

        // Units sent to a theatre are not at home and cannot be discarded.
        player.Army.TheatreTransfer(Unit("TANKS"), -4);
        // The four tanks moved out by the negative amount still count in the total, but none is
        // left at home for this discard to remove.
        ClickUnitIcon("TANKS").ClickDiscard();
        Assert.Equal(4, player.Army.GetUnitNumber(Unit("TANKS")));
        Assert.Equal(0, player.Army.GetAvailableUnitsNumber(Unit("TANKS")));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void BuyingWithoutMoneyOrBeyondTheLimitIsRefused()
    {
        GlobalPlayer player = StartAlpha();
        ShowArmyPanel();
        Army army = player.Army;

        // Five money is below what infantry costs in this test, so the buy must leave no task and
        // take no payment.
        player.Economy.Money.ParameterValue = 5;
        ClickUnitIcon("INFANTRY").ClickBuy();
        Assert.Empty(army.BuildTasks);
        Assert.Equal(5, player.Economy.Money.ParameterValue);

        player.Economy.Money.ParameterValue = 10000;
        player.ActionPoints.ParameterValue = 1000;
        // With money and action points plentiful, only the army limit bounds buying; room is the
        // free places under it, so a limit of 40 with power 25 gives 15.
        int room = army.ArmyPower.TotalPowerLimit - army.ArmyPower.ParameterValue;
        // Room must lie between 1 and 49 so the loop buys at least once and stays short.
        Assert.True(room > 0 && room < 50, "room in the army: " + room);
        for (int i = 0; i < room; i++)
        {
            ClickUnitIcon("INFANTRY").ClickBuy();
        }
        Assert.Equal(room, army.GetUnitNumberInBuild());

        // The window shows the buy button disabled, and a buy anyway is refused.
        UiMilitaryUnitWindow window = ClickUnitIcon("INFANTRY");
        PlayerLoopRunner.RunFrames(3);
        // Queued units count against the limit: with the room filled by the queue, the window
        // disables its buy button.
        Assert.False(window.buyButton.enabled);
        int money = player.Economy.Money.ParameterValue;
        // Calling ClickBuy directly passes the disabled button, and the window still refuses:
        // nothing queued, nothing paid.
        window.ClickBuy();
        Assert.Equal(room, army.GetUnitNumberInBuild());
        Assert.Equal(money, player.Economy.Money.ParameterValue);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void DemilitarisationLowersTheLimitAndRemovesUnitsAboveIt()
    {
        GlobalPlayer player = StartAlpha();
        Army army = player.Army;
        int limit = army.ArmyPower.TotalPowerLimit;

        // A UN resolution: a lasting loss of a share of the limit, reverted when it ends.
        DemilitarizationEffect resolution = new DemilitarizationEffect();
        // The test checks only that the limit drops and that power is then kept at or under the
        // new limit.
        resolution.ArmyLimitModifier = 0.5f;
        resolution.ActivateEffect(new List<GlobalPlayer> { player });
        Assert.True(army.ArmyPower.TotalPowerLimit < limit);
        Assert.True(army.ArmyPower.ParameterValue <= army.ArmyPower.TotalPowerLimit);
        // Deactivating puts back the exact former limit, so the effect's change is fully
        // reversible.
        resolution.DeactivateEffect(new List<GlobalPlayer> { player });
        Assert.Equal(limit, army.ArmyPower.TotalPowerLimit);

        // A lost war: a temporary loss that runs out after war.demilitarisationDuration days.
        army.DemilitarisationArmyAdd(GlobalManager.Instance.war.demilitarisationPercentLose, true);
        // The true argument to DemilitarisationArmyAdd marks the loss as temporary, tracked apart
        // in ArmyDemilitarisationLoseTemporary, which the days then clear.
        Assert.True(army.ArmyPower.TotalPowerLimit < limit);
        // One day past the duration, so the last day of the loss has been processed before the
        // check.
        RunDays(GlobalManager.Instance.war.demilitarisationDuration + 1);
        Assert.Equal(0, army.ArmyPower.ArmyDemilitarisationLoseTemporary);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SavedArmyLoadsItsUnitsAndQueue()
    {
        GlobalPlayer player = StartAlpha();
        ShowArmyPanel();
        ClickUnitIcon("TANKS").ClickBuy();
        RunDays(3);

        MemoryStream stream = new MemoryStream();
        player.Army.SaveObject(new BinaryWriter(stream));
        // The stream is rewound to its start because the reader reads from the current position,
        // which is the end after writing.
        stream.Position = 0;
        // A fresh definition's army receives the data, so each value checked comes from the stream
        // and not from the running game.
        Army loaded = new GlobalPlayerDefinition().Army;
        loaded.LoadObject(new BinaryReader(stream));

        Assert.Equal(20, loaded.GetUnitNumber(Unit("INFANTRY")));
        // Available tanks stay 5: the queued tank is saved as a build task, not as a unit.
        Assert.Equal(5, loaded.GetAvailableUnitsNumber(Unit("TANKS")));
        Army.BuildUnitTask task = Assert.Single(loaded.BuildTasks);
        Assert.Equal(Unit("TANKS"), task.unitDeff);
        // Three days into the 20-day build, the loaded task must report the same days left as the
        // running one.
        Assert.Equal(player.Army.BuildTasks[0].GetDayLeft(), task.GetDayLeft());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
