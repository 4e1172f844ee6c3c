/*
 * Shows one world event: title, body, picture, the sending country, target country or organization
 * slots, optional system parameters, relation rows and one pooled option row per event option.
 * Load fills everything for an event and must run before options are shown, because each option
 * row reads CurrEvent while loading. Update resizes the scroll viewport every frame from the
 * content height, switching to a wider layout when scrolling is needed. Choosing an option
 * forwards it to the event manager and hides the window; on non-mobile platforms option buttons
 * stay disabled for a short real-time delay after each load.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UiEventWindow : UiBaseWindow
{
    public RawImage graphic;
    public Text eventTitle;
    public Text text;

    public Text mainCountry;
    public Image mainCountryFlag;
    public Transform optionsRoot;
    public UiEventOption optionPrefab;

    /// <summary>
    /// The viewport's preferred height is driven from content's height each frame in Update.
    /// </summary>
    [SerializeField] private Scrollbar scrollBar = null;
    [SerializeField] private RectTransform content = null;
    [SerializeField] private LayoutElement viewport = null;
    /// <summary>
    /// Margin kept free at both the top and bottom of the screen when capping the viewport height.
    /// </summary>
    [SerializeField] private float contentMaxHeight = 0f;

    [SerializeField] private GameObject systemParametersPanel = null;
    [SerializeField] private UiEventWindowSystemParameter economicParameter = null;
    [SerializeField] private UiEventWindowSystemParameter personalParameter = null;
    [SerializeField] private UiEventWindowSystemParameter pacifismParameter = null;

    [SerializeField] private GameObject countryRelationPanel = null;
    [SerializeField] private GameObject organizationRelationPanel = null;
    [SerializeField] private UiEventWindowCountryRelations relationsPrefab = null;
    [SerializeField] private DLC.NGO.UiEventWindowOrganizationRelations organizationRelationsPrefab = null;

    [SerializeField] private GameObject targetCountryObject = null;
    [SerializeField] private GameObject targetCountryRoot = null;

    [SerializeField] private GameObject targetOrganizationsObject = null;
    [SerializeField] private GameObject targetOrganizationsRoot = null;

    [SerializeField] private UiTextWithIcon tergetCountryPrefab = null;
    [SerializeField] private UiTextWithIcon targetOrganizationPrefab = null;

    /// <summary>
    /// Seconds, in unscaled real time, before option buttons become clickable on non-mobile
    /// platforms.
    /// </summary>
    [SerializeField] private float delayToOptionsActivate = 0.5f;
    

    /// <summary>
    /// The event being shown; option rows read it through CurrEvent while they load.
    /// </summary>
    private WorldEvent currEvent;

    private RectTransform mainRect;
    /// <summary>
    /// Country whose capital the main flag click focuses on; null when the event belongs to the
    /// local player or to nobody.
    /// </summary>
    private GlobalPlayer currPlayer;
    private List<UiTextWithIcon> targetCountrySlots = new List<UiTextWithIcon>();
    private List<UiTextWithIcon> targetOrganizationSlot = new List<UiTextWithIcon>();
    private List<UiEventOption> optionButtons = new List<UiEventOption>();
    private List<UiEventWindowCountryRelations> countryRelationsViewList = new List<UiEventWindowCountryRelations>();
    private List<DLC.NGO.UiEventWindowOrganizationRelations> organizationRelationsViewList = new List<DLC.NGO.UiEventWindowOrganizationRelations>();

    [SerializeField] private int maxRelationsToShow = 6;

    public WorldEvent CurrEvent => currEvent;
    EventManager Events => GlobalManager.Instance.events;
    /// <summary>
    /// Window widths without and with a scrollbar, chosen in Update from whether content exceeds
    /// the available height.
    /// </summary>
    [SerializeField] float normalWidth = 500;
    [SerializeField] float scrollWidth = 520;

    /// <summary>
    /// Registers this window as the UI root's event window and takes the rect that Update resizes.
    /// </summary>
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.EventWindow = this;
        this.displayPriority = 900;
        mainRect = mainPanel.GetComponent<RectTransform>();
    } 

    protected override void OnBeforeShowWindow()
    {
        StartCoroutine(ScrollTuUp());
    }

    /// <summary>
    /// Sets the scrollbar to its top value at the end of two consecutive frames after the window is
    /// about to show.
    /// </summary>
    IEnumerator ScrollTuUp()
    {
        yield return new WaitForEndOfFrame();
        scrollBar.value = 1;
        yield return new WaitForEndOfFrame();
        scrollBar.value = 1;

    }

    /// <summary>
    /// Fills the window for worldEvent; a null event returns early and leaves the previous content
    /// in place.
    /// </summary>
    public void Load(WorldEvent worldEvent)
    {
        if (worldEvent == null)
        {
            return;
        }

        bool waitWithOptions = !GlobalManager.Instance.IsRunningOnMobile();

        // Stored before the option rows are assigned below, since each row's LoadOption reads
        // CurrEvent.
        currEvent = worldEvent;
        try
        {
            GlobalPlayer player = worldEvent.eventPlayer;
            string countryName = player != null ? player.Country.interialName : string.Empty;
            // The event name may hold {0} for the event country's name; a name that is not a valid
            // format string, such as one using {1}, throws FormatException and is shown
            // unformatted.
            eventTitle.text = string.Format(CurrEvent.interialName, countryName);
        }
        catch (FormatException)
        {
            eventTitle.text = CurrEvent.interialName;
        }
        text.text = CurrEvent.interialText;
        graphic.texture = CurrEvent.graphic;

        var options = CurrEvent.options;
        // The option pool only grows; rows beyond the current option count are hidden, not
        // destroyed.
        if (optionButtons.Count < options.Count)
        {
            AddOptions(options.Count - optionButtons.Count);
        }

        for (int i = 0; i < optionButtons.Count; i++)
        {
            if (i < options.Count)
            {
                optionButtons[i].gameObject.SetActive(true);
                optionButtons[i].CurrentEventOption = options[i];
            }
            else
            {
                optionButtons[i].gameObject.SetActive(false);
            }

            if (waitWithOptions)
            {
                // Disabled on every row, hidden ones included; ActivateButtonsAfterTime re-enables
                // them all.
                optionButtons[i].MainButton.enabled = false;
            }
        }

        // The country header is hidden for events with no country or the local player's own
        // events, and clearing currPlayer makes the flag click do nothing.
        if (currEvent.eventPlayer == null || currEvent.eventPlayer == GlobalManager.Instance.Player)
        {
            mainCountry.transform.parent.gameObject.SetActive(false);
            currPlayer = null;
        }
        else if (currEvent.eventPlayer != null)
        {
            mainCountry.transform.parent.gameObject.SetActive(true);
            var c = currEvent.eventPlayer.Country;
            mainCountry.text = c.interialName;
            mainCountryFlag.sprite = c.flagSprite;
            currPlayer = currEvent.eventPlayer;
        }

        // NGO events aimed at organizations show organization targets and organization relations;
        // all others use the country variants.
        if (worldEvent.GetIsNgoEvent() && worldEvent.IsTargetingOrganizations())
        {
            RefeshTargetOrganizations();
            LoadSystemParameters(worldEvent);
            LoadOrganizationRelationView(worldEvent);
        }
        else
        {
            RefeshTargetCountries();
            LoadSystemParameters(worldEvent);
            LoadCountryRelations(worldEvent);
        }

        if (waitWithOptions)
        {
            StartCoroutine(ActivateButtonsAfterTime());
        }
    }

    /// <summary>
    /// Re-enables every option button after the delay, measured in real time so it still runs when
    /// game time is scaled.
    /// </summary>
    IEnumerator ActivateButtonsAfterTime()
    {
        yield return new WaitForSecondsRealtime(delayToOptionsActivate);

        for (int i = 0; i < optionButtons.Count; i++)
        {
            optionButtons[i].MainButton.enabled = true;
        }
    }

    /// <summary>
    /// Shows one slot per selected target when the first target is a player and the event allows
    /// it; otherwise both target panels are hidden. Only the first target's type is checked, and
    /// each shown target is read as a player.
    /// </summary>
    private void RefeshTargetCountries()
    {
        if (currEvent.dontShowTargetCountries == false && currEvent.SelectedTargets != null && currEvent.SelectedTargets.Count > 0 && currEvent.SelectedTargets[0].TargetType == EffectTarget.ETargetType.PLAYER)
        {
            var targets = currEvent.SelectedTargets;
            // Positive when more targets than slots exist; that many slots are created, and
            // surplus slots are hidden below.
            int diff = targets.Count - targetCountrySlots.Count;

            // Hide organization target slots
            for (int i = 0; i < targetOrganizationSlot.Count; i++)
                targetOrganizationSlot[i].gameObject.SetActive(false);

            if (diff > 0)
            {
                for (int i = 0; i < diff; i++)
                {
                    var slot = Instantiate(tergetCountryPrefab);
                    slot.transform.SetParent(targetCountryRoot.transform);
                    slot.transform.localScale = Vector3.one;
                    targetCountrySlots.Add(slot);
                }
            }

            for (int i = 0; i < targetCountrySlots.Count; i++)
            {
                var slot = targetCountrySlots[i];
                if (i < targets.Count)
                {
                    var c = targets[i].TargetPlayer.Country;
                    slot.Setup(c.interialName, c.flagSprite);
                    // Stores the target player on the slot so it can refer back to that country.
                    slot.CurrPlayer = targets[i].TargetPlayer;
                    slot.gameObject.SetActive(true);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }

            targetCountryObject.SetActive(true);
            targetOrganizationsObject.SetActive(false);
        }
        else
        {
            targetCountryObject.SetActive(false);
            targetOrganizationsObject.SetActive(false);
        }
    }

    /// <summary>
    /// Organization counterpart of RefeshTargetCountries, shown when the first selected target is
    /// an organization; slots get a localized name and representative sprite and no player.
    /// </summary>
    private void RefeshTargetOrganizations()
    {
        if (currEvent.dontShowTargetCountries == false && currEvent.SelectedTargets != null && currEvent.SelectedTargets.Count > 0 && currEvent.SelectedTargets[0].TargetType == EffectTarget.ETargetType.ORGANIZATION)
        {
            var targets = currEvent.SelectedTargets;
            int diff = targets.Count - targetOrganizationSlot.Count;

            // Hide country target slots
            for (int i = 0; i < targetCountrySlots.Count; i++)
                targetCountrySlots[i].gameObject.SetActive(false);

            if (diff > 0)
            {
                for (int i = 0; i < diff; i++)
                {
                    var slot = Instantiate(targetOrganizationPrefab);
                    slot.transform.SetParent(targetOrganizationsRoot.transform);
                    slot.transform.localScale = Vector3.one;
                    targetOrganizationSlot.Add(slot);
                }
            }

            for (int i = 0; i < targetOrganizationSlot.Count; i++)
            {
                var slot = targetOrganizationSlot[i];
                if (i < targets.Count)
                {
                    string name = LanguageManager.Instance.GetValue(targets[i].TargetOrganization.organizationNameKey);
                    slot.Setup(name, targets[i].TargetOrganization.organizationRepresentativeSprite);
                    slot.CurrPlayer = null;
                    slot.gameObject.SetActive(true);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }

            targetOrganizationsObject.SetActive(true);
            targetCountryObject.SetActive(false);
        }
        else
        {
            targetOrganizationsObject.SetActive(false);
            targetCountryObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resizes the window every frame. For example, with Screen.height 1080 and contentMaxHeight
    /// 90, maxHeight is 900: content 1000 tall gives a 900 viewport and scrollWidth, content 600
    /// tall gives a 600 viewport and normalWidth.
    /// </summary>
    private void Update()
    {
        float ratio = 1;
        Vector2 position = mainRect.sizeDelta;
        float maxHeight = Screen.height - contentMaxHeight * 2 ;
        position.x = normalWidth;

        if ((content.sizeDelta.y * ratio) > maxHeight)
        {

            viewport.preferredHeight = maxHeight;
            position.x = scrollWidth;
          
        }
        else
        {
            viewport.preferredHeight = content.sizeDelta.y;
          

        }

        // On mobile the viewport height is further capped by the layout's event window maximum.
        if (GlobalManager.Instance.IsRunningOnMobile())
        {
            float height = viewport.preferredHeight;
            height = Mathf.Min(height, GameLayout.Instance.eventWindowMaxHeight);
            viewport.preferredHeight = height;
        }

        // Only the width changes here; the rect's existing height is kept.
        mainRect.sizeDelta = position;

    }

    /// <summary>
    /// Called by an option row; the choice is applied for the event's own player before the window
    /// closes.
    /// </summary>
    public void SelectOption(WorldEventOption eventOption)
    {
        Events.SelectEventOption(CurrEvent, eventOption, CurrEvent.eventPlayer, false);
        HideWindow();
    }

    public void ClickOnMainCountryFlag()
    {
        if (currPlayer != null && currPlayer.CapialProvince != null)
        {
            if (GlobalManager.Instance.camSelector != null)
            {
                GlobalManager.Instance.camSelector.SetTarget(currPlayer.CapialProvince.Pos);
            }
        }
    }

    /// <summary>
    /// The panel appears only for a human event player and when the event asks for it; each row
    /// shows the clamped current and target value of one player parameter.
    /// </summary>
    private void LoadSystemParameters(WorldEvent worldEvent)
    {
        var player = worldEvent.eventPlayer;
        if (player == null || player.IsHumanPlayer == false)
        {
            systemParametersPanel.SetActive(false);
            return;
        }

        bool showSystemParameters = worldEvent.showSystemParameters;
        systemParametersPanel.SetActive(showSystemParameters);
        if (showSystemParameters == false)
        {
            return;
        }

        int currValue = player.EconomyControl.ParameterValueClamped;
        int targetValue = player.EconomyControl.TargetValueClamped;
        this.economicParameter.LoadValue(currValue, targetValue);

        currValue = player.Control.ParameterValueClamped;
        targetValue = player.Control.TargetValueClamped;
        this.personalParameter.LoadValue(currValue, targetValue);

        currValue = player.Militarism.ParameterValueClamped;
        targetValue = player.Militarism.TargetValueClamped;
        this.pacifismParameter.LoadValue(currValue, targetValue);
    }


    /// <summary>
    /// Creates nr option rows; each is hidden and bound to this window until Load assigns it an
    /// option.
    /// </summary>
    private void AddOptions(int nr)
    {
        for (int i = 0; i < nr; i++)
        {
            AddOption();
        }
    }

    private void AddOption()
    {
        var o = Instantiate(optionPrefab);
        o.transform.SetParent(optionsRoot);
        o.transform.localScale = Vector3.one;
        o.EventWindow = this;
        o.gameObject.SetActive(false);
        optionButtons.Add(o);
    }

    /// <summary>
    /// Shows one relation row per selected target, relating the event player to that target's
    /// player; targets that are null or have no player get a hidden row. The organization panel is
    /// always hidden here.
    /// </summary>
    void LoadCountryRelations(WorldEvent worldEvent)
    {
        organizationRelationPanel.SetActive(false);
        if (worldEvent == null || worldEvent.showRelations == false)
        {
            countryRelationPanel.SetActive(false);
            organizationRelationPanel.SetActive(false);
            return;
        }

        if (worldEvent.SelectedTargets == null || worldEvent.SelectedTargets.Count  == 0)
        {
            countryRelationPanel.SetActive(false);
            organizationRelationPanel.SetActive(false);
            return;
        }

        organizationRelationPanel.SetActive(false);
        countryRelationPanel.SetActive(true);

        GlobalPlayer player = worldEvent.eventPlayer;
        List<EffectTarget> targetrPlayers = worldEvent.SelectedTargets;

        // Relation rows only grow; when the target list shrinks, extra rows stay pooled and
        // hidden.
        int diff = targetrPlayers.Count - countryRelationsViewList.Count;
        if (diff > 0)
        {
            for (int i = 0; i < diff; i++)
            {
                var slot = Instantiate(relationsPrefab);
                slot.transform.SetParent(countryRelationPanel.transform);
                slot.transform.localScale = Vector3.one;
                countryRelationsViewList.Add(slot);
            }
        }

        // Setup slots
        for (int i = 0; i < countryRelationsViewList.Count; i++)
        {
            var slot = countryRelationsViewList[i];
            if (i < targetrPlayers.Count)
            {
                EffectTarget target = targetrPlayers[i];
                if (target != null && target.TargetPlayer != null)
                {
                    slot.LoadRelations(player, target.TargetPlayer);
                    slot.gameObject.SetActive(true);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }
            else
            {
                slot.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Organization counterpart of LoadCountryRelations: rows load from each target's organization,
    /// with no event player involved, and the country panel is always hidden.
    /// </summary>
    private void LoadOrganizationRelationView(WorldEvent worldEvent)
    {
        countryRelationPanel.SetActive(false);
        if (worldEvent == null || worldEvent.showRelations == false)
        {
            countryRelationPanel.SetActive(false);
            organizationRelationPanel.SetActive(false);
            return;
        }

        if (worldEvent.SelectedTargets == null || worldEvent.SelectedTargets.Count == 0)
        {
            countryRelationPanel.SetActive(false);
            organizationRelationPanel.SetActive(false);
            return;
        }

        countryRelationPanel.SetActive(false);
        organizationRelationPanel.SetActive(true);

        List<EffectTarget> targetOrganizations = worldEvent.SelectedTargets;

        int diff = targetOrganizations.Count - organizationRelationsViewList.Count;
        if (diff > 0)
        {
            for (int i = 0; i < diff; i++)
            {
                var slot = Instantiate(organizationRelationsPrefab);
                slot.transform.SetParent(organizationRelationPanel.transform);
                slot.transform.localScale = Vector3.one;
                organizationRelationsViewList.Add(slot);
            }
        }

        // Setup slots
        for (int i = 0; i < organizationRelationsViewList.Count; i++)
        {
            var slot = organizationRelationsViewList[i];
            if (i < targetOrganizations.Count)
            {
                EffectTarget target = targetOrganizations[i];
                if (target != null && target.TargetOrganization != null)
                {
                    slot.LoadRelations(target.TargetOrganization);
                    slot.gameObject.SetActive(true);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }
            else
            {
                slot.gameObject.SetActive(false);
            }
        }
    }
}
