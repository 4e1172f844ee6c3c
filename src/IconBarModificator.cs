using UnityEngine;

/// <summary>
/// One icon of the legacy (NGUI) parameter icon bar.
/// </summary>
public class IconBarModificator : MonoBehaviour
{
	public UITexture icon;
	public UISprite sprite;
	public TooltipsDescription tooltip;
}
