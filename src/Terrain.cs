using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Terrain : ElementForEditor
{
	/// <summary>
	/// Attack change for one military unit type.
	/// </summary>
	[Serializable]
	public class UnitBattleModifier
	{
		public string unitID = string.Empty;

		public int offensive;
	}

	public string interialName = string.Empty;

	public string localzationKey = string.Empty;

	public Color colorOnMap;

	public List<UnitBattleModifier> attackerBattleModyfier = new List<UnitBattleModifier>();

	public List<UnitBattleModifier> defenderBattleModyfier = new List<UnitBattleModifier>();

	/// <summary>
	/// A key without translation gives a single space, as for countries and climates.
	/// </summary>
	public void LoadLocalization()
	{
		string value = LanguageManager.Instance.GetValue(localzationKey);
		if (value != string.Empty)
		{
			interialName = value;
		}
		else
		{
			interialName = " ";
		}
	}
}
