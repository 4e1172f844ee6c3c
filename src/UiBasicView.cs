/*
 * Base component for views inside a window. On Awake it registers with the nearest parent
 * UiBaseWindow, resolves its tooltip text, applies the global fonts to its whole hierarchy,
 * attaches sounds to buttons, toggles and sliders, and adds a UiContextLockedButton. Subclasses
 * override UpdateMe to fill their labels and may override SetupTooltip to build a custom tooltip.
 * A single shared UiTooltip is used, and its CurrentObject records which view owns it; show, hide
 * and switch all check that ownership. On desktop, pointer exit starts a short countdown that
 * Update runs down before hiding, while on mobile a tap toggles the tooltip instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class UiBasicView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    protected const string SPEARATOR_LINE_KEYWORLD = "[s]";
    /// <summary>
    /// Verbatim string: the split token is a backslash followed by n, not a newline character.
    /// </summary>
    private static string[] separator = new string[] { @"\n" };

    [SerializeField]
    protected Text label;

    [SerializeField]
    protected bool checkForHumanPlayer = true;

    [SerializeField]
    protected string tooltipKey = string.Empty;

    protected int lineIndex = 0;
    /// <summary>
    /// Delay in seconds between pointer exit and hiding; lastTimeTooltipVisible is the countdown,
    /// reset to this value on each enter or exit.
    /// </summary>
    private float timeToFadeTooltip = 0.1f;
    private float lastTimeTooltipVisible = -1f;
    private bool hideTooltip;

    private string tooltipBasicText = string.Empty;

    /// <summary>
    /// When true, disabling this view leaves a tooltip it owns on screen.
    /// </summary>
    public bool DontHideTooltipOnDisable { get; set; }
    public SoundsManager CurrentSoundsManager
    {
        get
        {
            return GlobalManager.Instance.SoundManager;
        }
    }

    public PlayerInfoProvider PlayerInfo
    {
        get
        {
            return GlobalManager.Instance.PlayerInfo;
        }
    }

    public GlobalPlayer CurrentPlayer
    {
        get
        {
            // Looked up on every access rather than cached, so each use in a subclass queries
            // PlayerInfo again.
            return PlayerInfo.GetPlayer(checkForHumanPlayer);
        }
    }

    public UiTooltip CurrTooltip
    {
        get
        {
            return UiTooltip.Instance;
        }
    }

    protected UiContextLockedButton ContextLocker { get; private set; }

    public Text Label
    {
        get { return label; }
        set { label = value; }
    }

    public string TooltipBasicText
    {
        get { return tooltipBasicText; }
        set { tooltipBasicText = value; }
    }

    public virtual void OnDestroy()
    {
        // Unregisters from the parent window found at destroy time, mirroring the registration
        // done in Awake.
        UiBaseWindow window = GetComponentInParent<UiBaseWindow>();
        if (window != null)
        {
            window.RemoveUiView(this);
        }
    }

    protected virtual void Awake()
    {
        UiBaseWindow window = GetComponentInParent<UiBaseWindow>();
        if (window != null)
        {
            window.AddUiViews(this);
        }

        // With an empty key or no LanguageManager, the text is tooltipKey as it stands; an empty
        // key therefore gives no basic tooltip, and ShowTooltip shows nothing unless SetupTooltip
        // returns true.
        if (LanguageManager.Instance != null && !(string.IsNullOrEmpty(tooltipKey)))
        {
            tooltipBasicText = LanguageManager.Instance.GetValue(tooltipKey);
        }
        else
        {
            tooltipBasicText = tooltipKey;
        }

        // Passing false includes legacy Text components as well as TextMeshPro ones.
        SetupFonts(transform, false);
        if (GlobalManager.Instance != null && GlobalManager.Instance.SoundManager != null) 
		{
            SoundsManager sm = GlobalManager.Instance.SoundManager;

            sm.AddSoundToAllButtons(gameObject);
            sm.AddSoundToAllToggles(gameObject);
            sm.AddSoundToAllSliders(gameObject);
        }
        // A new UiContextLockedButton is added on each Awake and exposed to subclasses as
        // ContextLocker.
        ContextLocker = gameObject.AddComponent<UiContextLockedButton>();
    }

    public virtual void UpdateMe()
    {
    }

    public void UpdateTooltip()
    {
        // Re-runs ShowTooltip only while this view owns the tooltip, so its contents follow fresh
        // data; any exception is caught and logged instead of propagating out of the update.
        try
        {
            if (CurrTooltip.CurrentObject == gameObject)
            {
                ShowTooltip();
            }
        }
        catch (System.Exception)
        {
            Debug.LogErrorFormat("MissingReferenceException in:{0}", this);
        }
    }

    public virtual void Initialize()
    {

    }

    /// <summary>
    /// Subclasses fill the tooltip themselves and return true; the default false makes ShowTooltip
    /// fall back to tooltipBasicText.
    /// </summary>
    protected virtual bool SetupTooltip()
    {
        return false;
    }

    public void OnClickAction()
    {
        if (GlobalManager.Instance.IsRunningOnMobile())
        {
            SwitchTooltip();
        }
    }

    protected string GetPercentFormat(float value, string format = "F2")
    {
        // Example: 0.1234 with "F2" gives "12.34%".
        return string.Format("{0}%", (value * 100f).ToString(format));
    }

    protected virtual Vector3 GetTooltipPos()
    {
        return transform.position;
    }

    protected void ShowTooltip()
    {
         // Shows when custom setup succeeded, or when a basic text exists and ShowBasicTooltip
         // allows it; the basic line is written only when no custom setup ran, so custom lines are
         // not overwritten. Ownership is claimed after Show.
         bool result = SetupTooltip();
         if ( result || (!string.IsNullOrEmpty(tooltipBasicText) && ShowBasicTooltip()) )
         {
             if (result == false)
             {
                 CurrTooltip.SetLine(tooltipBasicText);
             }
             CurrTooltip.Show(GetTooltipPos());
             CurrTooltip.CurrentObject = gameObject;
         }
    }

    protected void HideTooltip()
    {
        if (CurrTooltip == null) return;
        GameObject go = CurrTooltip.CurrentObject;
        // Hides only when the tooltip has no owner or this view owns it, so one view cannot hide a
        // tooltip another view has taken.
        if ((go == null || go == gameObject))
        {
            CurrTooltip.Hide();
            CurrTooltip.CurrentObject = null;
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (GlobalManager.Instance != null && !GlobalManager.Instance.IsRunningOnMobile())
        {
            // Resetting the countdown and clearing hideTooltip cancels a hide still pending from
            // an earlier exit.
            lastTimeTooltipVisible = timeToFadeTooltip;
            hideTooltip = false;
            ShowTooltip();
        }
        else
        {
            // On mobile, or when GlobalManager is missing, entering toggles the tooltip instead.
            SwitchTooltip();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (GlobalManager.Instance != null && !GlobalManager.Instance.IsRunningOnMobile())
        {
            lastTimeTooltipVisible = timeToFadeTooltip;
            hideTooltip = true;
            // Exit shows the tooltip again rather than hiding it; HandleTooltipFade hides it once
            // the countdown runs out, so it stays up for timeToFadeTooltip seconds.
            ShowTooltip();
        }
    }

    protected void OnClick()
    {
        OnClickAction();
    }

    /// <summary>
    /// Owner with the tooltip shown hides it, owner with it hidden shows it, and any other view
    /// takes the tooltip over and shows it.
    /// </summary>
    protected void SwitchTooltip()
    {
        if (CurrTooltip.CurrentObject == gameObject)
        {
            if (CurrTooltip.IsShow)
            {
                HideTooltip();
            }
            else
            {
                ShowTooltip();
            }
        }
        else
        {
            ShowTooltip();
        }
    }


    protected virtual void Update()
    {
        // Uses the static mobile check, so the fade countdown runs only off mobile.
        if (!GlobalManager.IsRunningOnMobileStatic())
        {
            HandleTooltipFade();
        }
    }

    protected void HandleTooltipFade()
    {
        if (hideTooltip == true)
        {
            // Example: with a 0.1 s delay at 60 fps, frame times of about 0.0167 s hide the
            // tooltip around the sixth frame after exit.
            lastTimeTooltipVisible -= Time.deltaTime;
            if (lastTimeTooltipVisible <= 0f)
            {
                HideTooltip();
                hideTooltip = false;
            }
        }
    }

    /// <summary>
    /// Walks the whole subtree depth-first, giving Text components the GUI font and material unless
    /// onlyMeshPro is set, and giving TextMeshPro components the province font asset; only
    /// components of type TextMeshPro are matched.
    /// </summary>
    protected void SetupFonts(Transform currentTransform, bool onlyMeshPro = false)
    {
        if (GlobalManager.Instance == null)
        {
            return;
        }

        Font currFont = GlobalManager.Instance.guiFont;
        Material currFontMaterial = GlobalManager.Instance.guiFontMaterial;

        Text[] texts = null;
        if (onlyMeshPro == false)
        {
            texts = currentTransform.GetComponents<Text>();
        }
        TextMeshPro[] textMeshPros = currentTransform.GetComponents<TextMeshPro>();
        
        if (onlyMeshPro == false)
        {
            for (int textsIdx = 0; textsIdx < texts.Length; textsIdx++)
            {
                Text currText = texts[textsIdx];
                currText.font = currFont;
                currText.material = currFontMaterial;
            }
        }

        for (int textMeshProsIdx = 0; textMeshProsIdx < textMeshPros.Length; textMeshProsIdx++)
        {
            TextMeshPro tmPro = textMeshPros[textMeshProsIdx];
            tmPro.font = GlobalManager.Instance.ProvinceFontAsset;
        }

        for (int i = 0; i < currentTransform.childCount; i++)
        {
            SetupFonts(currentTransform.GetChild(i), onlyMeshPro);
        }
	}

    public static string[] SplitLines(string text)
    {
        // StringSplitOptions.None keeps empty entries, so leading, trailing or consecutive
        // separators yield empty strings.
        return text.Split(separator, System.StringSplitOptions.None);
    }


    protected void SetObjectActive(GameObject currentObject, bool isActive)
    {
        // Accepts null and calls SetActive only when the state actually changes.
        if (currentObject != null && currentObject.activeSelf != isActive)
        {
            currentObject.SetActive(isActive);
        }
    }

    private void OnDisable()
    {
        if (CurrTooltip != null)
        {
            // Hides only a tooltip this view owns, unless DontHideTooltipOnDisable is set.
            if (CurrTooltip.CurrentObject == gameObject && DontHideTooltipOnDisable == false)
            {
                HideTooltip();
            }
        }
    }

    public bool ShowBasicTooltip()
    {
        // Basic tooltips are blocked only on mobile while GameLayout has them turned off; off
        // mobile they are always allowed.
        if (GlobalManager.Instance.IsRunningOnMobile() && GameLayout.Instance.GetBasicTooltipVisible() == false)
        {
            return false;
        }
        return true;
    }
}
