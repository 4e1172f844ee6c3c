using System;

public class StockExchangeHandler : ActionHandler
{
    public StockExchangeHandler()
    {
        handlerName = "Stock Exchange Handler";
        HandlerType = ActionHandler.Type.StockExchangeHandler;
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
