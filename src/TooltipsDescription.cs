using UnityEngine;

/// <summary>
/// Legacy (NGUI) tooltip text holder of an element.
/// </summary>
public class TooltipsDescription : MonoBehaviour
{
	/// <summary>
	/// NGUI colour codes: a warning line is shown in red.
	/// </summary>
	private const string WARNING_FORMAT = "[ff0000]{0}[-]";

	[SerializeField]
	private string text = string.Empty;

	public void SetText(string text)
	{
		this.text = text;
	}

	/// <summary>
	/// Adds the text on a new line (none before the first).
	/// </summary>
	public void AddText(string text, bool isWarning)
	{
		if (isWarning)
		{
			text = string.Format(WARNING_FORMAT, text);
		}
		this.text = string.IsNullOrEmpty(this.text) ? text : this.text + "\n" + text;
	}
}
