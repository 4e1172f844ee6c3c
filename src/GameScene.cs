using System;

/// <summary>
/// A scene the LoadingManager can load, by name.
/// </summary>
[Serializable]
public class GameScene
{
	public string sceneName = string.Empty;
}
