using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days declares war, as the declaration window's declare button does, on
/// the first country it may declare war on (casus belli and bad relations, the action points the
/// theatre costs). A war between computer countries gets its theatre at once, set up by the
/// attacker and accepted; a war on the human goes on through the human's declaration popup.
/// </summary>
public class WarDeclarationHandler : ActionHandler
{
    public int handlerInterval = 30;

    public WarDeclarationHandler()
    {
        handlerName = "War Declaration Handler";
        HandlerType = ActionHandler.Type.WarDeclarationHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        WarDeclarationHandler copy = handlerObject.AddComponent<WarDeclarationHandler>();
        copy.handlerInterval = handlerInterval;
        copy.Initialize(aiPlayer);
        return copy;
    }

    public override void HandleAction()
    {
        if (GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval))
        {
            DeclareWar();
        }
    }

    private void DeclareWar()
    {
        WarManager warManager = GlobalManager.Instance.war;
        List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
        for (int i = 0; i < players.Count; i++)
        {
            GlobalPlayer target = players[i];
            if (target == CurrentPlayer || warManager.CountriesIsInWar(CurrentPlayer, target) != null
                || !warManager.CountryCanDeclarateWarToOther(CurrentPlayer, target))
            {
                continue;
            }
            War plannedWar = new War();
            plannedWar.AddAttacker(CurrentPlayer);
            plannedWar.AddDefender(target);
            plannedWar.CheckSimpleWar();
            if (CurrentPlayer.ActionPoints.ParameterValue < warManager.GetWarCreateCostInAP(plannedWar))
            {
                continue;
            }
            War war = warManager.CreateWar(CurrentPlayer, target, true);
            if (war != null && !war.IsPlayerWar)
            {
                war.StartTheatre(TheatreOfWar.ConflictSide.Attacker);
                war.Theatre.TheatreAccept(true);
            }
            return;
        }
    }
}
