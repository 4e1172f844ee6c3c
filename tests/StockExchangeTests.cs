/*
 * Checks the player's stock exchange end to end through its window, the map and the calendar. Most
 * tests call StartWithProject, which starts a game as ALPHA, runs the stock exchange project until
 * it is active and pauses time. OpenAndInvite then opens the exchange and invites a country by
 * selecting its capital on the map. Expected values are worked out from GDP x 0.05 and each
 * exchange's share of world GDP. GetField reads private UI fields by reflection, while MemberRow
 * and Icon find live objects by name or type, so renaming those fields or objects breaks these
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stock exchange from a started game: opened from its window once its project runs, members
// invited on the map, paid at the month's end, removed, upgraded, embargoed and closed by spies.
public class StockExchangeTests : IDisposable
{
    /// <summary>
    /// A fresh PlayerLoopRunner before and after each test keeps the frames of one test apart from
    /// the next.
    /// </summary>
    public StockExchangeTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// The gm argument is not used; the country is fetched by id through GamePlayer.
    /// </summary>
    static GlobalPlayer Other(GlobalManager gm, string id)
    {
        return GamePlayer.Country(id);
    }

    /// <summary>
    /// A property rather than a stored field, so each read follows UnityUiRoot.Instance, which
    /// loading a game replaces.
    /// </summary>
    static UiStockExchangeWindow Window { get { return UnityUiRoot.Instance.StockExchangeWindow; } }

    /// <summary>A started game where the player's stock exchange project runs (started from its view in the
    /// projects window).</summary>
    static GlobalManager StartWithProject()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        Project project = gm.Player.Programs.GetProject("STOCK_EXCHANGE_PROJECT");
        // The project is started the way a player starts it: its view in the
        // PROJECTS_INFRASTRUCTURE tab is clicked and the program window confirmed.
        GamePlayer.ProjectView("PROJECTS_INFRASTRUCTURE", "STOCK_EXCHANGE_PROJECT").OnButtonClickAction();
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        GamePlayer.RunUntil(() => project.IsProjectActive, "stock exchange project active");
        // Time is paused once the project is active, so later money and action point readings are
        // not moved by passing days.
        UiTimeControlView.Instance.PauseTime();
        PlayerLoopRunner.RunFrames(5);
        return gm;
    }

    /// <summary>Opens the window and the exchange through its button, then invites the country on the map.</summary>
    static void OpenAndInvite(GlobalManager gm, GlobalPlayer member)
    {
        Window.Show();
        // Across opening and inviting, the first test expects 50 money and 3 action points to be
        // spent.
        Window.ToggleStockExchange();
        // Clicking the first empty slot starts the selection, and the map switches to the
        // selection context. Confirming switches it back to POLITIC.
        UnityEngine.Object.FindObjectsOfType<StockExchangeEmptySlotView>().First().OnSlotClick();
        UiStockExchangedCountrySelectView select = UnityUiRoot.Instance.StockExchangeSelectCountry;
        Assert.True(select.IsWindowVisible, GamePlayer.Errors());
        Assert.Equal(MapContextView.ContexView.STOCK_EXCHANGE_PLAYER_SELECTION, gm.WorldData.MapContextView.CurrentContex);
        // With the selection window open, selecting a country's capital is how that country is
        // picked.
        gm.camSelector.SelectProvince(member.CapialProvince);
        select.ConfirmSelection();
        Assert.False(select.IsWindowVisible);
        Assert.Equal(MapContextView.ContexView.POLITIC, gm.WorldData.MapContextView.CurrentContex);
    }

    /// <summary>The member's row in the window, once the frame has dropped the replaced rows.</summary>
    static GameObject MemberRow(GlobalPlayer player)
    {
        // One frame lets destroyed rows disappear, because FindObjectsOfType still returns objects
        // destroyed in the same frame. The row is the parent of the Name label matching the
        // country's interialName, and the result is null when no row matches.
        PlayerLoopRunner.RunFrames(1);
        return UnityEngine.Object.FindObjectsOfType<Text>()
            .Where(t => t.gameObject.name == "Name" && t.text == player.Country.interialName)
            .Select(t => t.transform.parent.gameObject).SingleOrDefault();
    }

    [Fact]
    public void OpenInviteAndTheMonthPaysOwnerAndMember()
    {
        GlobalManager gm = StartWithProject();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        PlayerStockExchange exchange = player.Economy.StockExchange;
        int money = player.Economy.Money.ParameterValue;
        int ap = player.ActionPoints.ParameterValue;

        OpenAndInvite(gm, beta);
        Assert.True(exchange.IsStockExchangeOpen, GamePlayer.Errors());
        Assert.Equal(money - 50, player.Economy.Money.ParameterValue);
        Assert.Equal(ap - 2 - 1, player.ActionPoints.ParameterValue);
        // The invitation also starts a stockExchangeMemberProgram on the member.
        Assert.NotNull(exchange.GetMember(beta));
        Assert.True(player.Programs.IsProgramRunning(beta, Program.ProgramType.stockExchangeMemberProgram));
        Assert.NotNull(MemberRow(beta));

        // The only open exchange draws all of its members' GDP: each pays GDP x 0.05.
        int expected = Mathf.FloorToInt(player.Economy.GDP.ParameterValue * 0.05f) + Mathf.FloorToInt(beta.Economy.GDP.ParameterValue * 0.05f);
        Assert.Equal(expected, exchange.EstimatedMoneyIncome);
        // For example, GDPs of 1000 and 500 give 50 + 25 = 75 in all, and a member's estimate of
        // 75 / 10 = 7 by integer division.
        Assert.Equal(expected / 10, exchange.EstimatedMoneyIncomeForMember);
        // A positive share keeps the member share assert from passing at zero.
        Assert.True(expected / 10 > 0);

        // The month's end: each is paid once, as its shown monthly balance says.
        Timer timer = gm.timer;
        // Each pass records values and then steps. The loop ends once a step reaches the month's
        // last day, so the recorded values are from the frame just before the payment.
        int ownerMoney = 0, ownerBalance = 0, memberMoney = 0, memberBalance = 0, memberShare = 0;
        UiTimeControlView.Instance.FastTime();
        for (int frames = 0; !timer.CurrDayIsLastInTheMonth; frames++)
        {
            // The 900-frame cap turns a missing month end into a failed assert with the collected
            // errors.
            Assert.True(frames < 900, "no month end\n" + GamePlayer.Errors());
            ownerMoney = player.Economy.Money.ParameterValue;
            ownerBalance = player.Economy.Money.GetMoneyBillanse();
            memberMoney = beta.Economy.Money.ParameterValue;
            memberBalance = beta.Economy.Money.GetMoneyBillanse();
            memberShare = beta.Economy.Money.GetStockExchangeMembersIncome();
            PlayerLoopRunner.Step();
        }
        UiTimeControlView.Instance.PauseTime();
        // The member's stock exchange income in its balance equals the exchange's per-member
        // estimate.
        Assert.Equal(exchange.EstimatedMoneyIncomeForMember, memberShare);
        Assert.Equal(ownerMoney + ownerBalance, player.Economy.Money.ParameterValue);
        Assert.Equal(memberMoney + memberBalance, beta.Economy.Money.ParameterValue);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ASecondExchangeHalvesTheSharesAtOnce()
    {
        GlobalManager gm = StartWithProject();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        Window.Show();
        Window.ToggleStockExchange();
        // moneyIncomeText is private, so it is read by reflection to check the income the window
        // shows.
        Text income = GetField<Text>(Window, "moneyIncomeText");
        Assert.Equal(Mathf.FloorToInt(player.Economy.GDP.ParameterValue * 0.05f).ToString(), income.text);

        // Beta opens its exchange: every country's GDP is shared between the two from now on.
        beta.Programs.UnlockProjectOnStart("STOCK_EXCHANGE_PROJECT");
        beta.Economy.StockExchange.ToggleStockExchange(true);
        // No frame runs between the toggle and the assert, so the text updates at once. A GDP of
        // 1000 now shows 1000 x 0.5 x 0.05 = 25 where alone it showed 50.
        Assert.Equal(Mathf.FloorToInt(player.Economy.GDP.ParameterValue * 0.5f * 0.05f).ToString(), income.text);
        Assert.Equal(Mathf.FloorToInt(beta.Economy.GDP.ParameterValue * 0.5f * 0.05f), beta.Economy.StockExchange.EstimatedMoneyIncome);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void RemovingAMemberLeavesItsSlotOnCooldown()
    {
        GlobalManager gm = StartWithProject();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        GlobalPlayer gamma = Other(gm, "GAMMA");
        PlayerStockExchange exchange = player.Economy.StockExchange;
        OpenAndInvite(gm, beta);
        // With one of the two slots taken by Beta, one is left.
        Assert.Equal(1, exchange.GetAvailableSlotNumber());
        // The owner's own row exists but cannot be removed.
        Assert.False(MemberRow(player).transform.Find("Remove").GetComponent<Button>().interactable);

        MemberRow(beta).transform.Find("Remove").GetComponent<Button>().onClick.Invoke();
        Assert.Null(exchange.GetMember(beta));
        Assert.Empty(beta.Economy.StockExchange.StockExchangeParticipation);
        // The freed slot gets a 10-day cooldown and is not yet counted as available, so the free
        // count stays at 1.
        Assert.Equal(10, exchange.StockSlots.Max(s => s.Cooldown));
        Assert.Equal(1, exchange.GetAvailableSlotNumber());
        PlayerLoopRunner.RunFrames(1);
        // The empty slot view shows the days left in its Cooldown label.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<StockExchangeEmptySlotView>(), v => v.transform.Find("Cooldown").GetComponent<Text>().text == "10");

        // One free seat: one country can be picked, the second is refused.
        exchange.TogglePlayerSelection(gamma);
        exchange.TogglePlayerSelection(beta);
        Assert.True(exchange.IsPlayerSelected(gamma));
        Assert.False(exchange.IsPlayerSelected(beta));
        // Cancelling drops Gamma's pick so no invitation follows.
        exchange.CancelSelection();

        // The cooldown counts down by the day, closed or open.
        UiTimeControlView.Instance.FastTime();
        // At fast speed the ten days pass, and the slot comes back, making two available.
        GamePlayer.RunUntil(() => exchange.GetAvailableSlotNumber() == 2, "slot free again");
        // Beta's member program is no longer running after its removal.
        Assert.False(player.Programs.IsProgramRunning(beta, Program.ProgramType.stockExchangeMemberProgram));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void UpgradeRaisesTheMembersShareUntilItDegrades()
    {
        GlobalManager gm = StartWithProject();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        // Beta opens its own exchange: its GDP is shared between the two.
        beta.Programs.UnlockProjectOnStart("STOCK_EXCHANGE_PROJECT");
        beta.Economy.StockExchange.ToggleStockExchange(true);
        Assert.True(beta.Economy.StockExchange.IsStockExchangeOpen);
        PlayerLoopRunner.RunFrames(1);
        // Beta opening its exchange gives the player a Stock exchange popup notification, visible
        // after one frame.
        Assert.Equal("Stock exchange", ((PopupNotification)Icon(IconNotificationType.NEW_POPUP).CurrentNotification).PopupTitle);
        OpenAndInvite(gm, beta);
        StockExchangeMember member = player.Economy.StockExchange.GetMember(beta);
        int gdp = beta.Economy.GDP.ParameterValue;
        // Two exchanges of equal attraction split the member evenly; a GDP of 1000 gives 1000 x
        // 0.5 x 0.05 = 25.
        Assert.Equal(0.5f, member.GlobalParticipationPercentage, 3);
        Assert.Equal(Mathf.FloorToInt(gdp * 0.5f * 0.05f), member.IncomeFromMember);

        int ap = player.ActionPoints.ParameterValue;
        // An upgrade costs one action point and lifts the level shown as 1/3.
        MemberRow(beta).transform.Find("Upgrade").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, member.UpgradeLevel);
        Assert.Equal(ap - 1, player.ActionPoints.ParameterValue);
        // Attraction 1.5 against 1: a 60% share.
        Assert.Equal(0.6f, member.GlobalParticipationPercentage, 3);
        // 1.5 / (1.5 + 1) = 0.6, so a GDP of 1000 now gives 1000 x 0.6 x 0.05 = 30.
        Assert.Equal(Mathf.FloorToInt(gdp * 0.6f * 0.05f), member.IncomeFromMember);
        Assert.Equal("1/3", MemberRow(beta).transform.Find("Level").GetComponent<Text>().text);

        // Without new upgrades the level falls back after the shipped 30 days, with a hint.
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(() => member.UpgradeLevel == 0, "member degraded");
        Assert.Equal(0.5f, member.GlobalParticipationPercentage, 3);
        Assert.Contains(gm.notificationCenter.HintNotifications, n => n.NotificationTitle == "The stock exchange member {0} has lost a level.");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void OpeningNeedsTheProjectAndTheSpyEffectClosesTheExchange()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer player = gm.Player;
        PlayerStockExchange exchange = player.Economy.StockExchange;
        int money = player.Economy.Money.ParameterValue;
        Window.Show();
        PlayerLoopRunner.RunFrames(1);
        // Without the project, the window names the project still needed and shows both slots
        // free.
        Assert.Equal("Stock exchange", GetField<Text>(Window, "missingProjectsText").text);
        Assert.Equal("2/2", GetField<Text>(Window, "slotsText").text);
        // The button is disabled, and calling the toggle directly also changes nothing, money
        // included.
        Assert.False(GetField<Button>(Window, "toggleButton").interactable);
        Window.ToggleStockExchange();
        Assert.False(exchange.IsStockExchangeOpen);
        Assert.Equal(money, player.Economy.Money.ParameterValue);

        // With the project but short of action points: refused too.
        player.Programs.UnlockProjectOnStart("STOCK_EXCHANGE_PROJECT");
        // One action point is below what opening needs.
        player.ActionPoints.ParameterValue = 1;
        Window.ToggleStockExchange();
        Assert.False(exchange.IsStockExchangeOpen);

        // Ten points cover opening and inviting.
        player.ActionPoints.ParameterValue = 10;
        GlobalPlayer beta = Other(gm, "BETA");
        OpenAndInvite(gm, beta);
        Assert.True(exchange.IsStockExchangeOpen);
        Assert.Equal("Close the stock exchange", GetField<Text>(Window, "toggleButtonText").text);

        // The spy effect ends the required project, which closes the exchange and frees its members.
        exchange.SpyDisableStock = 1f;
        // Setting SpyDisableStock acts on assignment, with no frame run. The global value drops to
        // 0 because no exchange is left open.
        Assert.False(player.Programs.IsProjectActive("STOCK_EXCHANGE_PROJECT"));
        Assert.False(exchange.IsStockExchangeOpen);
        Assert.Empty(beta.Economy.StockExchange.StockExchangeParticipation);
        Assert.Equal(0, gm.StockExchange.GlobalStockExchangeValue);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AnEmbargoLeavesTheExchangeAndRefusesTheInvitation()
    {
        GlobalManager gm = StartWithProject();
        GlobalPlayer player = gm.Player;
        GlobalPlayer beta = Other(gm, "BETA");
        PlayerStockExchange exchange = player.Economy.StockExchange;
        OpenAndInvite(gm, beta);

        // As a war's start does: beta embargoes the player's exchange.
        beta.Economy.StockExchange.IssueEmbargo(exchange, false);
        // The embargo removes Beta at once and keeps it from being selected again.
        Assert.Null(exchange.GetMember(beta));
        exchange.TogglePlayerSelection(beta);
        Assert.False(exchange.IsPlayerSelected(beta));
        // From the next recalculation (the month's end) beta's money goes elsewhere.
        gm.StockExchange.RecalculateIncome();
        Assert.Equal(0f, exchange.GetAttractionFactor(beta));
        // With Beta's attraction at zero, the estimate is the player's own GDP x 0.05 alone.
        Assert.Equal(Mathf.FloorToInt(player.Economy.GDP.ParameterValue * 0.05f), exchange.EstimatedMoneyIncome);

        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AMemberWithoutIncomeAndALowShareShowIconsThatOpenTheWindow()
    {
        GlobalManager gm = StartWithProject();
        GlobalPlayer player = gm.Player;
        GlobalPlayer gamma = Other(gm, "GAMMA");
        GlobalPlayer beta = Other(gm, "BETA");
        // Gamma's GDP too small to bring anything; beta's exchange, with the rest of the world's money.
        gamma.Economy.GDP.GdpEqually = 10 - gamma.Economy.GDP.ParameterValue;
        beta.Programs.UnlockProjectOnStart("STOCK_EXCHANGE_PROJECT");
        beta.Economy.StockExchange.ToggleStockExchange(true);
        // Cutting the player's GDP the same way is what leaves the player's exchange with a low
        // share.
        player.Economy.GDP.GdpEqually = 10 - player.Economy.GDP.ParameterValue;
        OpenAndInvite(gm, gamma);
        Assert.Equal(0, player.Economy.StockExchange.GetMember(gamma).IncomeFromMember);

        // The icons appear after some days at normal speed.
        UiTimeControlView.Instance.NormalTime();
        GamePlayer.RunUntil(() => Icon(IconNotificationType.STOCK_EXCHANGE_NO_MEMBER_INCOME) != null
            && Icon(IconNotificationType.STOCK_EXCHANGE_LOW_PERCENTAGE) != null, "stock exchange icons");
        // Each icon is clicked while the window is hidden, so its action alone must show the
        // window.
        Window.HideWindow();
        Icon(IconNotificationType.STOCK_EXCHANGE_NO_MEMBER_INCOME).NotificationAction();
        Assert.True(Window.IsWindowVisible);
        Window.HideWindow();
        Icon(IconNotificationType.STOCK_EXCHANGE_LOW_PERCENTAGE).NotificationAction();
        Assert.True(Window.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ALoadedGameKeepsTheExchangeItsMembersAndIncome()
    {
        GlobalManager gm = StartWithProject();
        GlobalPlayer beta = Other(gm, "BETA");
        OpenAndInvite(gm, beta);
        // The income before saving is the value the loaded game must reproduce.
        int income = gm.Player.Economy.StockExchange.EstimatedMoneyIncome;
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        // The save uses the name prefilled in the input field, and the same name finds the file
        // afterwards.
        string name = UnityUiRoot.Instance.SaveWindow.GetComponentInChildren<InputField>(true).text;
        UnityUiRoot.Instance.SaveWindow.CreateNewSave();
        GamePlayer.RunUntil(() => gm.saver.IsSaveExist(name), "saved");

        // Loading builds a new UI root, so the old one is kept to tell when loading has finished.
        UnityUiRoot before = UnityUiRoot.Instance;
        gm.saver.RefreshSaves();
        gm.saver.LoadedSavedGame(gm.saver.Entries.Single(e => e.FileName == name));
        GamePlayer.RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance != before
            && gm.gameStage == GlobalManager.GameStage.actualyGame, "loaded game");
        // The exchange and Beta are looked up again from the loaded game rather than reused from
        // before the save.
        PlayerStockExchange exchange = gm.Player.Economy.StockExchange;
        Assert.True(exchange.IsStockExchangeOpen, GamePlayer.Errors());
        Assert.NotNull(exchange.GetMember(Other(gm, "BETA")));
        Assert.Equal(income, exchange.EstimatedMoneyIncome);
        File.Delete(gm.saver.GetSavePath(name));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    static UiSideNotificationIcon Icon(IconNotificationType type)
    {
        // Returns the first side icon whose notification has the type, or null; the tests poll it
        // until icons appear.
        return UnityEngine.Object.FindObjectsOfType<UiSideNotificationIcon>().FirstOrDefault(i => i.CurrentNotification.NotificationIconType == type);
    }

    static T GetField<T>(object holder, string name)
    {
        // Reads a private instance field by name through reflection. With a wrong name GetField
        // returns null, and the GetValue call throws.
        return (T)holder.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(holder);
    }
}
