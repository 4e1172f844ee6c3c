using UnityEngine;

/// <summary>
/// The recruitment of UnitHandlerPeaceDefault while at war, by default up to the whole army limit.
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
}
