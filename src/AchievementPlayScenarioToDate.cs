using System;

[Serializable]
public class AchievementPlayScenarioToDate : Achievement
{
}
