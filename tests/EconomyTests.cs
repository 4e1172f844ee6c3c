using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The national economy from a started game: paying debt through its window, the month's
// development level and score, and the upper menu.
public class EconomyTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, and the loop runner is static, so resetting here
    /// and in Dispose keeps one test's frames, objects and exceptions out of the next.
    /// </summary>
    public EconomyTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalPlayer StartPaused()
    {
        // The main menu has to be open before GamePlayer.NewGame can start ALPHA.
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        // Ten frames run before the pause and five after it, so the game's first updates and the
        // pause itself have taken effect before the test reads any value.
        PlayerLoopRunner.RunFrames(10);
        UiTimeControlView.Instance.PauseTime();
        PlayerLoopRunner.RunFrames(5);
        return gm.Player;
    }

    /// <summary>Opens the side menu's economy tab, the window holding the economy views.</summary>
    static void OpenEconomyTab()
    {
        // The economy tab is opened through the side menu, as a player would open it. The
        // assertion uses the window that holds UiGdpSize as proof the tab is showing.
        ImSideMenu.Instance.TeleportToElement("SIDE_ECONOMY");
        PlayerLoopRunner.RunFrames(5);
        Assert.True(UnityEngine.Object.FindObjectOfType<UiGdpSize>().GetComponentInParent<UiBaseWindow>().IsWindowVisible);
    }

    /// <summary>Runs the calendar fast until the month turns, calling before ahead of each frame.</summary>
    static void RunToMonthEnd(Action before)
    {
        Timer timer = GlobalManager.Instance.timer;
        UiTimeControlView.Instance.FastTime();
        // The loop stops at the month's last day or after 900 frames, whichever comes first. A run
        // that hits the limit fails the assertion below with the collected errors.
        int frames = 0;
        while (!timer.CurrDayIsLastInTheMonth && frames < 900)
        {
            // before runs ahead of every Step, so a value it reads is the one from the frame just
            // before the month turns. MonthEndMovesDevelopmentLevelAndScore relies on this to
            // capture the score growth that the month end adds.
            before();
            PlayerLoopRunner.Step();
            frames++;
        }
        Assert.True(frames < 900, "no month end\n" + GamePlayer.Errors());
        UiTimeControlView.Instance.PauseTime();
    }

    [Fact]
    public void PayingPartOfTheDebtThroughTheWindow()
    {
        GlobalPlayer player = StartPaused();
        OpenEconomyTab();
        UiDebtView debtView = UnityEngine.Object.FindObjectOfType<UiDebtView>();
        int debt = player.Economy.Debt.ParameterValue;
        int money = player.Economy.Money.ParameterValue;
        // Money must exceed the debt so that paying half of it is affordable and the first payment
        // goes through.
        Assert.True(debt > 0 && money > debt, debt + " " + money);
        Assert.Equal(debt.ToString(), debtView.debt.text);
        Assert.True(debtView.payDebtButton.interactable);

        debtView.PayDebt();
        UiPayDebtWindow window = UnityUiRoot.Instance.PayDabtWindow;
        Assert.True(window.IsWindowVisible);
        Assert.True(UnityUiRoot.Instance.BackgroundBlend.IsWindowVisible);
        window.SetPayValue(0.5f);
        // The window rounds the chosen share up. For a debt of 75 at 0.5, CeilToInt(37.5) gives
        // 38, the label reads "38/75" and 37 remains.
        int pay = Mathf.CeilToInt(debt * 0.5f);
        Assert.Equal(pay + "/" + debt, window.debtValue.text);
        window.ConfirmPay();

        Assert.False(window.IsWindowVisible);
        Assert.Equal(debt - pay, player.Economy.Debt.ParameterValue);
        Assert.Equal(money - pay, player.Economy.Money.ParameterValue);
        // The parameter's text follows the new value, not the previous one.
        Assert.Equal((debt - pay).ToString(), player.Economy.Debt.StringValue);

        // The rest of the debt chosen, then the treasury falls below it before the confirm: refused.
        debtView.PayDebt();
        window.SetPayValue(1f);
        // Money is lowered after the share is chosen, so the check made by ConfirmPay uses the
        // treasury at confirm time. Debt and money both stay unchanged.
        player.Economy.Money.ParameterValue = 1;
        window.ConfirmPay();
        Assert.Equal(debt - pay, player.Economy.Debt.ParameterValue);
        Assert.Equal(1, player.Economy.Money.ParameterValue);

        // With no money the button is disabled; with the debt paid it is hidden.
        player.Economy.Money.ParameterValue = 0;
        // Thirty frames give the debt view time to refresh its button from the new money value.
        PlayerLoopRunner.RunFrames(30);
        Assert.False(debtView.payDebtButton.interactable);
        player.Economy.Money.ParameterValue = 1000;
        debtView.PayDebt();
        window.SetPayValue(1f);
        window.ConfirmPay();
        Assert.Equal(0, player.Economy.Debt.ParameterValue);
        PlayerLoopRunner.RunFrames(30);
        Assert.False(debtView.payDebtButton.gameObject.activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    static bool BankruptcyAlertShown()
    {
        // Looks for a near-bankruptcy icon among all side notification icons in the scene.
        return UnityEngine.Object.FindObjectsOfType<UiSideNotificationIcon>().Any(i => i.CurrentNotification.NotificationIconType == IconNotificationType.NEAR_BANKRUPTCY);
    }

    [Fact]
    public void NearBankruptcyAlertFollowsTheDebtShareOfTheMonthEnd()
    {
        GlobalPlayer player = StartPaused();
        OpenEconomyTab();
        // A debt past the near-bankruptcy share of the allowed debt/GDP, booked at the month's end.
        float share = GlobalManager.Instance.economy.debtMaxPercentOfGdp * player.PoliticSystem.possibleDeficitModifier
            * GlobalManager.Instance.notificationCenter.Conditions.NearBankruptcy;
        // share is the near-bankruptcy fraction of the debt/GDP limit that the political system
        // allows. Setting the debt to 1.2 times that share of GDP puts it 20% past the threshold.
        // With a share of 0.5 and a GDP of 1000, the debt becomes CeilToInt(600) = 600.
        player.Economy.Debt.ParameterValue = Mathf.CeilToInt(share * 1.2f * player.Economy.GDP.ParameterValue);
        player.Economy.Money.ParameterValue = 100000;
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(BankruptcyAlertShown, "bankruptcy alert");
        // DebtPercentage is the booked debt divided by GDP as a float.
        Assert.Equal((float)player.Economy.Debt.ParameterValue / player.Economy.GDP.ParameterValue, player.Economy.DebtPercentage);

        // Paid off through the debt window: the next month's end books 0 and the alert goes.
        UnityEngine.Object.FindObjectOfType<UiDebtView>().PayDebt();
        UnityUiRoot.Instance.PayDabtWindow.SetPayValue(1f);
        UnityUiRoot.Instance.PayDabtWindow.ConfirmPay();
        // The alert only clears once a later month end books the zero debt, so the calendar runs
        // on until it does.
        GamePlayer.RunUntil(() => !BankruptcyAlertShown(), "alert gone");
        Assert.Equal(0f, player.Economy.DebtPercentage);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void MonthEndMovesDevelopmentLevelAndScore()
    {
        GlobalPlayer player = StartPaused();
        OpenEconomyTab();
        PlayerEconomicDevelopment development = player.Economy.EconomicDevelopment;
        WorldEconomy world = GlobalManager.Instance.economy;
        // A started ALPHA begins at development level 0, with the HDI floor of that level.
        Assert.Equal(0, development.GetEDLevelValue());
        Assert.Equal(world.edLeveles[0].hdiBasicLevel, player.Economy.HDI.HdiLevelBasic);

        // An effect's GDP, shared by the provinces, lifts GDP per capita past the next level.
        float needed = world.edLeveles[1].minimumGDPpreCapita * player.Population.ParameterValue;
        // needed is the next level's minimum GDP per capita times the population. Rounding it up
        // guarantees PerCapita reaches that minimum.
        player.Economy.GDP.GdpEqually = Mathf.CeilToInt(needed);
        Assert.True(player.Economy.GDP.PerCapita >= world.edLeveles[1].minimumGDPpreCapita);
        // Per capita already qualifies, but the level has not moved: the level only changes at the
        // month's end.
        Assert.Equal(0, development.GetEDLevelValue());

        int score = player.ScorePoints.ParameterValue;
        int growth = player.ScorePointsGrow;
        RunToMonthEnd(() => growth = player.ScorePointsGrow);

        // The month's growth includes at least the provinces' points.
        Assert.True(growth >= player.GetScoreFromProvinces(), "growth " + growth);
        // The score rises by exactly the growth read on the last frame before the month end.
        Assert.Equal(score + growth, player.ScorePoints.ParameterValue);
        Assert.Equal(1, development.GetEDLevelValue());
        Assert.Equal(world.edLeveles[1].hdiBasicLevel, player.Economy.HDI.HdiLevelBasic);
        PlayerLoopRunner.RunFrames(30);
        UiEDLevel edView = UnityEngine.Object.FindObjectOfType<UiEDLevel>();
        // Thirty frames let the development level and HDI views pick up the new level.
        Assert.Equal(world.edLeveles[1].interialName, edView.Label.text);
        Assert.Equal(world.edLeveles[1].hdiBasicLevel.ToString(), UnityEngine.Object.FindObjectOfType<UiHdi>().Label.text);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void UpperMenuShowsThePlayersValues()
    {
        GlobalPlayer player = StartPaused();
        PlayerLoopRunner.RunFrames(30);

        UpperMenuMoney money = UnityEngine.Object.FindObjectOfType<UpperMenuMoney>();
        // The money label may wrap its value in a red colour tag. The tag is stripped before
        // comparing against the amount and the balance in brackets.
        Assert.Equal(player.Economy.Money.ParameterValue + "\n(" + player.Economy.Money.GetMoneyBillanse() + ")", money.Label.text.Replace("<color=#ff0000ff>", "").Replace("</color>", ""));
        Assert.Equal(player.ScorePoints.ParameterValue + "\n(" + player.ScorePointsGrow + ")", UnityEngine.Object.FindObjectOfType<UpperMenuScore>().Label.text);
        Assert.Equal(player.Economy.HDI.HdiLevel.ToString(), UnityEngine.Object.FindObjectOfType<UpperMenuHdi>().Label.text);
        Assert.Equal(player.Economy.NaturalResources.AvailableResources.ToString(), UnityEngine.Object.FindObjectOfType<UpperMenuResources>().Label.text);
        Assert.Equal((player.Economy.GDP.TotalGdpGrow * 100).ToString("F2") + "%", UnityEngine.Object.FindObjectOfType<UpperMenuGdpGrow>().Label.text);
        // Only the start of the label is fixed: the action points, then a line break, then further
        // text.
        Assert.StartsWith(player.ActionPoints.ParameterValue + "\n", UnityEngine.Object.FindObjectOfType<UpperMenuActionPoints>().Label.text);

        // Hovering the money shows its breakdown: the tax line carries this month's taxes.
        money.OnPointerEnter(null);
        // The hover is sent with null event data. The tooltip must both be flagged as shown and be
        // active in the hierarchy.
        Assert.True(UiTooltip.Instance.IsShow && UiTooltip.Instance.gameObject.activeInHierarchy);
        // Only active lines are read, since the tooltip keeps line objects that the current
        // content leaves unused.
        string[] lines = UiTooltip.Instance.GetComponentsInChildren<UiTooltipLine>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.Label.text).ToArray();
        Assert.Contains("Taxes: " + player.Economy.TaxRate.GetIncome(), lines);
        Assert.Contains("Debt interest: -" + player.Economy.Debt.GetMonthlyCosts(), lines);

        // The score's breakdown: the provinces' points.
        UnityEngine.Object.FindObjectOfType<UpperMenuScore>().OnPointerEnter(null);
        lines = UiTooltip.Instance.GetComponentsInChildren<UiTooltipLine>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.Label.text).ToArray();
        Assert.Contains("Provinces: " + player.GetScoreFromProvinces(), lines);

        // The world economy ranks the players by GDP each day.
        UiTimeControlView.Instance.FastTime();
        // Sixty fast frames let at least one day pass, so the world economy's daily ranking has
        // been built.
        PlayerLoopRunner.RunFrames(60);
        var ranked = GlobalManager.Instance.economy.PlayersByEconomy;
        Assert.Equal(GlobalManager.Instance.Countries.Gplayers.Count, ranked.Count);
        // Zip pairs each player with the next one in the list. The list must be sorted by GDP
        // without ever rising.
        Assert.True(ranked.Zip(ranked.Skip(1), (a, b) => a.Economy.GDP.ParameterValue >= b.Economy.GDP.ParameterValue).All(x => x));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    static string ChildText(Component root, string name)
    {
        // Finds the first Text under root, inactive ones included, whose GameObject has the given
        // name. First throws if there is none.
        return root.GetComponentsInChildren<Text>(true).First(t => t.gameObject.name == name).text;
    }

    [Fact]
    public void EconomyPanelShowsTheEconomyAndTheControlSimulation()
    {
        GlobalPlayer player = StartPaused();
        OpenEconomyTab();
        PlayerLoopRunner.RunFrames(30);

        Assert.Equal(player.Economy.GDP.ParameterValue.ToString(), UnityEngine.Object.FindObjectOfType<UiGdpSize>().Label.text);
        Assert.Equal((player.Economy.GDP.TotalGdpGrow * 100f).ToString("F2") + "%", UnityEngine.Object.FindObjectOfType<UiGdpGrowth>().Label.text);
        UiEDLevel ed = UnityEngine.Object.FindObjectOfType<UiEDLevel>();
        Assert.Equal(player.Economy.EconomicDevelopment.EDLevel.interialName, ed.Label.text);
        // Only the end of the label is checked: the next level's minimum GDP per capita with two
        // decimals.
        Assert.EndsWith("/" + GlobalManager.Instance.economy.edLeveles[1].minimumGDPpreCapita.ToString("F2"), ChildText(ed, "nextEDLevelLabel"));
        UiIndustryProfile industry = UnityEngine.Object.FindObjectOfType<UiIndustryProfile>();
        Assert.Equal(player.Economy.CurrentIndustryLevel.interialName, industry.Label.text);
        Assert.Equal(player.Economy.HDI.HdiLevel + "/" + player.Economy.CurrentIndustryLevel.minimumHDILevel, ChildText(industry, "hdiLabel"));
        // Agriculture needs its base 5 + population 7000 · 0.0003 + GDP 180 · 0.001 = 7.28 resources.
        Assert.Equal(player.Economy.NaturalResources.AvailableResources + "/7.28", ChildText(industry, "naturalResourcesLabel"));
        UiEconomyControl control = UnityEngine.Object.FindObjectOfType<UiEconomyControl>();
        // The economy control label shows the clamped value of the parameter, not the raw one.
        Assert.Equal(player.EconomyControl.ParameterValueClamped.ToString(), control.systemValue.text);

        // The simulation at the top of the economy control: the voting rules' curves there.
        control.ShowEconomyControlSimulationsMax();
        UiSystemModificatorsWindow window = UnityUiRoot.Instance.SystemModificatorsWindow;
        VotingRules voting = GlobalManager.Instance.voting;
        Assert.True(window.IsWindowVisible);
        Assert.Equal("Economy control", ChildText(window, "titleLabel"));
        // The simulations window shows the voting rules' GDP growth and debt bonuses for the
        // chosen end of the system parameter scale.
        Assert.Equal((voting.GetGdpGrowBonus(GlobalPlayer.MAX_SYSTEM_PARAMETERS) * 100f).ToString("F2") + "%", ChildText(window, "gdpGrowLabel"));
        Assert.Equal(voting.GetDebtBonus(GlobalPlayer.MAX_SYSTEM_PARAMETERS).ToString("F2") + "x", ChildText(window, "debtLabel"));
        // Switching to the minimum reuses the same window and rewrites its labels.
        control.ShowEconomyControlSimulationsMin();
        Assert.Equal(voting.GetDebtBonus(GlobalPlayer.MIN_SYSTEM_PARAMETERS).ToString("F2") + "x", ChildText(window, "debtLabel"));

        // The GDP's modifier icons: each shown icon explains itself in the tooltip.
        UiIconBarModificator[] icons = UnityEngine.Object.FindObjectsOfType<UiIconBarModificator>().Where(i => i.gameObject.activeInHierarchy).ToArray();
        // At least one GDP modifier icon must be visible.
        Assert.NotEmpty(icons);
        icons[0].OnPointerEnter(null);
        Assert.True(UiTooltip.Instance.IsShow);
        // The tooltip's FirstLine is read even when inactive, and must be non-empty for the icon
        // to count as explaining itself.
        string first = UiTooltip.Instance.GetComponentsInChildren<UiTooltipLine>(true).First(l => l.gameObject.name == "FirstLine").Label.text;
        Assert.False(string.IsNullOrEmpty(first), "icon tooltip");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
