using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world's editor data of a scenario: provinces, terrains, climates, weathers, cultures,
/// civilizations, military units, name prefixes of new countries and the start settings.
/// </summary>
public class GameData : MonoBehaviour
{
	public List<Province> provinces = new List<Province>();

	public List<Terrain> terrains = new List<Terrain>();

	public List<Climate> climates = new List<Climate>();

	public List<Weather> weathers = new List<Weather>();

	public List<Culture> cultures = new List<Culture>();

	public List<Civilization> civilizations = new List<Civilization>();

	public List<MilitaryUnit> units = new List<MilitaryUnit>();

	public List<string> newCoutryPrefixesKeys = new List<string>();

	public GameStartData others = new GameStartData();

	/// <summary>
	/// The name prefix of a new country, localized or as its key.
	/// </summary>
	public string GetCountryNamePrefixAt(int index, bool localize)
	{
		string key = newCoutryPrefixesKeys[index];
		if (localize)
		{
			return LanguageManager.Instance.GetValue(key);
		}
		return key;
	}
}
