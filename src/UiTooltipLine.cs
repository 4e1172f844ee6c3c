using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the tooltip: a text and an optional icon.
/// </summary>
public class UiTooltipLine : MonoBehaviour
{
    [SerializeField]
    private Text label;

    [SerializeField]
    private Image icon;

    public Text Label
    {
        get { return label; }
    }

    public void Setup(string text, Sprite iconSprite, bool showIcon)
    {
        label.text = text;
        icon.sprite = iconSprite;
        icon.gameObject.SetActive(showIcon && iconSprite != null);
    }
}
