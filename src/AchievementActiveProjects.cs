using System;

/// <summary>
/// Unlocked when the human has at least this many active national projects.
/// </summary>
[Serializable]
public class AchievementActiveProjects : Achievement
{
    public int projectsCount;

    public override bool IsAchieved(GlobalPlayer player)
    {
        return player.Programs.Projects.FindAll(project => project.State == Program.ProgramState.Active).Count >= projectsCount;
    }
}
