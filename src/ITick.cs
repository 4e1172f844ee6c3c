/// <summary>
/// Something a timer loop updates on each of its ticks.
/// </summary>
public interface ITick
{
	void Tick();
}
