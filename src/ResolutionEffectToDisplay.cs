/*
 * Serializable display data for one resolution effect, an icon, a name key and a name text,
 * editable in the Unity Inspector through SerializeField and exposed via read-write properties
 * with no logic.
 */
#region Using Directives

using System;
using UnityEngine;

#endregion

[Serializable]
public class ResolutionEffectToDisplay
{
	#region Inspector members

	[SerializeField]
	private Sprite icon;
	[SerializeField]
	private string effectNameKey;
	[SerializeField]
	private string effectNameText;

	#endregion

	#region Encapsulated members

	public Sprite Icon
	{
		get
		{
			return icon;
		}
		set
		{
			icon = value;
		}
	}

	public string EffectNameKey
	{
		get
		{
			return effectNameKey;
		}
		set
		{
			effectNameKey = value;
		}
	}

	public string EffectNameText
	{
		get
		{
			return effectNameText;
		}
		set
		{
			effectNameText = value;
		}
	}

	#endregion
}
