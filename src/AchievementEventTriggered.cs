using System;

[Serializable]
public class AchievementEventTriggered : Achievement
{
}
