using System.IO;

/// <summary>
/// Positional binary save of a game element.
/// </summary>
public interface iSaver
{
	void StartNew();

	void SaveState(BinaryWriter bw);

	void LoadState(BinaryReader br);
}
