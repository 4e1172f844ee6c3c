using System;

public class PeaceNegotiationsHandler : ActionHandler
{
    public PeaceNegotiationsHandler()
    {
        handlerName = "Peace Negotiations Handler";
        HandlerType = ActionHandler.Type.PeaceNegotiationsHandler;
    }

    public void HandleInstantAction()
    {
        throw new NotImplementedException();
    }

    public void HandleWarsList(bool afterWin)
    {
        throw new NotImplementedException();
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
