using System;

public class NuclearAttackHandler : ActionHandler
{
    public NuclearAttackHandler()
    {
        handlerName = "Nuclear Attack Handler";
        HandlerType = ActionHandler.Type.NuclearAttackHandler;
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
