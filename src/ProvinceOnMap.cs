using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A province's shape on the map (a copy shares its ParentProvince's id); coloured by the map
/// context and linked to its runtime PlayerProvince.
/// </summary>
public class ProvinceOnMap : MonoBehaviour
{
	[SerializeField]
	private string id = string.Empty;

	[SerializeField]
	private ProvinceOnMap parentProvince;

	[SerializeField]
	private List<ProvinceOnMap> landNeigbors = new List<ProvinceOnMap>();

	[SerializeField]
	private bool haveAccessSea;

	public string Id { get { return id; } }

	public ProvinceOnMap ParentProvince { get { return parentProvince; } }

	public List<ProvinceOnMap> LandNeigbors { get { return landNeigbors; } }

	public bool HaveAccessSea { get { return haveAccessSea; } }

	public PlayerProvince PlayerProv { get; set; }

	public NewProvinceWidget MapProvinceName { get; set; }

	/// <summary>
	/// Whether the province reaches its owner's capital over land.
	/// </summary>
	public bool HaveLandConnectionToCapital
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// The point the camera moves to for this province.
	/// </summary>
	public Vector3 Pos
	{
		get { throw new NotImplementedException(); }
	}

	public void Select()
	{
		throw new NotImplementedException();
	}

	public void Deselect()
	{
		throw new NotImplementedException();
	}

	public void SetColors(Color color)
	{
		throw new NotImplementedException();
	}

	public void SetStripColors(Color color)
	{
		throw new NotImplementedException();
	}

	public void SetStripRenderer(bool visible)
	{
		throw new NotImplementedException();
	}

	public void SetStripRenderer(bool visible, bool second)
	{
		throw new NotImplementedException();
	}
}
