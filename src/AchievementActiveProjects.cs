using System;

[Serializable]
public class AchievementActiveProjects : Achievement
{
}
