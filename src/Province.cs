using System;
using System.Collections.Generic;

/// <summary>
/// Editor data of one province; the runtime state lives in its PlayerProvince (ProvinceContainer).
/// </summary>
[Serializable]
public class Province : ElementForEditor
{
	/// <summary>
	/// Share of one terrain in the province; the shares of a province add up to 1.
	/// </summary>
	[Serializable]
	public class TerrainParticipation
	{
		public string terrainID = string.Empty;

		public float participation;
	}

	public string interialName = string.Empty;

	public int population;

	public int baseGDP;

	public int resources;

	public int scorePoints;

	public string climateID = string.Empty;

	public string cultureID = string.Empty;

	public List<TerrainParticipation> terrainTypes = new List<TerrainParticipation>();

	public bool isSpaceProvince;

	public bool haveBonus;

	public string bonusText = string.Empty;

	public List<Terrain> Terrains { get; private set; }

	public Terrain MostCommonTerrain { get; private set; }

	public Culture CurrentCulture { get; set; }

	public Civilization CurrentCivilization { get; set; }

	public PlayerProvince ProvinceContainer { get; set; }

	public override void Setup(WorldDataProvider dataProvider)
	{
		throw new NotImplementedException();
	}

	public void LoadLocalization()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Copies the editor settings of another definition of the same province.
	/// </summary>
	public void CloneSettings(Province source)
	{
		throw new NotImplementedException();
	}
}
