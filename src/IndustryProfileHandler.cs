using System;

public class IndustryProfileHandler : ActionHandler
{
    public IndustryProfileHandler()
    {
        handlerName = "Industry Profile Handler";
        HandlerType = ActionHandler.Type.IndustryProfileHandler;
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
