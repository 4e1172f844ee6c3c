using System;

/// <summary>
/// Unlocked when the human leads a block of at least this many members.
/// </summary>
[Serializable]
public class AchievementCreateBlock : Achievement
{
    public int membersCount;

    public override bool IsAchieved(GlobalPlayer player)
    {
        return player.MemberOfBlock != null && player.MemberOfBlock.Leader == player && player.MemberOfBlock.PlayersInBlock.Count >= membersCount;
    }
}
