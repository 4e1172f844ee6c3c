using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Blocs: the starting bloc, creating, joining and leaving through the bloc window, integrators.
public class BlockTests : IDisposable
{
    public BlockTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalPlayer P(string id)
    {
        return GlobalManager.Instance.Countries.GetPlayerFromCountryId(id);
    }

    // Beta leads the scenario's starting bloc with Gamma.
    static GlobalManager StartBeta()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("BETA");
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(5);
        return gm;
    }

    // The bloc button of the circle menu on a country: opens the bloc window for the operation offered.
    static UiBlockJoinWindow BlockButtonOn(string countryId)
    {
        GlobalManager gm = GlobalManager.Instance;
        gm.camSelector.SelectProvince(P(countryId).CapialProvince);
        gm.blocks.ShowBlockWindow(gm.Player, P(countryId), gm.blocks.GetBlockOperationFromPlayers(gm.Player, P(countryId)));
        PlayerLoopRunner.RunFrames(2);
        return UnityUiRoot.Instance.BlockJoiWindow;
    }

    static void RunDays(int days)
    {
        Timer timer = GlobalManager.Instance.timer;
        int end = timer.GetCurentTime() + days;
        GamePlayer.RunUntil(() => timer.GetCurentTime() >= end, days + " days");
    }

    static void Accept(UiBlockJoinWindow window)
    {
        window.BlockOperationAccept();
        PlayerLoopRunner.RunFrames(2);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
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
        Assert.False(window.BlockData.AllowToApplyOperation);
        Accept(window);
        Assert.Null(gamma.MemberOfBlock);
        RunDays(gm.blocks.cooldownAfterBlockJoiningNewCountry);
        window = BlockButtonOn("GAMMA");
        Assert.True(window.BlockData.AllowToApplyOperation);
        Accept(window);
        Assert.Same(block, gamma.MemberOfBlock);
        Assert.Equal(3, block.PlayersInBlock.Count);
        int upkeep = Mathf.RoundToInt((alpha.Economy.GDP.ParameterValue + gamma.Economy.GDP.ParameterValue) * gm.blocks.maintenceMoneyPercentGPD);
        Assert.Equal(upkeep, gm.PlayerInfo.GetPlayerBlockMaintence(true));

        // Alpha is detached: its membership ends and the bloc relation with the leader is gone.
        window = BlockButtonOn("ALPHA");
        Assert.Equal(BlockManager.BlockOperation.DetachFrom, window.BlockData.operationType);
        Accept(window);
        Assert.Null(alpha.MemberOfBlock);
        Assert.Equal(2, block.PlayersInBlock.Count);
        Assert.Equal(alphaBeta, rel.GetPlayerRelation(alpha, beta));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    // The bloc button of the circle menu on a fellow member: the bloc's integration window.
    static UiBlockIntegrationWindow BlockWindowOn(string countryId)
    {
        GlobalManager gm = GlobalManager.Instance;
        gm.camSelector.SelectProvince(P(countryId).CapialProvince);
        UiBlockIntegrationWindow w = UnityUiRoot.Instance.BlockWindow;
        w.CurrBlock = gm.Player.MemberOfBlock;
        w.Show();
        PlayerLoopRunner.RunFrames(2);
        return UnityUiRoot.Instance.BlockWindow;
    }

    [Fact]
    public void IntegratorActivatesItsBonusStandsAndStopsIntoCooldown()
    {
        GlobalManager gm = StartBeta();
        GlobalPlayer beta = gm.Player, gamma = P("GAMMA");
        Block block = beta.MemberOfBlock;
        BlockIntergrator integrator = gm.blocks.Integrators.Single();
        float needed = block.MinimumNeededRelation;

        UiBlockIntegrationWindow window = BlockWindowOn("GAMMA");
        Assert.True(window.IsWindowVisible, GamePlayer.Errors());
        Assert.Empty(PlayerLoopRunner.Exceptions);
        window.ActiveCurrentIntergrator();
        Assert.Equal(BlockIntergrator.State.inplementing, integrator.CurrState);

        // Its side icon cancels it, once confirmed.
        GamePlayer.RunUntil(() => UnityEngine.Object.FindObjectOfType<UiBlockIntegratorNotificationIcon>() != null, "integrator icon");
        UnityEngine.Object.FindObjectOfType<UiBlockIntegratorNotificationIcon>().NotificationAction();
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        Assert.Equal(BlockIntergrator.State.ready, integrator.CurrState);
        Assert.Null(gm.blocks.CurrentBlockIntegrator);

        window.ActiveCurrentIntergrator();
        Assert.Same(integrator, gm.blocks.CurrentBlockIntegrator);
        RunDays(gm.blocks.itegratorInplementationDuration + 1);
        Assert.Equal(BlockIntergrator.State.active, integrator.CurrState);
        Assert.Null(gm.blocks.CurrentBlockIntegrator);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        Assert.True(popup.IsWindowVisible);
        popup.ClickOk();
        Assert.Equal(needed + integrator.addedMinimalBlockRelation, block.MinimumNeededRelation);
        Assert.Equal(0.5f, beta.Economy.GDP.GdpFromBlockIntegrationModifier);
        int hdiPart = Mathf.RoundToInt((gamma.Economy.HDI.HdiLevelBasic + gamma.Economy.HDI.HdiLevelMod) * 0.2f);
        Assert.Equal(hdiPart, beta.Economy.HDI.HdiValueFromBlockIntegration);
        RunDays(40);
        Assert.Equal(BlockIntergrator.State.active, integrator.CurrState);
        Assert.Equal(0.5f, beta.Economy.GDP.GdpFromBlockIntegrationModifier);

        // Stopping it ends its effects and starts the cooldown; then it is ready again.
        window.ActiveCurrentIntergrator();
        Assert.Equal(BlockIntergrator.State.cooldown, integrator.CurrState);
        Assert.Equal(needed, block.MinimumNeededRelation);
        Assert.Equal(0f, beta.Economy.GDP.GdpFromBlockIntegrationModifier);
        RunDays(gm.blocks.cooldownAfterIntegratorEnd + 1);
        Assert.Equal(BlockIntergrator.State.ready, integrator.CurrState);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
