using System;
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

    public void TabSelect(UiMobileSideTabButton tab)
    {
        throw new NotImplementedException();
    }

    public void TabSelect(UiMobileSideCategoryButton category)
    {
        throw new NotImplementedException();
    }

    public UiMobileSideCategoryButton GetCategoryButton(int index)
    {
        throw new NotImplementedException();
    }
}
