using System;

public class SpyActionsHandler : ActionHandler
{
    public SpyActionsHandler()
    {
        handlerName = "Spy Actions Handler";
        HandlerType = ActionHandler.Type.SpyActionsHandler;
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
