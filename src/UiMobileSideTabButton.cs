using UnityEngine;

/// <summary>
/// A tab button of the mobile side menu.
/// </summary>
public class UiMobileSideTabButton : MonoBehaviour
{
    [SerializeField]
    private GameObject categoriesRoot;

    /// <summary>
    /// The tab's category buttons, in the side menu window.
    /// </summary>
    public GameObject CategoriesRoot
    {
        get { return categoriesRoot; }
    }

    public void Click()
    {
        GetComponentInParent<UiMobileSideButtonsPanel>().TabSelect(this);
    }
}
