using UnityEngine;

/// <summary>
/// Picks map colours for new countries.
/// </summary>
public class RandomColors
{
	private static readonly RandomColors instance = new RandomColors();

	public static RandomColors Instance { get { return instance; } }

	/// <summary>
	/// A random opaque colour that differs from the given one.
	/// </summary>
	public Color SetRandomColor(Color otherColor)
	{
		Color color;
		do
		{
			color = new Color(Random.value, Random.value, Random.value, 1f);
		}
		while (color == otherColor);
		return color;
	}
}
