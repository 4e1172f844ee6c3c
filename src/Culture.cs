using System;
using System.IO;
using UnityEngine;

[Serializable]
public class Culture : ElementForEditor
{
	public string interialName = string.Empty;

	public Color colorOnMap;

	public string cuvilizationId = string.Empty;

	public Civilization CurrentCivilization { get; set; }

	/// <summary>
	/// Links CurrentCivilization from cuvilizationId.
	/// </summary>
	public override void Setup(WorldDataProvider dataProvider)
	{
		throw new NotImplementedException();
	}

	public void LoadLocalization()
	{
		throw new NotImplementedException();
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
