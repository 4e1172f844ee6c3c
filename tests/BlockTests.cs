using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Blocs: the starting bloc, creating, joining and leaving through the bloc window, integrators.
public class BlockTests : IDisposable
{
    public BlockTests()
    {
        // Same reset as in the constructor, so frames and exceptions don't carry into the next
        // test.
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

    // Beta leads the scenario's starting bloc with Gamma.
    static GlobalManager StartBeta()
    {
        // Unlike the army tests, the game runs at fast speed, and RunDays below relies on that
        // rather than setting the speed itself.
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("BETA");
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(5);
        return gm;
    }

    // What a player closes first: popups are confirmed, an event gets its first option.
    static void DismissWindows()
    {
        // At most five rounds, so a window that never closes can't hang the test.
        for (int n = 0; n < 5 && UnityUiRoot.Instance.WindowsManager.WindowIsVisible; n++)
        {
            UiPopup popup = UnityUiRoot.Instance.PopupWindow;
            if (popup.IsWindowVisible) popup.ClickOk();
            UiEventWindow ev = UnityUiRoot.Instance.EventWindow;
            // The first active option is chosen, so hidden options are never picked.
            if (ev != null && ev.IsWindowVisible) ev.GetComponentsInChildren<UiEventOption>().First(o => o.gameObject.activeSelf).SelectOption();
            PlayerLoopRunner.RunFrames(2);
        }
    }

    // The circle menu on a country, its diplomatic submenu, then the shown bloc button (of the mode asked).
    static void ClickBlockButton(string countryId, bool blockWindowButton)
    {
        // Open windows are closed first so they don't cover the circle menu.
        DismissWindows();
        GlobalManager.Instance.camSelector.SelectProvince(P(countryId).CapialProvince);
        UnityUiRoot.Instance.TryShowCircularMenu(true);
        PlayerLoopRunner.RunFrames(2);
        UnityEngine.Object.FindObjectOfType<UiCircleOpenOtherMenu>().ButtonAction();
        PlayerLoopRunner.RunFrames(2);
        UiCircleBlockOperation button = UnityEngine.Object.FindObjectsOfType<UiCircleBlockOperation>()
            .Single(b => b.gameObject.name == (blockWindowButton ? "BlockWindow" : "BlockOperation"));
        button.ButtonAction();
        PlayerLoopRunner.RunFrames(2);
    }

    // The bloc button on a country: the bloc window for the operation offered.
    internal static UiBlockJoinWindow BlockButtonOn(string countryId)
    {
        ClickBlockButton(countryId, false);
        return UnityUiRoot.Instance.BlockJoiWindow;
    }

    static void RunDays(int days)
    {
        Timer timer = GlobalManager.Instance.timer;
        int end = timer.GetCurentTime() + days;
        GamePlayer.RunUntil(() => timer.GetCurentTime() >= end, days + " days");
    }

    internal static void Accept(UiBlockJoinWindow window)
    {
        window.BlockOperationAccept();
        PlayerLoopRunner.RunFrames(2);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        // A result popup may or may not follow; it is confirmed only when shown.
        if (popup.IsWindowVisible) popup.ClickOk();
        PlayerLoopRunner.RunFrames(2);
    }

    [Fact]
    public void PlayerCreatesABlockAnotherJoinsAndAMemberLeaves()
    {
        GlobalManager gm = StartBeta();
        GlobalPlayer beta = gm.Player, alpha = P("ALPHA"), gamma = P("GAMMA");
        RelationManager rel = gm.relations;
        Block start = beta.MemberOfBlock;
        Assert.Equal("Southern Pact", start.BlockName);
        Assert.Same(start, gamma.MemberOfBlock);

        // Detaching Gamma leaves Beta alone: the starting bloc is dissolved.
        UiBlockJoinWindow window = BlockButtonOn("GAMMA");
        Assert.True(window.IsWindowVisible);
        Assert.Equal(BlockManager.BlockOperation.DetachFrom, window.BlockData.operationType);
        Accept(window);
        Assert.Null(beta.MemberOfBlock);
        Assert.Null(gamma.MemberOfBlock);
        Assert.DoesNotContain(start, gm.blocks.Blocks);

        // A new bloc with Alpha, at its money and action point cost.
        int money = beta.Economy.Money.ParameterValue, ap = beta.ActionPoints.ParameterValue;
        // The relation is read before creation to check the leader's join bonus exactly.
        float alphaBeta = rel.GetPlayerRelation(alpha, beta);
        window = BlockButtonOn("ALPHA");
        Assert.Equal(BlockManager.BlockOperation.CreateNew, window.BlockData.operationType);
        Assert.True(window.BlockData.AllowToApplyOperation);
        Accept(window);
        Block block = beta.MemberOfBlock;
        Assert.NotNull(block);
        Assert.Same(beta, block.Leader);
        Assert.Same(block, alpha.MemberOfBlock);
        Assert.Equal(money - gm.blocks.creationMonyCost, beta.Economy.Money.ParameterValue);
        Assert.Equal(ap - gm.blocks.creationAPtCost, beta.ActionPoints.ParameterValue);
        Assert.Equal(alphaBeta + rel.joinLeaveBlockRelationsLeader, rel.GetPlayerRelation(alpha, beta));

        // Gamma is invited: refused while the leader's cooldown after a new member runs, then joins;
        // the leader now pays the bloc's upkeep.
        window = BlockButtonOn("GAMMA");
        Assert.Equal(BlockManager.BlockOperation.InviteTo, window.BlockData.operationType);
        // Accepting a disallowed operation must change nothing: Gamma stays outside the bloc.
        Assert.False(window.BlockData.AllowToApplyOperation);
        Accept(window);
        Assert.Null(gamma.MemberOfBlock);
        // Waiting out the leader's cooldown makes the invitation allowed.
        RunDays(gm.blocks.cooldownAfterBlockJoiningNewCountry);
        window = BlockButtonOn("GAMMA");
        Assert.True(window.BlockData.AllowToApplyOperation);
        Accept(window);
        Assert.Same(block, gamma.MemberOfBlock);
        Assert.Equal(3, block.PlayersInBlock.Count);
        Assert.Contains(gm.notificationCenter.HintNotifications, n => n is HintNotification h
            && h.NotificationTitle == gm.notificationCenter.HintsLocalizationKeys.AddCountryToBlock && h.FirstString == "Gamma");
        // The upkeep is a share of the members' GDP, excluding the leader's own. For example, GDPs
        // of 100 and 200 at 0.05 give Mathf.RoundToInt(15) = 15.
        int upkeep = Mathf.RoundToInt((alpha.Economy.GDP.ParameterValue + gamma.Economy.GDP.ParameterValue) * gm.blocks.maintenceMoneyPercentGPD);
        Assert.Equal(upkeep, gm.PlayerInfo.GetPlayerBlockMaintence(true));

        // Alpha is detached: its membership ends and the bloc relation with the leader is gone
        // (a critical-relations event answered meanwhile may have moved the rest).
        float inBloc = rel.GetPlayerRelation(alpha, beta);
        window = BlockButtonOn("ALPHA");
        Assert.Equal(BlockManager.BlockOperation.DetachFrom, window.BlockData.operationType);
        Accept(window);
        Assert.Null(alpha.MemberOfBlock);
        Assert.Equal(2, block.PlayersInBlock.Count);
        Assert.Equal(inBloc - rel.joinLeaveBlockRelationsLeader, rel.GetPlayerRelation(alpha, beta));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    // The bloc window button on a fellow member: the bloc's integration window.
    static UiBlockIntegrationWindow BlockWindowOn(string countryId)
    {
        ClickBlockButton(countryId, true);
        return UnityUiRoot.Instance.BlockWindow;
    }

    [Fact]
    public void IntegratorActivatesItsBonusStandsAndStopsIntoCooldown()
    {
        GlobalManager gm = StartBeta();
        GlobalPlayer beta = gm.Player, gamma = P("GAMMA");
        Block block = beta.MemberOfBlock;
        BlockIntergrator integrator = gm.blocks.Integrators.Single();
        // Read before activation, to check the integrator's added relation and its removal later.
        float needed = block.MinimumNeededRelation;

        UiBlockIntegrationWindow window = BlockWindowOn("GAMMA");
        Assert.True(window.IsWindowVisible, GamePlayer.Errors());
        // The members' rows leave out the leader.
        GamePlayer.RunUntil(() => window.GetComponentsInChildren<UiBlockMemberView>().Length == 1, "member rows");
        Assert.Contains(window.GetComponentInChildren<UiBlockMemberView>().GetComponentsInChildren<Text>(), t => t.text == "Gamma");
        window.ActiveCurrentIntergrator();
        Assert.Equal(BlockIntergrator.State.inplementing, integrator.CurrState);

        // Its side icon cancels it, once confirmed.
        GamePlayer.RunUntil(() => UnityEngine.Object.FindObjectOfType<UiBlockIntegratorNotificationIcon>() != null, "integrator icon");
        UnityEngine.Object.FindObjectOfType<UiBlockIntegratorNotificationIcon>().NotificationAction();
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        // Cancelling during implementation goes straight back to ready, with no cooldown and no
        // current integrator.
        Assert.Equal(BlockIntergrator.State.ready, integrator.CurrState);
        Assert.Null(gm.blocks.CurrentBlockIntegrator);

        window.ActiveCurrentIntergrator();
        Assert.Same(integrator, gm.blocks.CurrentBlockIntegrator);
        // One day past the implementation duration, the integrator becomes active.
        RunDays(gm.blocks.itegratorInplementationDuration + 1);
        Assert.Equal(BlockIntergrator.State.active, integrator.CurrState);
        Assert.Null(gm.blocks.CurrentBlockIntegrator);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        Assert.True(popup.IsWindowVisible);
        popup.ClickOk();
        Assert.Equal(needed + integrator.addedMinimalBlockRelation, block.MinimumNeededRelation);
        Assert.Equal(0.5f, beta.Economy.GDP.GdpFromBlockIntegrationModifier);
        // Gamma's HDI share is a fifth of its basic plus modified HDI: 60 + 10 gives
        // Mathf.RoundToInt(14) = 14.
        int hdiPart = Mathf.RoundToInt((gamma.Economy.HDI.HdiLevelBasic + gamma.Economy.HDI.HdiLevelMod) * 0.2f);
        Assert.Equal(hdiPart, beta.Economy.HDI.HdiValueFromBlockIntegration);
        // An active integrator does not end by itself; 40 days later its effects remain.
        RunDays(40);
        Assert.Equal(BlockIntergrator.State.active, integrator.CurrState);
        Assert.Equal(0.5f, beta.Economy.GDP.GdpFromBlockIntegrationModifier);

        // Stopping it from its list entry ends its effects and starts the cooldown; then it is ready again.
        window.GetComponentInChildren<UiBlockIntegratorView>().ActiveIntergrator();
        Assert.Equal(BlockIntergrator.State.cooldown, integrator.CurrState);
        Assert.Equal(needed, block.MinimumNeededRelation);
        Assert.Equal(0f, beta.Economy.GDP.GdpFromBlockIntegrationModifier);
        // A game saved in the cooldown and loaded back ends it as well.
        string save = SaveTests.SaveFromPauseMenu();
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        SaveTests.Rows().Single(r => r.CurrentSave.FileName == save).LoadSaveEntry();
        SaveTests.WaitForLoadedGame(gm);
        // Loading replaces the bloc objects, so the integrator is looked up again.
        integrator = gm.blocks.Integrators.Single();
        Assert.Equal(BlockIntergrator.State.cooldown, integrator.CurrState);
        // Time is set to fast again before waiting out the cooldown.
        UiTimeControlView.Instance.FastTime();
        RunDays(gm.blocks.cooldownAfterIntegratorEnd + 1);
        Assert.Equal(BlockIntergrator.State.ready, integrator.CurrState);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void LeaderRenamesTheBlocFromItsWindowAndRestoresTheStartingName()
    {
        GlobalManager gm = StartBeta();
        Block block = gm.Player.MemberOfBlock;
        UiBlockIntegrationWindow window = BlockWindowOn("GAMMA");
        PlayerLoopRunner.RunFrames(2);
        UiBlockMember info = window.GetComponentInChildren<UiBlockMember>();
        Assert.Equal("Southern Pact", info.Label.text);
        Assert.Equal("-" + gm.PlayerInfo.GetPlayerBlockMaintence(true), window.GetComponentInChildren<UiBlockCost>().Label.text);

        info.ShowBlocChangeNameWindow();
        UiBlockChangeNameWindow rename = UnityUiRoot.Instance.BlockChangeNameWindow;
        Assert.True(rename.IsWindowVisible);
        InputField field = rename.GetComponentInChildren<InputField>(true);
        Assert.Equal("Southern Pact", field.text);
        // A name must begin with a letter.
        field.text = "1 Beta Union";
        Assert.Equal("Beta Union", field.text);
        rename.ConfirmBlocChangeName();
        Assert.False(rename.IsWindowVisible);
        Assert.Equal("Beta Union", block.BlockName);
        // The label refreshes over frames, so the test waits for it.
        GamePlayer.RunUntil(() => info.Label.text == "Beta Union", "the new name shown");

        rename.ShowWindow();
        rename.RestoreDefaultName();
        rename.ConfirmBlocChangeName();
        Assert.Equal("Southern Pact", block.BlockName);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void RefusedOfferKeepsItsCostAndPutsTheLeaderOnCooldown()
    {
        GlobalManager gm = StartBeta();
        GlobalPlayer beta = gm.Player, alpha = P("ALPHA");
        Accept(BlockButtonOn("GAMMA"));
        Assert.Null(beta.MemberOfBlock);

        // No chance of success: the roll refuses.
        gm.blocks.sameCivilizaitonAdditionalProbability = -1000;
        int money = beta.Economy.Money.ParameterValue;
        UiBlockJoinWindow window = BlockButtonOn("ALPHA");
        window.BlockOperationAccept();
        PlayerLoopRunner.RunFrames(2);
        Assert.Null(beta.MemberOfBlock);
        Assert.Null(alpha.MemberOfBlock);
        // A refused creation still costs the money.
        Assert.Equal(money - gm.blocks.creationMonyCost, beta.Economy.Money.ParameterValue);
        // The leader's next bloc operation becomes available CooldownAfterInvitationFailure days
        // from today.
        Assert.Equal(gm.timer.GetCurentTime() + gm.blocks.CooldownAfterInvitationFailure, beta.DayWhenJoiningToBlockWillBeAvailable);
        Assert.True(UnityUiRoot.Instance.PopupWindow.IsWindowVisible);
        Assert.Contains(gm.notificationCenter.HintNotifications, n => n.NotificationTitle.Contains("Alpha"));
        Assert.False(BlockButtonOn("ALPHA").BlockData.AllowToApplyOperation);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AnAiLeaderInvitesThePlayerWhoRefusesThenAccepts()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        UiTimeControlView.Instance.FastTime();
        GlobalPlayer alpha = gm.Player, beta = P("BETA");
        Block block = beta.MemberOfBlock;

        // The AI leader's invitation asks the player; No puts the leader on cooldown.
        gm.blocks.AddPlayerToBlock(beta, alpha);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        Assert.True(popup.IsWindowVisible);
        popup.ClickNo();
        Assert.Null(alpha.MemberOfBlock);
        Assert.Equal(gm.timer.GetCurentTime() + gm.blocks.CooldownAfterInvitationFailure, beta.DayWhenJoiningToBlockWillBeAvailable);
        // During the leader's cooldown a new invitation shows no popup at all.
        gm.blocks.AddPlayerToBlock(beta, alpha);
        Assert.False(popup.IsWindowVisible);

        RunDays(gm.blocks.CooldownAfterInvitationFailure);
        gm.blocks.AddPlayerToBlock(beta, alpha);
        popup.ClickYes();
        Assert.Same(block, alpha.MemberOfBlock);
        Assert.Equal(3, block.PlayersInBlock.Count);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void PlayerJoinsTheStartingBlocAndLeavesIt()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        PlayerLoopRunner.RunFrames(5);
        GlobalPlayer alpha = gm.Player, beta = P("BETA");
        Block block = beta.MemberOfBlock;
        float before = gm.relations.GetPlayerRelation(alpha, beta);

        UiBlockJoinWindow window = BlockButtonOn("BETA");
        Assert.Equal(BlockManager.BlockOperation.JoinTo, window.BlockData.operationType);
        Accept(window);
        Assert.Same(block, alpha.MemberOfBlock);
        Assert.Equal(before + gm.relations.joinLeaveBlockRelationsLeader, gm.relations.GetPlayerRelation(alpha, beta));

        window = BlockButtonOn("BETA");
        Assert.Equal(BlockManager.BlockOperation.LeaveFrom, window.BlockData.operationType);
        Accept(window);
        Assert.Null(alpha.MemberOfBlock);
        Assert.Equal(2, block.PlayersInBlock.Count);
        // Leaving takes back exactly the relation bonus that joining gave.
        Assert.Equal(before, gm.relations.GetPlayerRelation(alpha, beta));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
