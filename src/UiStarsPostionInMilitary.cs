/// <summary>
/// Stars for a country's position in the military ranking.
/// </summary>
public class UiStarsPostionInMilitary : UiBasicView
{
    public int StarNr { get; private set; }
}
