/// <summary>
/// Marks a player parameter that elections and votes act on.
/// </summary>
public interface IVotingParameter
{
}
