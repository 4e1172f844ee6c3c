using System;

public class PeaceNegotiationsDumbHandler : ActionHandler
{
    public PeaceNegotiationsDumbHandler()
    {
        handlerName = "Peace Negotiations Dumb Handler";
        HandlerType = ActionHandler.Type.PeaceNegotiationsDumbHandler;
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
