/*
 * Serializable CustomValue that pairs a name with a float value.
 */
using System;

[Serializable]
public class FloatValue : CustomValue
{
	public string name;
	public float value;
	
	public FloatValue(string name, float value)
	{
		this.name = name;
		this.value = value;
	}
}
