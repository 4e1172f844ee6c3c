/*
 * Lays out the child CircleMenuButton components of a radial menu evenly on a circle around the
 * menu's own position. The radius grows from zero toward a target read from an AnimationCurve
 * keyed by the number of visible buttons. Awake collects the buttons and links each back to this
 * menu, and Start hides the menu. ShowMenu checks the map context, places the centre, refreshes
 * the buttons and plays a sound. Each frame Update hides the menu while the camera is dragged and
 * otherwise repositions the buttons. A static list of shown menus lets HideAllMenus close all of
 * them at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CircularMenu : BaseGuiSpawnElement
{

    #region Private fields

    /// <summary>
    /// Shared by every instance: ShowMenu appends, HideMenu removes, and HideAllMenus walks it to
    /// close each shown menu.
    /// </summary>
    private static List<CircularMenu> visibleMenus = new List<CircularMenu>();

    [SerializeField]
    private AnimationCurve radius;

    [SerializeField]
    private float animationSpeed = 20f;

    /// <summary>
    /// Reset to 0 on every show so the buttons spread out from the centre.
    /// </summary>
    private float currentRadius = 0.01f;

    /// <summary>
    /// Starts true, so the HideMenu call in Start skips HideButton; Reposition only changes button
    /// activity while this is false.
    /// </summary>
    private bool isHidden = true;

    private CircleMenuButton[] menuButtons;

    /// <summary>
    /// Fetched lazily from GlobalManager on the first show and reused afterwards.
    /// </summary>
    protected SoundsManager soundManager;
    #endregion
    #region Public

    public Vector3 Position
    {
        get
        {
            return gameObject.transform.position;
        }
        set
        {
            gameObject.transform.position = value;
        }
    }

    public CameraController CameraSelector
    {
        get
        {
            return GlobalManager.Instance.camSelector;
        }
    }

    public override void OnSpawn(MainMenu mainMenu)
    {

    }

    /// <summary>
    /// This Method is called from the outside (not from the menu)
    /// </summary>
    public void ShowMenu()
    {
        // With a zero centre and recalculation, RecalculateCenter places the menu at (-1, -1, -1).
        ShowMenu(Vector3.zero, true);
    }

    /// <summary>
    /// This Method is called from the outside (not from the menu)
    /// </summary>
    public void ShowMenu(Vector3 menuCenter, bool recalculatePosition)
    {
        // Outside the six allowed map contexts this returns before touching any state, so the menu
        // is not added to the shown list.
        if(!ShouldShowMenu()) return;
        currentRadius = 0;
        visibleMenus.Add(this);
        isHidden = false;
        // When recalculation is requested, each coordinate c becomes 2c − 1 and z becomes −1;
        // otherwise the given point is used as is.
        if (recalculatePosition)
        {
            RecalculateCenter(menuCenter);
        }
        else
        {
            gameObject.transform.position = menuCenter;
        }


        // This places the buttons by their ShowInMenu values from before this show; the loop below
        // refreshes those values, and Update places the buttons again on the next frame.
        Reposition();
        if (menuButtons != null)
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                // Each button is activated before its state is refreshed, then deactivated again
                // if ShowInMenu comes out false.
                menuButtons[i].gameObject.SetActive(true);
                menuButtons[i].UpdateButtonState();
                if (menuButtons[i].ShowInMenu)
                {
                    menuButtons[i].ShowButton();
                }
                else
                {
                    menuButtons[i].gameObject.SetActive(false);
                }
            }
        }
        if(soundManager == null)
        {
            soundManager = GlobalManager.Instance.SoundManager;
        }
        if(soundManager != null)
        {
            soundManager.PlayOpenCircularMenuSound();
        }
    }

    public static void HideAllMenus()
    {
        // HideMenu removes the menu from visibleMenus, which shrinks the list, so it is walked
        // from the end to keep every index valid.
        for (int i = visibleMenus.Count - 1; i >= 0; i--)
        {
            visibleMenus[i].HideMenu();
        }
    }

    public Vector3 GetCurrentPosition()
    {
        return gameObject.transform.position;
    }

    /// <summary>
    /// This Method is called from the outside (not from the menu)
    /// </summary>
    public void HideMenu()
    {
        if (menuButtons != null)
        {
            // HideButton runs only when the menu was shown; a repeated call only repeats the
            // removal, which then finds nothing.
            if (!isHidden)
            {
                for (int i = 0; i < menuButtons.Length; i++)
                {
                    if (menuButtons[i] != null) menuButtons[i].HideButton();
                }
            }
        }
        visibleMenus.Remove(this);
        isHidden = true;
    }
    #endregion
    #region Private
    private bool ShouldShowMenu()
    {
        MapContextView mcw = GlobalManager.Instance.WorldData.MapContextView;
        // The six contexts listed allow the menu, and any other context returns false.
        switch (mcw.CurrentContex)
        {
            case MapContextView.ContexView.TERRAIN:
            case MapContextView.ContexView.POLITIC:
            case MapContextView.ContexView.RELATION:
            case MapContextView.ContexView.SOCIETY:
            case MapContextView.ContexView.COMERCE:
            case MapContextView.ContexView.SCORE:
                return true;
            default:
                return false;
        }
    
    }
    private void RecalculateCenter(Vector3 menuCenter)
    {
        float xscreen = menuCenter.x;
        float yscreen = menuCenter.y;

        // The Vector3(x, y) constructor sets z to 0. For example, (0.75, 0.5) doubles to (1.5, 1,
        // 0) and, after subtracting one, becomes (0.5, 0, -1).
        Vector3 newMenuCenter = new Vector3(xscreen, yscreen);
        newMenuCenter *= 2;
        newMenuCenter -= Vector3.one;
        gameObject.transform.position = newMenuCenter;
    }

    private void Update()
    {
        // Nothing happens while no camera controller exists.
        if(GlobalManager.Instance.camSelector != null)
        {
            // A camera drag hides the menu on every frame it lasts; otherwise the radius animation
            // continues and the buttons follow the centre.
            if (CameraSelector.CameraDrag)
            {
                HideMenu();
            }
            else
            {
                Reposition();
            }
        }
    }

    private void Awake()
    {
        CalculateButtons();
    }

    public void CalculateButtons()
    {
        // Passing true includes inactive children, so buttons that start hidden are found too.
        // Setting CurrentMenu lets each button call back into this menu.
        menuButtons = GetComponentsInChildren<CircleMenuButton>(true);
        if (menuButtons != null)
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                menuButtons[i].CurrentMenu = this;
            }
        }
    }

    private void Start()
    {
        HideMenu();
    }

    private void Reposition()
    {
        if (menuButtons != null)
        {
            // Buttons whose ShowInMenu is false are excluded, so the visible ones share the full
            // circle.
            int activeButtons = menuButtons.Length - GetInactiveButtonsNumber();

            // Initial target. 
            float targetRadius = radius.Evaluate(activeButtons);

            // Lerp, to give center a nice movement:
            currentRadius = Mathf.Lerp(currentRadius, targetRadius, Time.deltaTime * animationSpeed);

            int drawedButtonsNumber = 0;
            for (int i = 0; i < menuButtons.Length; i++)
            {
                // Button activity is synced to ShowInMenu only while the menu is shown, so hidden
                // menus do not reactivate their buttons.
                if (!isHidden && menuButtons[i].ShowInMenu != menuButtons[i].gameObject.activeSelf)
                {
                    menuButtons[i].gameObject.SetActive(menuButtons[i].ShowInMenu);
                }
                if (menuButtons[i].ShowInMenu)
                {
                    drawedButtonsNumber++;

                    // The index starts at 1, so with 4 visible buttons iter is 0.25, 0.5, 0.75 and
                    // 1, giving angles of 90°, 180°, 270° and 360°. With x from sine and y from
                    // cosine, that places the buttons at right, bottom, left and top.
                    float iter = (drawedButtonsNumber * 1f) / activeButtons;

                    float angle = iter * Mathf.PI * 2f;

                    float x = Mathf.Sin(angle) * currentRadius;
                    float y = Mathf.Cos(angle) * currentRadius;

                    Vector3 relativePos = new Vector3(x, y, 0);

                    // The offset is added to the menu's world position, so every button shares the
                    // centre's z.
                    Vector3 positionRelatedToCenter = relativePos + gameObject.transform.position;

                    menuButtons[i].gameObject.transform.position = positionRelatedToCenter;
                }
            }
        }
    }
    private int GetInactiveButtonsNumber()
    {
        int number = 0;
        if (menuButtons != null)
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                if (!menuButtons[i].ShowInMenu)
                {
                    number++;
                }
            }
        }
        return number;
    }
    #endregion
}
