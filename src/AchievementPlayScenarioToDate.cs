using System;

/// <summary>
/// Unlocked by playing this scenario until this date.
/// </summary>
[Serializable]
public class AchievementPlayScenarioToDate : Achievement
{
    public string scenarioId;
    public int year;
    public int month;
    public int day;

    public override bool IsAchieved(GlobalPlayer player)
    {
        GlobalManager manager = GlobalManager.Instance;
        return manager.Scenario.id == scenarioId && manager.timer.CurrDate >= new DateTime(year, month, day);
    }
}
