using System;
using UnityEngine;

/// <summary>
/// Picks map colours for new countries.
/// </summary>
public class RandomColors
{
	private static readonly RandomColors instance = new RandomColors();

	public static RandomColors Instance { get { return instance; } }

	/// <summary>
	/// A random colour that differs from the given one.
	/// </summary>
	public Color SetRandomColor(Color otherColor)
	{
		throw new NotImplementedException();
	}
}
