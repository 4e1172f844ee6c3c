using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The recruitment of UnitHandlerPeaceDefault while at war, by default up to the whole army limit;
/// and each day the units that can go are sent to the theatres of the wars the country leads, as
/// the create-theatre window's unit rows send them.
/// </summary>
public class UnitHandlerWarDefault : UnitHandlerPeaceDefault
{
    public UnitHandlerWarDefault()
    {
        handlerName = "Unit Handler War Default";
        HandlerType = ActionHandler.Type.UnitHandlerWarDefault;
        armyLimitPercentage = 1f;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        UnitHandlerWarDefault copy = handlerObject.AddComponent<UnitHandlerWarDefault>();
        CopyValuesTo(copy);
        copy.Initialize(aiPlayer);
        return copy;
    }

    public override void HandleAction()
    {
        base.HandleAction();
        SendUnitsToTheatres();
    }

    private void SendUnitsToTheatres()
    {
        List<War> wars = CurrentPlayer.RunningWars;
        List<MilitaryUnit> units = GlobalManager.Instance.data.units;
        for (int i = 0; i < wars.Count; i++)
        {
            TheatreOfWar theatre = wars[i].Theatre;
            if (theatre == null || theatre.TheatreState == TheatreOfWar.State.WasFinished || theatre.TheatreState == TheatreOfWar.State.WasEnded)
            {
                continue;
            }
            TheatreParticipator participator = theatre.GetParticipator(CurrentPlayer);
            if (participator == null || participator.Player != CurrentPlayer)
            {
                continue;
            }
            for (int j = 0; j < units.Count; j++)
            {
                int number = participator.CurrentArmy.GetUnitsNrToTransport(true, units[j], theatre);
                if (number > 0)
                {
                    participator.AddUnitsToTheatre(units[j], number);
                }
            }
        }
    }
}
