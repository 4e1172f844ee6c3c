using System;

public class OperationHandlerNeutral : ActionHandler
{
    public OperationHandlerNeutral()
    {
        handlerName = "Operation Handler Neutral";
        HandlerType = ActionHandler.Type.OperationHandlerNeutral;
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
