using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days starts, in each running theatre of a war the country leads, the
/// operation with the best advantage (TheatreParticipator.GetBestOperationToStart) when its side
/// runs none, as the running theatre window's operation button does.
/// </summary>
public class OperationHandlerNeutral : ActionHandler
{
    public int handlerInterval = 1;

    public OperationHandlerNeutral()
    {
        handlerName = "Operation Handler Neutral";
        HandlerType = ActionHandler.Type.OperationHandlerNeutral;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        OperationHandlerNeutral copy = handlerObject.AddComponent<OperationHandlerNeutral>();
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
        List<War> wars = CurrentPlayer.RunningWars;
        for (int i = 0; i < wars.Count; i++)
        {
            TheatreOfWar theatre = wars[i].Theatre;
            if (theatre == null || theatre.TheatreState != TheatreOfWar.State.WasStarted)
            {
                continue;
            }
            TheatreParticipator participator = theatre.GetParticipator(CurrentPlayer);
            if (participator == null || participator.Player != CurrentPlayer || participator.CurrentOperation != null)
            {
                continue;
            }
            Operation operation = participator.GetBestOperationToStart();
            if (operation != null)
            {
                theatre.StartOperation(operation, participator);
            }
        }
    }
}
