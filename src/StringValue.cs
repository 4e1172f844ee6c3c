/*
 * Serializable CustomValue holding a name and a string value in public fields.
 */
using UnityEngine;

[System.Serializable]
public class StringValue : CustomValue
{
	#region variables
	public string name;
	public string value;
	#endregion

	#region constructor
	public StringValue(string name,string value)
	{
		this.name=name;
		this.value=value;
	}
	#endregion


}
