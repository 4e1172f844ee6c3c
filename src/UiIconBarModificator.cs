using System;
using UnityEngine.UI;

/// <summary>
/// One icon of a modifier bar: icon, optional owner flag and tooltip lines.
/// </summary>
public class UiIconBarModificator : UiBasicView
{
	public Image icon;
	public Image flagImage;

	/// <summary>
	/// Value shown beside the icon on mobile layouts.
	/// </summary>
	public string ValueForMobile { get; set; }

	public void Clear()
	{
		throw new NotImplementedException();
	}

	public void AddTitle(string title)
	{
		throw new NotImplementedException();
	}

	public void AddLine(string line, string value = null)
	{
		throw new NotImplementedException();
	}

	public void SetModifier(EffectValue modifier)
	{
		throw new NotImplementedException();
	}
}
