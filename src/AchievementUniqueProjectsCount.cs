using System;

[Serializable]
public class AchievementUniqueProjectsCount : Achievement
{
}
