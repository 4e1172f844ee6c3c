using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text with an icon, optionally tied to a country.
/// </summary>
public class UiTextWithIcon : UiBasicView
{
    [SerializeField]
    private Image icon;

    public GlobalPlayer CurrPlayer { get; set; }

    public void Setup(string text, Sprite iconSprite)
    {
        label.text = text;
        icon.sprite = iconSprite;
    }
}
