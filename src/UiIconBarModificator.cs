using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// One icon of a modifier bar: icon, optional owner flag and tooltip lines.
/// </summary>
public class UiIconBarModificator : UiBasicView
{
	public Image icon;
	public Image flagImage;

	private string title;
	private readonly List<string> lines = new List<string>();

	/// <summary>
	/// Value shown beside the icon on mobile layouts.
	/// </summary>
	public string ValueForMobile { get; set; }

	/// <summary>
	/// Empties the title, the lines and the mobile value.
	/// </summary>
	public void Clear()
	{
		title = null;
		lines.Clear();
		ValueForMobile = string.Empty;
	}

	/// <summary>
	/// The tooltip's first line.
	/// </summary>
	public void AddTitle(string title)
	{
		this.title = title;
	}

	/// <summary>
	/// A tooltip line: the text, followed by the value when one is given.
	/// </summary>
	public void AddLine(string line, string value = null)
	{
		lines.Add(value == null ? line : string.Format("{0} {1}", line, value));
	}

	/// <summary>
	/// The modifier's formatted value becomes a line and the mobile value.
	/// </summary>
	public void SetModifier(EffectValue modifier)
	{
		string value = modifier.FormatedValue;
		AddLine(value);
		ValueForMobile = value;
	}

	/// <summary>
	/// The title (or the first line) heads the tooltip, the other lines follow.
	/// </summary>
	protected override bool SetupTooltip()
	{
		if (title == null && lines.Count == 0)
		{
			return false;
		}
		int first = 0;
		if (title != null)
		{
			CurrTooltip.SetLine(title);
		}
		else
		{
			CurrTooltip.SetLine(lines[0]);
			first = 1;
		}
		for (int i = first; i < lines.Count; i++)
		{
			CurrTooltip.AddLine(lines[i], null, false);
		}
		return true;
	}
}
