using System;

/// <summary>
/// Unlocked when the human's war exhaustion reaches this level.
/// </summary>
[Serializable]
public class AchievementWarLosesLevel : Achievement
{
    public float level;

    public override bool IsAchieved(GlobalPlayer player)
    {
        return player.WarExhaustion.ParameterValue >= level;
    }
}
