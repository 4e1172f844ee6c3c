using UnityEngine;

/// <summary>
/// Provides base information for View classes in UnitedNations package
/// </summary>
public class UnitedNationsBaseView : MonoBehaviour
{
    #region Text fields
    [SerializeField]
    private UILabel propositionNameLabel;

    [SerializeField]
    private UILabel proposerNameLabel;

    [SerializeField]
    protected UITexture proposerTexture;
    #region Proposition duration fields
    [SerializeField]
    private UILabel propositionDurationLabel;
    [SerializeField]
    private UIProgressBar propositionProgressBar;
    [SerializeField]
    private string durationLocalizationKey = "DAYS_LEFT";
    #endregion Proposition duration fields

    #endregion Text fields
    #region Managers and providers
    private GlobalManager currentManager;
    private ResolutionsManager currentResolutionsManager;
    private LanguageManager localizer;
    private GlobalPlayer humanPlayer;
    #endregion Managers and providers

    #region Properties
    #region Drag and Drop
    /// <summary>
    /// Drag-and-drop removal flag; list views destroy views whose flag is set.
    /// </summary>
    public bool RemoveMe
    {
        get;
        set;
    }
    #endregion Drag and Drop
    public UILabel PropositionNameLabel
    {
        get
        {
            return propositionNameLabel;
        }
    }

    public UILabel ProposerNameLabel
    {
        get
        {
            return proposerNameLabel;
        }
    }

    public UITexture ProposerTexture
    {
        get
        {
            return proposerTexture;
        }

    }

    public UILabel PropositionDurationLabel
    {
        get
        {
            return propositionDurationLabel;
        }
    }

    public UIProgressBar PropositionProgressBar
    {
        get
        {
            return propositionProgressBar;
        }
    }

    protected string DurationLocalizationKey
    {
        get
        {
            return durationLocalizationKey;
        }
    }

    /// <summary>
    /// Localized cancel prefix; it is loaded once in Awake and again only through ReloadNamePrefix.
    /// </summary>
    protected string NamePrefix
    {
        get;
        private set;
    }
    #region Parents
    /// <summary>
    /// Main United Nation view.
    /// </summary>
    /// <value>
    /// The main window. 
    /// It is set automaticaly in case of UnitedNationsBaseView object put inside United Nation Window.
    /// Otherwise can be set manually (in code) or through INSPECTOR.
    /// </value>
    public UnitedNationsWindow MainWindow
    {
        
        get;
        set;
    }
    #endregion Parents
    #region Managers and providers
    protected GlobalManager CurrentManager
    {
        get
        {
            return currentManager;
        }
        private set
        {
            currentManager = value;
        }
    }

    protected ResolutionsManager CurrentResolutionsManager
    {
        get
        {
            return currentResolutionsManager;
        }
        private set
        {
            currentResolutionsManager = value;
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
    /// This throws if the resolutions manager was not found in Awake.
    /// </summary>
    protected UnitedNationsLocalization UNLocalization
    {
        get
        {
            return CurrentResolutionsManager.Localization;
        }

    }
    #endregion Managers and providers

    protected GlobalPlayer HumanPlayer
    {
        get 
        {
            return humanPlayer;
        }
        private set
        {
            humanPlayer = value;
        }
    }

    protected UiPopup UiPopup
    {
        get
        {
            return UnityUiRoot.Instance.PopupWindow;
        }
    }

    #endregion Properties


    /// <summary>
    /// Shows the details of currentProposition.
    /// </summary>
    public void ShowDetails(string title, string content)
    {
        // The main window is hidden while the popup is open and shown again by HandleClosePopup.
        ToggleWindow(false);

        UiPopup.ShowOkPopup(HandleClosePopup, title, content, UiPopupSetupManager.PopupType.resolutionText);
    }

    public void HandleClosePopup()
    {
        ToggleWindow(true);
    }

    #region Helpers

    /// <summary>
    /// Reloads the name prefix.
    /// </summary>
    protected void ReloadNamePrefix()
    {
        // Localizer and the resolutions manager must be set first, so this runs at the end of
        // Awake.
        NamePrefix = Localizer.GetValue(UNLocalization.CancelPropositionPrefixKey);
    }
    #endregion Helpers

    #region Visibility
    /// <summary>
    /// Toggles the visibility of main window.
    /// </summary>
    /// <param name='showWindow'>
    /// Set to TRUE to show window. Set to FALSE to hide window.
    /// </param>
    protected void ToggleWindow(bool showWindow)
    {
        //If window isn't set there is no point to continue processing.
        if (MainWindow == null)
        {
            return;
        }

        if (showWindow)
        {
            MainWindow.ShowWindow();
        }
        else
        {
            MainWindow.Hide();
        }
    }
    #endregion Visibility
    #region Unity events
    /// <summary>
    /// Dependencies are cached here once; a view that is never awoken has null managers.
    /// </summary>
    void Awake()
    {
        CurrentManager = GlobalManager.Instance;
        CurrentResolutionsManager = CurrentManager.resolutionsManager;
        HumanPlayer = CurrentManager.Player;
        Localizer = LanguageManager.Instance;
        
        ReloadNamePrefix();
    }
    #endregion Unity events
}
