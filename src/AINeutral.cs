/// <summary>
/// AI of a neutral player (riots, terrorists).
/// </summary>
public class AINeutral : AIPlayer
{
    public AINeutral(GlobalPlayer player) : base(player)
    {
    }
}
