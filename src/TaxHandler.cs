using System;

public class TaxHandler : ActionHandler
{
    public TaxHandler()
    {
        handlerName = "Tax Handler";
        HandlerType = ActionHandler.Type.TaxHandler;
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
