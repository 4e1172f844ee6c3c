using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days, when the country may launch (no attack prepared or cooling down),
/// prepares the first attack offered in its running wars that its warheads cover, as the nuclear
/// window's attack rows do.
/// </summary>
public class NuclearAttackHandler : ActionHandler
{
    public int handlerInterval = 10;

    public NuclearAttackHandler()
    {
        handlerName = "Nuclear Attack Handler";
        HandlerType = ActionHandler.Type.NuclearAttackHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        NuclearAttackHandler copy = handlerObject.AddComponent<NuclearAttackHandler>();
        copy.handlerInterval = handlerInterval;
        copy.Initialize(aiPlayer);
        return copy;
    }

    public override void HandleAction()
    {
        PlayerNuclearPotential potential = CurrentPlayer.NuclearPotential;
        if (!GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval) || !potential.IsNuclearAttackAvailableToUse())
        {
            return;
        }
        List<War> wars = CurrentPlayer.RunningWars;
        for (int i = 0; i < wars.Count; i++)
        {
            NuclearAttackOpponent opponent = potential.GetNuclearOpponent(wars[i]);
            if (opponent == null)
            {
                continue;
            }
            List<NuclearAttackBase> attacks = opponent.AvailableAttacks;
            for (int j = 0; j < attacks.Count; j++)
            {
                if (potential.WarheadsNumber >= attacks[j].WarheadsToUse)
                {
                    attacks[j].DaysToActivation = 0;
                    attacks[j].WarheadsUsedToAttack = attacks[j].WarheadsToUse;
                    potential.SetAttackPreparation(attacks[j]);
                    return;
                }
            }
        }
    }
}
