using System;

public class FundingHandler : ActionHandler
{
    public FundingHandler()
    {
        handlerName = "Funding Handler";
        HandlerType = ActionHandler.Type.FundingHandler;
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
