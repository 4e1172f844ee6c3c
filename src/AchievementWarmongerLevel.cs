using System;

[Serializable]
public class AchievementWarmongerLevel : Achievement
{
}
