/*
 * Each test starts ALPHA with time paused, acts through the circle menu, the building window, side
 * notifications or the funding window, then runs days to check what the daily updates did.
 * Buildings go through a chain of helpers: OpenBuildingMenu selects the province on the map and
 * shows the circle menu, and ClickMineInCircleMenu clicks its one entry to open the building
 * window. Fundings are started either by applying an effect value directly or by answering two
 * scenario events, both ending with the funding window shown. Rewards are read as the monthly
 * action point bonus, which rises when a funding ends and falls back when its reward period is
 * over.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Province buildings (the building circle menu, the building window, the daily construction, the refund)
// and global fundings (started by an effect, paid into through the funding window, ranked and rewarded).
public class BuildingsFundingTests : IDisposable
{
    public BuildingsFundingTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalPlayer StartAlpha()
    {
        return GamePlayer.StartPaused("ALPHA").Player;
    }

    /// <summary>
    /// Other countries are fetched through GamePlayer so funders besides the human can be checked.
    /// </summary>
    static GlobalPlayer P(string id)
    {
        return GamePlayer.Country(id);
    }

    static void RunDays(int days)
    {
        Timer timer = GlobalManager.Instance.timer;
        UiTimeControlView.Instance.FastTime();
        // The target day is fixed before running; time is paused after it so the clicks that
        // follow happen on a known day.
        int end = timer.GetCurentTime() + days;
        GamePlayer.RunUntil(() => timer.GetCurentTime() >= end, days + " days");
        UiTimeControlView.Instance.PauseTime();
    }

    /// <summary>Clicks the province on the map, opening the building circle menu there.</summary>
    static UiCircleBuildingAtProvince OpenBuildingMenu(PlayerProvince province)
    {
        // Selecting the province's map instance through the camera selector stands in for a click
        // on the map; TryShowCircularMenu(true) then opens the menu for that selection.
        GlobalManager.Instance.camSelector.SelectProvince(province.InstanceOnMap);
        UnityUiRoot.Instance.TryShowCircularMenu(true);
        PlayerLoopRunner.RunFrames(3);
        // Single fails the test unless the building menu holds exactly one building entry, the one
        // these tests treat as the mine.
        return UnityUiRoot.Instance.BuildingInProvinceCircularMenu.GetComponentsInChildren<UiCircleBuildingAtProvince>(true).Single();
    }

    /// <summary>Clicks the mine's entry of the building circle menu of the province.</summary>
    static UiProvinceBuildingWindow ClickMineInCircleMenu(PlayerProvince province)
    {
        UiCircleBuildingAtProvince entry = OpenBuildingMenu(province);
        // The entry must be shown before the click and hidden after it, while the building window
        // opens.
        Assert.True(entry.gameObject.activeSelf);
        entry.ButtonAction();
        PlayerLoopRunner.RunFrames(3);
        Assert.False(entry.gameObject.activeSelf);
        UiProvinceBuildingWindow window = UnityUiRoot.Instance.ProvinceBuildingWindow;
        Assert.True(window.IsWindowVisible);
        return window;
    }

    static ProvinceBuildingNotification BuildingNotification()
    {
        // SingleOrDefault gives null when no building notification is shown and throws if there
        // are two.
        return GlobalManager.Instance.notificationCenter.SideNotifications.OfType<ProvinceBuildingNotification>().SingleOrDefault();
    }

    [Fact]
    public void BuildingStartedFromTheCircleMenuCompletesAndChangesItsProvince()
    {
        GlobalPlayer player = StartAlpha();
        PlayerProvince province = player.Provinces[0];
        int money = player.Economy.Money.ParameterValue;
        int ap = player.ActionPoints.ParameterValue;
        int available = player.Economy.NaturalResources.AvailableResources;
        int provinceResources = province.Resources;

        // ConfirmButton starts the build and closes the window.
        ClickMineInCircleMenu(province).ConfirmButton();
        Assert.False(UnityUiRoot.Instance.ProvinceBuildingWindow.IsWindowVisible);
        // The mine costs 10 money, 1 action point and reserves 4 resources.
        Assert.Equal(money - 10, player.Economy.Money.ParameterValue);
        Assert.Equal(ap - 1, player.ActionPoints.ParameterValue);
        Assert.Equal(available - 4, player.Economy.NaturalResources.AvailableResources);
        Assert.NotNull(BuildingNotification());
        // The refund view is opened from the notification and left open while the mine is built.
        BuildingNotification().ExecuteAction();
        // The notification reopens the same building window, now in its refund view.
        UiProvinceBuildingWindow window = UnityUiRoot.Instance.ProvinceBuildingWindow;
        Assert.True(window.IsWindowVisible);

        // Six days are enough for the construction to end, after which the mine adds 10 to the
        // province's resources.
        RunDays(6);
        Assert.True(province.IsBuildingActive("MINE"));
        Assert.Empty(province.BuildingProcessList);
        Assert.Equal(provinceResources + 10, province.Resources);
        // A refund confirmed after the mine was built gives nothing back.
        int moneyBuilt = player.Economy.Money.ParameterValue;
        int availableBuilt = player.Economy.NaturalResources.AvailableResources;
        // The window stayed open through the build; its refund now finds no running process to
        // undo.
        window.ConfirmRefundButton();
        Assert.Equal(moneyBuilt, player.Economy.Money.ParameterValue);
        Assert.Equal(availableBuilt, player.Economy.NaturalResources.AvailableResources);
        Assert.Equal("Mine built in " + province.Prov.interialName, UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);
        // A built mine is no longer offered in that province.
        UnityUiRoot.Instance.PopupWindow.ClickOk();
        // The entry stays hidden even when the menu is opened again for that province.
        Assert.False(OpenBuildingMenu(province).gameObject.activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void RefundFromTheNotificationReturnsMoneyAndResourcesButNotActionPoints()
    {
        GlobalPlayer player = StartAlpha();
        PlayerProvince province = player.Provinces[0];
        int money = player.Economy.Money.ParameterValue;
        int ap = player.ActionPoints.ParameterValue;
        int available = player.Economy.NaturalResources.AvailableResources;
        int provinceResources = province.Resources;
        ClickMineInCircleMenu(province).ConfirmButton();

        // Clicking the building's side notification opens the refund view.
        BuildingNotification().ExecuteAction();
        UiProvinceBuildingWindow window = UnityUiRoot.Instance.ProvinceBuildingWindow;
        Assert.True(window.IsWindowVisible);
        // Refunding while the mine is still queued returns the 10 money and the 4 reserved
        // resources; the action point spent is kept.
        window.ConfirmRefundButton();

        Assert.False(window.IsWindowVisible);
        Assert.Equal(money, player.Economy.Money.ParameterValue);
        Assert.Equal(ap - 1, player.ActionPoints.ParameterValue);
        Assert.Equal(available, player.Economy.NaturalResources.AvailableResources);
        Assert.Empty(province.BuildingProcessList);
        // Running the six days a build would need shows nothing was left running: no mine, no
        // extra resources and no notification.
        RunDays(6);
        Assert.False(province.IsBuildingActive("MINE"));
        Assert.Equal(provinceResources, province.Resources);
        Assert.Null(BuildingNotification());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void BuildingWindowRefusesABuildTheMissingActionPointsCannotPay()
    {
        GlobalPlayer player = StartAlpha();
        PlayerProvince province = player.Provinces[0];
        // With no action points the window still opens but cannot confirm.
        player.ActionPoints.ParameterValue = 0;
        int money = player.Economy.Money.ParameterValue;

        UiProvinceBuildingWindow window = ClickMineInCircleMenu(province);
        // The button is looked up by its object name and checked through its enabled flag.
        Assert.False(window.GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == "ConfirmButton").enabled);
        // Calling ConfirmButton directly shows the window's own check refuses the build too: no
        // process, no money spent.
        window.ConfirmButton();
        Assert.Empty(province.BuildingProcessList);
        Assert.Equal(money, player.Economy.Money.ParameterValue);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>Starts the shipped funding as an event's effect does, showing its window.</summary>
    static GlobalFunding StartFunding(GlobalPlayer player)
    {
        // An applyOnce effect on the player's custom settings carries the funding id as its string
        // value; AppyCreate runs before ApplyStart, then three frames let the window show.
        EffectValue effect = new EffectValue
        {
            ParameterMapping = ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS,
            ParameterToModify = "StartFundingAndShowWindow",
            StringValue = "WORLD_HEALTH_FUND",
            Behaviour = EffectValue.EffBehaviour.applyOnce,
        };
        effect.AppyCreate(player, null);
        effect.ApplyStart(player);
        PlayerLoopRunner.RunFrames(3);
        // Single: these tests have one funding running at a time, and a second entry would fail
        // here.
        return GlobalManager.Instance.FundingManager.FundingList.Single();
    }

    /// <summary>Starts the shipped funding through the shipped event: the player's HDI reaches 60 and the
    /// event's option starts the funding, showing its window.</summary>
    static GlobalFunding StartFundingByEvent(GlobalPlayer player)
    {
        UiTimeControlView.Instance.FastTime();
        // Option 1 of the new government event comes first, then the HDI modifier is raised by 20;
        // option 0 of the health event starts the funding.
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_NEW_GOVERNMENT"), 1);
        player.Economy.HDI.HdiLevelMod += 20;
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_WORLD_HEALTH"), 0);
        // The run stops on the first frame the funding window is visible, and time is then paused.
        GamePlayer.RunUntil(() => UnityUiRoot.Instance.FundingWindow.IsWindowVisible, "funding window");
        UiTimeControlView.Instance.PauseTime();
        return GlobalManager.Instance.FundingManager.FundingList.Single();
    }

    static int ApBonus(GlobalPlayer player)
    {
        // The monthly action point increase is where funding rewards show up, so it is compared
        // before and after.
        return player.ActionPoints.IterativeAddedActionPointsPerMonth;
    }

    [Fact]
    public void FundingRunsToItsEndAndRewardsItsFundersByRankForTheRewardPeriod()
    {
        GlobalPlayer alpha = StartAlpha();
        GlobalPlayer beta = P("BETA");
        int alphaBonus = ApBonus(alpha), betaBonus = ApBonus(beta);
        GlobalFunding funding = StartFundingByEvent(alpha);
        UiFundingWindow window = UnityUiRoot.Instance.FundingWindow;
        Assert.True(window.IsWindowVisible);
        // Its side notification opens the window again.
        window.HideWindow();
        // Single fails unless exactly one funding notification exists.
        GlobalManager.Instance.notificationCenter.SideNotifications.OfType<FundingNotification>().Single().ExecuteAction();
        Assert.True(window.IsWindowVisible);

        int money = alpha.Economy.Money.ParameterValue, ap = alpha.ActionPoints.ParameterValue;
        window.FundButton();
        // Paying in costs 5 money and 1 action point; a second payment waits for the cooldown.
        Assert.Equal(money - 5, alpha.Economy.Money.ParameterValue);
        Assert.Equal(ap - 1, alpha.ActionPoints.ParameterValue);
        window.FundButton();
        Assert.Equal(1, funding.GetFunder(alpha).TimesFunded);
        // Three days clear the cooldown, so the next click is ALPHA's second payment; BETA pays
        // once through its funder directly, and Fund returns true for an accepted payment.
        RunDays(3);
        window.FundButton();
        Assert.True(funding.GetFunder(beta).Fund());

        // Ten more days, 13 after the start, end the funding: it leaves FundingList while the
        // window stays open showing ALPHA's rank.
        RunDays(10);
        Assert.True(funding.FundingFinished);
        Assert.Empty(GlobalManager.Instance.FundingManager.FundingList);
        Assert.True(window.IsWindowVisible);
        // Two payments give the first tier (+2), one the second (+1).
        Assert.Equal("Final position: 1", window.GetComponentsInChildren<UnityEngine.UI.Text>(true).Single(t => t.name == "Label").text);
        Assert.Equal(alphaBonus + 2, ApBonus(alpha));
        Assert.Equal(betaBonus + 1, ApBonus(beta));

        // The reward period ends within the next 32 days: the finished funding is dropped and both
        // bonuses return to their values from before the funding.
        RunDays(32);
        Assert.Empty(GlobalManager.Instance.FundingManager.FinishedFundingList);
        Assert.Equal(alphaBonus, ApBonus(alpha));
        Assert.Equal(betaBonus, ApBonus(beta));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void TiedFundersShareTheFirstTierAndARewardWonAgainRunsItsOwnPeriod()
    {
        GlobalPlayer alpha = StartAlpha();
        GlobalPlayer beta = P("BETA");
        // The number of dynamic modifiers is compared later, showing the reward's modifier was
        // removed again and not just zeroed.
        int modifiers = alpha.ActionPoints.DynamicModificator.Count;
        int betaBonus = ApBonus(beta);
        GlobalFunding funding = StartFunding(alpha);
        UnityUiRoot.Instance.FundingWindow.FundButton();
        // One payment each ties the two funders: both get position 1, and BETA receives the
        // first-tier +2 instead of the +1 a single payment earned behind ALPHA's two.
        funding.GetFunder(beta).Fund();
        RunDays(12);
        Assert.Equal(1, funding.GetFunder(alpha).FinalPosition);
        Assert.Equal(1, funding.GetFunder(beta).FinalPosition);
        Assert.Equal(betaBonus + 2, ApBonus(beta));
        RunDays(32);
        Assert.Equal(modifiers, alpha.ActionPoints.DynamicModificator.Count);

        // The same funding again: the new reward's days left count from its own start.
        GlobalFunding again = StartFunding(alpha);
        UnityUiRoot.Instance.FundingWindow.FundButton();
        RunDays(12);
        // The newest modifier is the second run's reward; its end day is that funding's start day
        // plus EffectsDuration, not a day carried over from the first reward.
        Assert.Equal(again.DayWhenStarted + again.EffectsDuration, alpha.ActionPoints.DynamicModificator.Last().DayWhenEnd);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
