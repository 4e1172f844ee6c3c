using UnityEngine;

/// <summary>
/// Mobile side menu: a panel of tab buttons; the window that a tab shows is a panel of category
/// buttons.
/// </summary>
public class UiMobileSideButtonsPanel : MonoBehaviour
{
    [SerializeField]
    private UiMobileSideButtonsPanel sideMenuWindow;

    public UiMobileSideButtonsPanel SideMenuWindow
    {
        get { return sideMenuWindow; }
    }

    /// <summary>
    /// Opens the window with the chosen tab's category buttons.
    /// </summary>
    public void TabSelect(UiMobileSideTabButton tab)
    {
        UiMobileSideTabButton[] tabs = GetComponentsInChildren<UiMobileSideTabButton>(true);
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].CategoriesRoot.SetActive(tabs[i] == tab);
        }
        sideMenuWindow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the chosen category's content and hides the others'.
    /// </summary>
    public void TabSelect(UiMobileSideCategoryButton category)
    {
        UiMobileSideCategoryButton[] categories = GetComponentsInChildren<UiMobileSideCategoryButton>(true);
        for (int i = 0; i < categories.Length; i++)
        {
            categories[i].Content.SetActive(categories[i] == category);
        }
    }

    /// <summary>
    /// The index counts the category buttons now shown; null past the last.
    /// </summary>
    public UiMobileSideCategoryButton GetCategoryButton(int index)
    {
        UiMobileSideCategoryButton[] categories = GetComponentsInChildren<UiMobileSideCategoryButton>();
        if (index >= 0 && index < categories.Length)
        {
            return categories[index];
        }
        return null;
    }
}
