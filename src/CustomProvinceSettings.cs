using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scenario's own province definitions, used instead of GameData.provinces when set.
/// </summary>
public class CustomProvinceSettings : ScriptableObject
{
	[SerializeField]
	private List<Province> provinceSettingsList = new List<Province>();

	public List<Province> ProvinceSettingsList
	{
		get { return provinceSettingsList; }
	}
}
