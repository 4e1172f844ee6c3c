using System;

/// <summary>
/// A mutable key and value.
/// </summary>
[Serializable]
public class Pair<TKey, TValue>
{
	public TKey Key;

	public TValue Value;

	public Pair()
	{
	}

	public Pair(TKey key, TValue value)
	{
		Key = key;
		Value = value;
	}
}
