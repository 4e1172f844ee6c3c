using System;
using UnityEngine;

/// <summary>
/// The map's north border, which scenarios and programs move by levels.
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
		throw new NotImplementedException();
	}
}
