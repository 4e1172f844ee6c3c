using System;
using UnityEngine;

/// <summary>
/// The label over a province on the map: its name, and the owner's name and flag on a capital.
/// </summary>
public class NewProvinceWidget : MonoBehaviour
{
	public bool IsCapitalProvince { get; set; }

	public string ProvinceName { get; set; }

	/// <summary>
	/// Whether the label is inside the camera view.
	/// </summary>
	public bool IsVisible
	{
		get { throw new NotImplementedException(); }
	}

	public void SetProvinceName(string provinceName)
	{
		throw new NotImplementedException();
	}

	public void SetContryName(string countryName)
	{
		throw new NotImplementedException();
	}

	public void SetFlagSprite(Sprite flag)
	{
		throw new NotImplementedException();
	}

	public void SetContex(MapContextView.ContexView contex)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Updates the label's context values for the province, its owner and the viewing player.
	/// </summary>
	public void UpdatenContex(PlayerProvince province, GlobalPlayer owner, GlobalPlayer viewer, bool force)
	{
		throw new NotImplementedException();
	}
}
