/*
 * Top-level United Nations popup that registers itself with the main menu when spawned and is
 * shown through its PopupWidget base. RecalculateScroll resets the scroll bar to 0, but only while
 * the window root is active in the hierarchy.
 */
using UnityEngine;

public class UnitedNationsWindow :  PopupWidget
{

    #region Inspector variables

    [SerializeField]
    private UIScrollBar scrollBar;

    #endregion Inspector variables

    #region Spawn 

    public override void OnSpawn(MainMenu mainMenu)
    {
        mainMenu.UnitedNationsWindow = this;
    }

    void Start()
    {
        OnStart();
    }

    public void ShowWindow()
    {
        Show();
    }
    #endregion Spawn

    public void RecalculateScroll()
    {
        if ((scrollBar != null) && (root.activeInHierarchy))
        {
            scrollBar.value = 0;
        }
    } 
}
