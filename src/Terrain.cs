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

	public Color colorOnMap;

	public List<UnitBattleModifier> attackerBattleModyfier = new List<UnitBattleModifier>();

	public List<UnitBattleModifier> defenderBattleModyfier = new List<UnitBattleModifier>();

	public void LoadLocalization()
	{
		throw new NotImplementedException();
	}
}
