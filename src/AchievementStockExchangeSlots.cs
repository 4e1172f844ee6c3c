using System;

/// <summary>
/// Unlocked when the human's stock exchange has at least this many member slots.
/// </summary>
[Serializable]
public class AchievementStockExchangeSlots : Achievement
{
    public int slotsCount;

    public override bool IsAchieved(GlobalPlayer player)
    {
        return player.Economy.StockExchange.MemberSlotsAmount >= slotsCount;
    }
}
