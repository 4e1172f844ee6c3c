using UnityEngine;

/// <summary>
/// Null test that reports the given message when the object is missing.
/// </summary>
public static class NullCheck
{
	public static bool IsNull(object obj, string message)
	{
		// A destroyed engine object counts as missing, as Unity's == null says.
		Object engineObject = obj as Object;
		bool isNull = engineObject is null ? obj == null : engineObject == null;
		if (isNull)
		{
			Debug.LogError(message);
		}
		return isNull;
	}
}
