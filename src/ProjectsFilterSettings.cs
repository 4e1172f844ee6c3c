using System;
using UnityEngine;

/// <summary>
/// One entry of the projects effect filter: the effect to filter by, its text key and icon.
/// INVALID_MAP means no filter.
/// </summary>
[Serializable]
public class ProjectsFilterSettings
{
	[SerializeField]
	private ParameterProvider.ParameterMappingType effectType;
	[SerializeField]
	private string filterTextKey = string.Empty;
	[SerializeField]
	private Sprite iconSprite;

	public ParameterProvider.ParameterMappingType EffectType
	{
		get { return effectType; }
		set { effectType = value; }
	}

	public string FilterTextKey
	{
		get { return filterTextKey; }
		set { filterTextKey = value; }
	}

	public Sprite IconSprite
	{
		get { return iconSprite; }
		set { iconSprite = value; }
	}
}
