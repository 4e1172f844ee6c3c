/*
 * An AI action handler that, on interval days, pays into each unfinished global funding its player
 * can afford. GetCopyFor gives each AI player its own instance on a new GameObject, and
 * HandleAction then reads the funding manager and the timer on every call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days pays into each running funding, as the funding window's pay-in
/// button does, when the country has the money for it.
/// </summary>
public class FundingHandler : ActionHandler
{
    public int handlerInterval = 10;

    public FundingHandler()
    {
        handlerName = "Funding Handler";
        HandlerType = ActionHandler.Type.FundingHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        FundingHandler copy = handlerObject.AddComponent<FundingHandler>();

        // Only the interval carries over; the copy is then initialized for the given AI player.
        copy.handlerInterval = handlerInterval;

        copy.Initialize(aiPlayer);

        return copy;
    }

    public override void HandleAction()
    {
        GlobalFundingManager fundingManager = GlobalManager.Instance.FundingManager;
        // Nothing is paid when there is no funding manager or the timer does not report the
        // interval as hit.
        if (fundingManager == null || GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval) == false)
        {
            return;
        }

        List<GlobalFunding> fundings = fundingManager.FundingList;
        for (int i = 0; i < fundings.Count; i++)
        {
            // Finished fundings are skipped, and the balance is read again for each funding, so a
            // payment earlier in this loop counts if it lowered the money.
            if (fundings[i].FundingFinished == false && CurrentPlayer.Economy.Money.ParameterValue >= fundings[i].FundingMoneyCost)
            {
                fundings[i].GetFunder(CurrentPlayer).Fund();
            }
        }
    }
}
