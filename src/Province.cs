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

	public string localzationKey = string.Empty;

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

	/// <summary>
	/// Links the terrains (the one with the largest share is the most common), the culture and its
	/// civilization.
	/// </summary>
	public override void Setup(WorldDataProvider dataProvider)
	{
		Terrains = new List<Terrain>();
		MostCommonTerrain = null;
		float mostCommonParticipation = float.MinValue;
		for (int i = 0; i < terrainTypes.Count; i++)
		{
			Terrain terrain = dataProvider.GetTerrain(terrainTypes[i].terrainID);
			Terrains.Add(terrain);
			if (terrainTypes[i].participation > mostCommonParticipation)
			{
				mostCommonParticipation = terrainTypes[i].participation;
				MostCommonTerrain = terrain;
			}
		}

		CurrentCulture = dataProvider.GetCulture(cultureID);
		CurrentCivilization = CurrentCulture.CurrentCivilization;
	}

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

	/// <summary>
	/// Copies the editor settings of another definition of the same province; the runtime
	/// container (owner) is kept. Setup must run afterwards to relink.
	/// </summary>
	public void CloneSettings(Province source)
	{
		interialName = source.interialName;
		localzationKey = source.localzationKey;
		population = source.population;
		baseGDP = source.baseGDP;
		resources = source.resources;
		scorePoints = source.scorePoints;
		climateID = source.climateID;
		cultureID = source.cultureID;
		terrainTypes = new List<TerrainParticipation>(source.terrainTypes);
		isSpaceProvince = source.isSpaceProvince;
		haveBonus = source.haveBonus;
		bonusText = source.bonusText;
	}
}
