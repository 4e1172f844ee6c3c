using System;

public class ProjectHandler : ActionHandler
{
    public ProjectHandler()
    {
        handlerName = "Project Handler";
        HandlerType = ActionHandler.Type.ProjectHandler;
    }

    public void RecalculateImplementedProjects()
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
