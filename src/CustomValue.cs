using System;

/// <summary>
/// Base of the named custom values (FloatValue, StringValue).
/// </summary>
[Serializable]
public class CustomValue
{
}
