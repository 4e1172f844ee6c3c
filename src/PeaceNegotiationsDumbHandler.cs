/*
 * Every handlerInterval days, walks a copy of the country's running wars, takes the negotiation of
 * the side it leads, and skips internal or terror wars, non-idle negotiations and those that may
 * not propose. Each remaining war gets a white peace proposal through the same three negotiation
 * calls that PeaceNegotiationsHandler.Propose uses.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The plain peace negotiations: every handlerInterval days proposes a white peace in each war
/// the country leads, whatever the war score, when the negotiation may propose.
/// </summary>
public class PeaceNegotiationsDumbHandler : ActionHandler
{
    public int handlerInterval = 30;

    public PeaceNegotiationsDumbHandler()
    {
        handlerName = "Peace Negotiations Dumb Handler";
        HandlerType = ActionHandler.Type.PeaceNegotiationsDumbHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        PeaceNegotiationsDumbHandler copy = handlerObject.AddComponent<PeaceNegotiationsDumbHandler>();
        copy.handlerInterval = handlerInterval;
        copy.Initialize(aiPlayer);
        return copy;
    }

    public override void HandleAction()
    {
        if (!GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval))
        {
            return;
        }
        // Iterating over a copy keeps the loop valid if RunningWars changes during it, and the
        // Contains check below skips a war that is no longer running.
        List<War> wars = new List<War>(CurrentPlayer.RunningWars);
        for (int i = 0; i < wars.Count; i++)
        {
            War war = wars[i];
            // Null when the country leads neither side, and the check below then skips the war.
            PeaceNegotiation negotiation = war.AttackersLider == CurrentPlayer ? war.PeaceNegotiationAttacker
                : war.DefendersLider == CurrentPlayer ? war.PeaceNegotiationDefender : null;
            if (war.IsInternalWar || war.IsTerrorWar || negotiation == null || !CurrentPlayer.RunningWars.Contains(war)
                || negotiation.DecisionState != PeaceNegotiation.ProposeState.Idle || !negotiation.CanMakePropose())
            {
                continue;
            }
            // The proposal is opened, the category is set and only then checked, in the same order
            // as PeaceNegotiationsHandler.Propose.
            negotiation.PeacePropose();
            negotiation.SelectCategory(PeaceNegotiation.PeacePropoposeCategory.WhitePeace);
            negotiation.CheckPeacePropose();
        }
    }
}
