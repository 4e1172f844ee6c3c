using UnityEngine;

/// <summary>
/// A category button of the mobile side menu.
/// </summary>
public class UiMobileSideCategoryButton : MonoBehaviour
{
    [SerializeField]
    private GameObject content;

    /// <summary>
    /// What the category shows when chosen.
    /// </summary>
    public GameObject Content
    {
        get { return content; }
    }

    public void Click()
    {
        GetComponentInParent<UiMobileSideButtonsPanel>().TabSelect(this);
    }
}
