using System;

/// <summary>
/// Unlocked when the human's warmonger value reaches this level.
/// </summary>
[Serializable]
public class AchievementWarmongerLevel : Achievement
{
    public int level;

    public override bool IsAchieved(GlobalPlayer player)
    {
        return player.BadBoy.ParameterValue >= level;
    }
}
