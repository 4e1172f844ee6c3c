using System;

/// <summary>
/// Unlocked when the human has at least this many active unique national projects.
/// </summary>
[Serializable]
public class AchievementUniqueProjectsCount : Achievement
{
    public int projectsCount;

    public override bool IsAchieved(GlobalPlayer player)
    {
        return player.Programs.Projects.FindAll(project => project.IsUnique && project.State == Program.ProgramState.Active).Count >= projectsCount;
    }
}
