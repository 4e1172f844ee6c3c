using System;

/// <summary>
/// Unlocked when the human's block has at least this many active integrators.
/// </summary>
[Serializable]
public class AchievementActiveBlockIntegrators : Achievement
{
    public int integratorsCount;

    public override bool IsAchieved(GlobalPlayer player)
    {
        return player.MemberOfBlock != null && player.MemberOfBlock.GetActiveIntegrators().Count >= integratorsCount;
    }
}
