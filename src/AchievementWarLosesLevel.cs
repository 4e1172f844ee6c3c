using System;

[Serializable]
public class AchievementWarLosesLevel : Achievement
{
}
