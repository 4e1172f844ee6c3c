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

	public void SaveObject(BinaryWriter writer)
	{
		throw new NotImplementedException();
	}

	public void LoadObject(BinaryReader reader)
	{
		throw new NotImplementedException();
	}
}
