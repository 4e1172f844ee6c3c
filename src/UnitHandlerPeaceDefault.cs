using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days recruits units, as the unit window's buy button does, while the army
/// with the units in recruitment stays below armyLimitPercentage of its size limit: the first unit
/// type of the game data that the country can buy, one unit a time, up to unitsPerAction.
/// </summary>
public class UnitHandlerPeaceDefault : ActionHandler
{
    public float armyLimitPercentage = 0.5f;
    public int unitsPerAction = 1;
    public int handlerInterval = 10;

    public UnitHandlerPeaceDefault()
    {
        handlerName = "Unit Handler Peace Default";
        HandlerType = ActionHandler.Type.UnitHandlerPeaceDefault;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        UnitHandlerPeaceDefault copy = handlerObject.AddComponent<UnitHandlerPeaceDefault>();
        CopyValuesTo(copy);
        copy.Initialize(aiPlayer);
        return copy;
    }

    public override void HandleAction()
    {
        if (GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval))
        {
            RecruitUnits();
        }
    }

    protected void CopyValuesTo(UnitHandlerPeaceDefault copy)
    {
        copy.armyLimitPercentage = armyLimitPercentage;
        copy.unitsPerAction = unitsPerAction;
        copy.handlerInterval = handlerInterval;
    }

    private void RecruitUnits()
    {
        Army army = CurrentPlayer.Army;
        List<MilitaryUnit> units = GlobalManager.Instance.data.units;
        for (int bought = 0; bought < unitsPerAction; bought++)
        {
            if (army.ArmyPower.ParameterValue + army.GetUnitNumberInBuild() >= army.ArmyPower.TotalPowerLimit * armyLimitPercentage)
            {
                return;
            }
            int inBuild = army.GetUnitNumberInBuild();
            for (int i = 0; i < units.Count && army.GetUnitNumberInBuild() == inBuild; i++)
            {
                army.BuyUnit(units[i]);
            }
            if (army.GetUnitNumberInBuild() == inBuild)
            {
                return;
            }
        }
    }
}
