using System;
using System.IO;
using UnityEngine;

[Serializable]
public class Culture : ElementForEditor
{
	public string interialName = string.Empty;

	public string localzationKey = string.Empty;

	public Color colorOnMap;

	public string cuvilizationId = string.Empty;

	public Civilization CurrentCivilization { get; set; }

	/// <summary>
	/// Links CurrentCivilization from cuvilizationId.
	/// </summary>
	public override void Setup(WorldDataProvider dataProvider)
	{
		CurrentCivilization = dataProvider.GetCivilization(cuvilizationId);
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
	/// Loading looks the culture up again by id (Country.LoadValues), so the ids are what counts.
	/// </summary>
	public void SaveObject(BinaryWriter writer)
	{
		writer.Write(id);
		writer.Write(interialName);
		writer.Write(localzationKey);
		writer.Write(cuvilizationId);
	}

	public void LoadObject(BinaryReader reader)
	{
		id = reader.ReadString();
		interialName = reader.ReadString();
		localzationKey = reader.ReadString();
		cuvilizationId = reader.ReadString();
	}
}
