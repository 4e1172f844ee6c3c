using System;
using System.Collections.Generic;

/// <summary>
/// Unlocked by winning one of these country mini-campaigns (CountryTaskManager ids).
/// </summary>
[Serializable]
public class AchievementMiniScenarioSet : Achievement
{
    public List<string> miniScenarioIds = new List<string>();

    public override bool IsAchieved(GlobalPlayer player)
    {
        CountryTaskManager countryTasks = GlobalManager.Instance.tasks.AdditionalTasksManager;
        return countryTasks != null && miniScenarioIds.Contains(countryTasks.ManagerId);
    }
}
