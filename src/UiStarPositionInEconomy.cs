/// <summary>
/// Stars for a country's position in the economy ranking.
/// </summary>
public class UiStarPositionInEconomy : UiBasicView
{
    public int StarNr { get; private set; }
}
