using System;

public class UnitHandlerWarDefault : ActionHandler
{
    public UnitHandlerWarDefault()
    {
        handlerName = "Unit Handler War Default";
        HandlerType = ActionHandler.Type.UnitHandlerWarDefault;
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
