using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every handlerInterval days starts the first of the country's projects still to implement that
/// is ready and that the country has the resources for, as the project window's confirm does.
/// Industry programs are left to the industry profile handler.
/// </summary>
public class ProjectHandler : ActionHandler
{
    public int handlerInterval = 10;

    /// <summary>
    /// The country's projects not yet active nor implementing, in the country's order; rebuilt on
    /// the first action and whenever projects are ended from outside (RecalculateImplementedProjects).
    /// </summary>
    private List<Project> ProjectsToImplement { get; set; }

    public ProjectHandler()
    {
        handlerName = "Project Handler";
        HandlerType = ActionHandler.Type.ProjectHandler;
    }

    public void RecalculateImplementedProjects()
    {
        ProjectsToImplement = new List<Project>();
        List<Project> projects = CurrentPlayer.Programs.Projects;
        for (int i = 0; i < projects.Count; i++)
        {
            Project project = projects[i];
            if (project != null && project.IsIndustryProgram == false && project.IsProjectActive == false && project.State != Program.ProgramState.Inplementing)
            {
                ProjectsToImplement.Add(project);
            }
        }
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        GameObject handlerObject = new GameObject();
        ProjectHandler copy = handlerObject.AddComponent<ProjectHandler>();

        copy.handlerInterval = handlerInterval;

        copy.Initialize(aiPlayer);

        return copy;
    }

    public override void HandleAction()
    {
        if (GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval) == false)
        {
            return;
        }
        if (ProjectsToImplement == null)
        {
            RecalculateImplementedProjects();
        }

        for (int i = 0; i < ProjectsToImplement.Count; i++)
        {
            Project project = ProjectsToImplement[i];
            if (project.IsProjectReadyToActivation && project.HaveResources(CurrentPlayer, null))
            {
                if (CurrentPlayer.Programs.StartProject(project))
                {
                    ProjectsToImplement.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
