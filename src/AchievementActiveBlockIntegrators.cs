using System;

[Serializable]
public class AchievementActiveBlockIntegrators : Achievement
{
}
