using System;

/// <summary>
/// Null test that reports the given message when the object is missing.
/// </summary>
public static class NullCheck
{
	public static bool IsNull(object obj, string message)
	{
		throw new NotImplementedException();
	}
}
