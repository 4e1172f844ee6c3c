/// <summary>
/// A manager set up once (Initialize) and then refreshed for each game (Refresh).
/// </summary>
public interface IInitializable
{
	void Initialize();

	void Refresh();
}
