/*
 * Holds inspector-set display data for one property type and formats its values through a "F{n}"
 * numeric format built from floatPercision.
 */
using UnityEngine;
using System;

[Serializable]
public class PropertyDescription
{		
	public Property.Type effectType;	
	public Texture iconForProject;	
	public string internalName;
	public string localizationKey;
	public bool showAsPercent;
	public int floatPercision;

	public bool occursBetweenPlayers;

	public string FloatPrecsionString
	{
		get
		{
			return string.Format("F{0}", floatPercision);
		}
	}

	public string GetFormatedValue(float value)
	{
		if (showAsPercent)
		{
			// The value is a fraction: with floatPercision 1, the value 0.256 becomes "25.6%".
			return string.Format("{0}%", (100f * value).ToString(FloatPrecsionString));
		}
		else
		{
			return value.ToString(FloatPrecsionString);
		}
	}	
}
