/*
 * Base for the United Nations list panels, each of which rebuilds its content from the resolutions
 * manager. Awake finds the parent window and caches the resolutions and language managers. Start
 * and every FixedUpdate call UpdateView, which is empty here and overridden by each list. ShowView
 * activates the root and refreshes at once, while HideView only deactivates it. ClearGrid destroys
 * every grid child and repositions the grid.
 */
using UnityEngine;

public class UnitedNationsListView : MonoBehaviour
{
    #region Dependencies
    [SerializeField]
    protected GameObject viewRoot;
    [SerializeField]
    protected UIGrid currentGrid;
    [SerializeField]
    protected GameObject listItemPrefab;

    private GlobalPlayer humanPlayer;
    private ResolutionsManager currentResolutionManager;
    private LanguageManager localizer;

    /// <summary>
    /// Read from GlobalManager on each access rather than cached in Awake like the other
    /// dependencies.
    /// </summary>
    protected GlobalPlayer HumanPlayer
    {
        get
        {
            return GlobalManager.Instance.Player;
        }
    }

    protected ResolutionsManager CurrentResolutionManager
    {
        get
        {
            return currentResolutionManager;
        }
        private set
        {
            currentResolutionManager = value;
        }
    }

    protected LanguageManager Localizer
    {
        get
        {
            return localizer;
        }
        private set
        {
            localizer = value;
        }
    }

    /// <summary>
    /// Relies on Awake having set the resolutions manager; before that, access throws
    /// NullReferenceException.
    /// </summary>
    protected UnitedNationsLocalization UNLocalization
    {
        get
        {
            return CurrentResolutionManager.Localization;
        }
    }
    #endregion Dependencies


    /// <summary>
    /// Main United Nation view.
    /// </summary>
    /// <value>
    /// The main window. 
    /// It is set automaticaly in case of UnitedNationsListView object put inside United Nation Window.
    /// Otherwise can be set manually (in code) or through INSPECTOR.
    /// </value>
    public UnitedNationsWindow MainWindow
    {
        
        get;
        set;
    }

    #region Unity methods
    void Awake()
    {
        // Null when the view isn't under a UnitedNationsWindow, in which case MainWindow has to be
        // assigned from elsewhere.
        MainWindow = GetComponentInParent<UnitedNationsWindow>();

        CurrentResolutionManager = GlobalManager.Instance.resolutionsManager;
        Localizer = LanguageManager.Instance;
        
    }

    void Start()
    {
        UpdateView();
    }

    /// <summary>
    /// UpdateView runs on every physics step, so overrides must stay cheap or skip work when
    /// nothing changed, as the members list does by comparing list references.
    /// </summary>
    void FixedUpdate()
    {
        UpdateView();
    }
    #endregion Unity methods

    #region View and view helpers
    #region Visibility
    public virtual void ShowView()
    {
        viewRoot.SetActive(true);
        UpdateView();
    }

    public virtual void HideView()
    {
        viewRoot.SetActive(false);
    }
    #endregion Visibility

    public virtual void UpdateView()
    {
    }

    #region Helpers
    protected void ClearGrid()
    {
        if (currentGrid == null)
        {
            return;
        }
        
        Transform[] children =  currentGrid.GetChildList().ToArray();
        // Walks a copied array from last to first, so destroying children doesn't disturb the
        // iteration.
        for(int i = children.Length - 1; i >= 0; i--)
        {
            Destroy(children[i].gameObject);
            currentGrid.repositionNow = true;
        }
        
        // Runs even when there were no children, so the grid layout is refreshed either way.
        currentGrid.Reposition();
    }
    #endregion Helpers
    #endregion View and view helpers
}
