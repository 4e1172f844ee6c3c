using System;

public class NuclearArsenalHandler : ActionHandler
{
    public NuclearArsenalHandler()
    {
        handlerName = "Nuclear Arsenal Handler";
        HandlerType = ActionHandler.Type.NuclearArsenalHandler;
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
