/*
 * Marks a UI element as a jump target in a side menu and brings it into view when Teleport is
 * called. On the desktop path a tab is assigned through CurrTab, which also caches the tab's
 * RectTransform. GetScrollPosUpdate then turns the vertical distance between the tab and this
 * element into a normalized scroll position that is handed to the tab. On the mobile path, used
 * only when no tab is set, the mobile panel selects the stored tab button and then the category
 * button at the stored index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideMenuElementToTeleport : MonoBehaviour
{
    [SerializeField]
    private string teleportId;
    /// <summary>
    /// Last computed normalized scroll position; it starts at 1 and keeps its previous value
    /// whenever no tab is set.
    /// </summary>
    private float currPos = 1f;
    private UiSidePanelTab currTab = null;
    private RectTransform viewportTab;

    private UiMobileSideButtonsPanel mobileSIdePanel = null;
    UiMobileSideTabButton mobileTab = null;
    int mobileCategoryIdx = 0;

    public string TeleportId
    {
        get 
        {
            return teleportId;
        }
    }

    public UiSidePanelTab CurrTab
    {
        get { return currTab; }
        set 
        {
            currTab = value;
            if (currTab != null)
            {
                // The RectTransform is refreshed only for a non-null tab, so clearing the tab
                // leaves the old one cached; GetScrollPosUpdate only reads it while a tab is set.
                viewportTab = currTab.gameObject.GetComponent<RectTransform>();
            }
        }
    }

    public ImSideMenu SideMenu 
    {
        get 
        {
            return ImSideMenu.Instance;
        }
    }

    public UiMobileSideButtonsPanel MobileSidePanel
    {
        get { return mobileSIdePanel; }
        set { mobileSIdePanel = value; }
    }

    public UiMobileSideTabButton MobileTab
    {
        get { return mobileTab; }
        set { mobileTab = value; }
    }

    public int MobileCategoryIdx
    {
        get { return mobileCategoryIdx; }
        set { mobileCategoryIdx = value; }
    }

    public float GetScrollPosUpdate()
    {
        if (currTab != null)
        {
            float offset = currTab.PanelHeight;
            // Example: tab at y=500, element at y=300 and PanelHeight 1000 give 0.2; adding a
            // viewport height of 400 gives 0.6, which is clamped to the range 0 to 1 and then
            // inverted to 0.4.
            currPos = Mathf.Abs( currTab.TransRect.transform.position.y - transform.position.y) / offset;

            currPos += viewportTab.sizeDelta.y / offset;
            currPos = Mathf.Clamp01(currPos);

            //Because scrollbar used
            currPos = 1f - currPos;
        }
        return currPos;
    }

    public void Teleport()
    {
        if (CurrTab != null)
        {
            // Called for its side effect of refreshing currPos, which ActivateObject receives on
            // the next line.
            GetScrollPosUpdate();
            CurrTab.ActivateObject(currPos);
        }
        else if (MobileTab != null)
        {
            // MobileSidePanel is dereferenced without a check here, so it must be set whenever
            // MobileTab is; category selection is skipped if the index yields no button.
            MobileSidePanel.TabSelect(MobileTab);
            UiMobileSideCategoryButton catBtn = MobileSidePanel.SideMenuWindow.GetCategoryButton(mobileCategoryIdx);
            if (catBtn != null)
            {
                MobileSidePanel.SideMenuWindow.TabSelect(catBtn);
            }
        }
    }
}
