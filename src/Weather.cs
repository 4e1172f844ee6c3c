using System;
using System.Collections.Generic;

[Serializable]
public class Weather : ElementForEditor
{
	public string interialName = string.Empty;

	public string localzationKey = string.Empty;

	public List<Terrain.UnitBattleModifier> attackerBattleModyfier = new List<Terrain.UnitBattleModifier>();

	public List<Terrain.UnitBattleModifier> defenderBattleModyfier = new List<Terrain.UnitBattleModifier>();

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
