using System;

public class UnitHandlerPeaceDefault : ActionHandler
{
    public UnitHandlerPeaceDefault()
    {
        handlerName = "Unit Handler Peace Default";
        HandlerType = ActionHandler.Type.UnitHandlerPeaceDefault;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        throw new NotImplementedException();
    }

    public override void HandleAction()
    {
        throw new NotImplementedException();
    }
}
