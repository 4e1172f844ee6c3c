using System;
using UnityEngine;

/// <summary>
/// A scrollable tab of the desktop side panel.
/// </summary>
public class UiSidePanelTab : MonoBehaviour
{
    [SerializeField]
    private RectTransform transRect;

    public RectTransform TransRect
    {
        get { return transRect; }
    }

    public float PanelHeight
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Opens the tab and scrolls it to the given 0..1 scrollbar value.
    /// </summary>
    public void ActivateObject(float scrollPosition)
    {
        throw new NotImplementedException();
    }
}
