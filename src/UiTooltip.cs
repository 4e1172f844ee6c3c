using System;
using UnityEngine;

/// <summary>
/// The shared tooltip: a list of text lines with optional icons, shown at a screen position.
/// </summary>
public class UiTooltip : MonoBehaviour
{
    public static UiTooltip Instance { get; private set; }

    /// <summary>
    /// The object whose tooltip is currently shown.
    /// </summary>
    public GameObject CurrentObject { get; set; }

    public bool IsShow { get; private set; }

    public void Show(Vector3 position)
    {
        throw new NotImplementedException();
    }

    public void Hide()
    {
        throw new NotImplementedException();
    }

    public void Clear()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Sets the first line of the tooltip.
    /// </summary>
    public void SetLine(string text = "", Sprite icon = null)
    {
        throw new NotImplementedException();
    }

    public UiTooltipLine AddLine(string text, Sprite icon = null, bool showIcon = true)
    {
        throw new NotImplementedException();
    }

    public UiTooltipLine AddLineValueTextFloat(float value, string name, Sprite icon, bool multiply, bool percent, string format)
    {
        throw new NotImplementedException();
    }

    public void AddSeparator(UiTooltipLine afterLine)
    {
        throw new NotImplementedException();
    }
}
