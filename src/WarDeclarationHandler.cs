using System;

public class WarDeclarationHandler : ActionHandler
{
    public WarDeclarationHandler()
    {
        handlerName = "War Declaration Handler";
        HandlerType = ActionHandler.Type.WarDeclarationHandler;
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
