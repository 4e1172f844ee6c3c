using System;
using System.Collections.Generic;

[Serializable]
public class Weather : ElementForEditor
{
	public List<Terrain.UnitBattleModifier> attackerBattleModyfier = new List<Terrain.UnitBattleModifier>();

	public List<Terrain.UnitBattleModifier> defenderBattleModyfier = new List<Terrain.UnitBattleModifier>();

	public void LoadLocalization()
	{
		throw new NotImplementedException();
	}
}
