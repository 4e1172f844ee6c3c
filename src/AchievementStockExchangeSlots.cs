using System;

[Serializable]
public class AchievementStockExchangeSlots : Achievement
{
}
