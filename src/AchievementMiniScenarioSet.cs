using System;

[Serializable]
public class AchievementMiniScenarioSet : Achievement
{
}
