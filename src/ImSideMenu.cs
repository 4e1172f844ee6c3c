/*
 * Builds a lookup of teleport targets once, on Awake, and then serves name-based jumps to them.
 * Awake registers the component as the static instance, gathers every SideMenuElementToTeleport
 * beneath it, and writes onto each element where it sits: its desktop tab and its mobile panel,
 * tab button and category index. TeleportToElement then searches only that cached array, so its
 * result depends on what existed under the menu at Awake time.
 */
using UnityEngine;

/// <summary>
/// The side menu; it can scroll to an element marked with SideMenuElementToTeleport.
/// </summary>
public class ImSideMenu : MonoBehaviour
{
    public static ImSideMenu Instance { get; private set; }

    private SideMenuElementToTeleport[] elements;

    /// <summary>
    /// Tells each marked element where it sits: its desktop tab, or on the mobile panel its tab and
    /// the index of its category.
    /// </summary>
    private void Awake()
    {
        // The most recent Awake takes the static slot, and OnDestroy clears it only while it still
        // points here.
        Instance = this;
        // Passing true includes inactive children, so elements on hidden tabs or closed panels are
        // still found.
        elements = GetComponentsInChildren<SideMenuElementToTeleport>(true);

        UiSidePanelTab[] tabs = GetComponentsInChildren<UiSidePanelTab>(true);
        for (int i = 0; i < tabs.Length; i++)
        {
            SideMenuElementToTeleport[] tabElements = tabs[i].GetComponentsInChildren<SideMenuElementToTeleport>(true);
            for (int j = 0; j < tabElements.Length; j++)
            {
                // When tabs are nested, an element is visited once per enclosing tab, so the tab
                // processed last overwrites the earlier ones.
                tabElements[j].CurrTab = tabs[i];
            }
        }

        UiMobileSideButtonsPanel[] panels = GetComponentsInChildren<UiMobileSideButtonsPanel>(true);
        for (int i = 0; i < panels.Length; i++)
        {
            UiMobileSideTabButton[] tabButtons = panels[i].GetComponentsInChildren<UiMobileSideTabButton>(true);
            for (int j = 0; j < tabButtons.Length; j++)
            {
                UiMobileSideCategoryButton[] categories = tabButtons[j].CategoriesRoot.GetComponentsInChildren<UiMobileSideCategoryButton>(true);
                for (int k = 0; k < categories.Length; k++)
                {
                    SideMenuElementToTeleport[] categoryElements = categories[k].Content.GetComponentsInChildren<SideMenuElementToTeleport>(true);
                    for (int l = 0; l < categoryElements.Length; l++)
                    {
                        categoryElements[l].MobileSidePanel = panels[i];
                        categoryElements[l].MobileTab = tabButtons[j];
                        // k is the category's position among the tab button's category buttons;
                        // for example, an element inside the third category gets 2.
                        categoryElements[l].MobileCategoryIdx = k;
                    }
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void TeleportToElement(string elementId)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            // The null check skips cached elements destroyed since Awake. The first matching id
            // wins, and an unknown id does nothing.
            if (elements[i] != null && elements[i].TeleportId == elementId)
            {
                elements[i].Teleport();
                return;
            }
        }
    }
}
