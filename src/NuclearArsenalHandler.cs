using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days, while the country's nuclear potential is active, orders
/// warheadsPerAction warheads, as the nuclear window's build button does, until the arsenal with
/// the warheads being built reaches warheadsLimit.
/// </summary>
public class NuclearArsenalHandler : ActionHandler
{
    public int warheadsPerAction = 1;
    public int warheadsLimit = 2;
    public int handlerInterval = 10;

    public NuclearArsenalHandler()
    {
        handlerName = "Nuclear Arsenal Handler";
        HandlerType = ActionHandler.Type.NuclearArsenalHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        NuclearArsenalHandler copy = handlerObject.AddComponent<NuclearArsenalHandler>();
        copy.warheadsPerAction = warheadsPerAction;
        copy.warheadsLimit = warheadsLimit;
        copy.handlerInterval = handlerInterval;
        copy.Initialize(aiPlayer);
        return copy;
    }

    public override void HandleAction()
    {
        PlayerNuclearPotential potential = CurrentPlayer.NuclearPotential;
        if (!GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval) || !potential.IsNuclearPotentialActive)
        {
            return;
        }
        int warheads = potential.WarheadsNumber;
        List<PlayerNuclearPotential.WarheadBuildingTask> tasks = potential.GetBuildingTasks();
        for (int i = 0; i < tasks.Count; i++)
        {
            warheads += tasks[i].Amount;
        }
        int amount = Mathf.Min(warheadsPerAction, warheadsLimit - warheads);
        if (amount > 0)
        {
            potential.BuildWarheads(amount);
        }
    }
}
