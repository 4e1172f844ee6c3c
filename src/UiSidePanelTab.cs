using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scrollable tab of the desktop side panel.
/// </summary>
public class UiSidePanelTab : MonoBehaviour
{
    [SerializeField]
    private RectTransform transRect;

    [SerializeField]
    private Scrollbar scrollbar;

    public RectTransform TransRect
    {
        get { return transRect; }
    }

    /// <summary>
    /// Height of the tab's scrolled content.
    /// </summary>
    public float PanelHeight
    {
        get { return transRect.rect.height; }
    }

    /// <summary>
    /// Opens the tab and scrolls it to the given 0..1 scrollbar value.
    /// </summary>
    public void ActivateObject(float scrollPosition)
    {
        gameObject.SetActive(true);
        scrollbar.value = scrollPosition;
    }
}
