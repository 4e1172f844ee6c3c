using UnityEngine;

/// <summary>
/// The map's north border, which scenarios and programs move by levels. The level is what the
/// game reads back (and saves); the border's drawing is not part of the stand-in map.
/// </summary>
public class WorldBorders : MonoBehaviour
{
	public static WorldBorders Instance { get; private set; }

	public int CurrentNorthBorderLevel { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	public void SetNorthBorderLevel(int level)
	{
		CurrentNorthBorderLevel = level;
	}
}
