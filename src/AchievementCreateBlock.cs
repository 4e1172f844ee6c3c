using System;

[Serializable]
public class AchievementCreateBlock : Achievement
{
}
