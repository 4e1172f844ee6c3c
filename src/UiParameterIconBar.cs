/*
 * Fills a grid of icons with the static and dynamic modifiers of the parameters listed in
 * parmeterTypes, for the view's CurrentPlayer and, for player-relation parameters, also for the
 * player selected on the map. Refresh runs on UpdateMe and whenever the camera selector reports a
 * province selection. It resets a shared icon cursor, lets each parameter claim pooled icons in
 * order, hides icons past the cursor, and then sizes the grid and background to the visible count.
 * Serialized switches choose static, dynamic or both kinds of modifier and can turn the ignore
 * lists into show-only lists. ShowOnlyModifierInThisType narrows dynamic modifiers to one target.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Filled parameter in icon bar
/// </summary>
public class UiParameterIconBar : UiBasicView
{
    /// <summary>
    /// When true, staticModifiersToIgnore becomes the list of the only static modifier ids to show
    /// instead of ids to skip; the dynamic flag does the same for dynamicModifiersToIgnore. An
    /// empty list filters nothing either way.
    /// </summary>
    [SerializeField] bool takeIngnoredStaticAsOnlyToShow;
    [SerializeField] bool takeIngnoredDynamicAsOnlyToShow;
    [SerializeField] ParamterIconBar.ShowingBehaviour showBehaviuor;
    [SerializeField] List<ParameterProvider.ParameterMappingType> parmeterTypes = new List<ParameterProvider.ParameterMappingType>();
    [SerializeField] List<string> staticModifiersToIgnore = new List<string>();
    [SerializeField] List<string> dynamicModifiersToIgnore = new List<string>();
    /// <summary>
    /// Upper bound on the grid's constraintCount, applied in Refresh.
    /// </summary>
    [SerializeField] int maxGridColumn = 6;

    [SerializeField] GridLayoutGroup iconListRoot;
    [SerializeField] UiIconBarModificator iconModifierPrefab;

    /// <summary>
    /// Icon pool shared by all parameters during one refresh. iconIndex is the next slot to hand
    /// out and visibleIcons counts icons that were filled; Refresh resets both before any parameter
    /// is handled.
    /// </summary>
    List<UiIconBarModificator> icons = new List<UiIconBarModificator>();
    int iconIndex = 0;
    int visibleIcons = 0;

    public List<ParameterProvider.ParameterMappingType> ParmeterTypes
    {
        get
        {
            return parmeterTypes;
        }
    }

    /// <summary>
    /// When non-null, dynamic modifiers with a different TargetId are skipped, except attack-mod
    /// effects; static modifiers are not filtered by it.
    /// </summary>
    public string ShowOnlyModifierInThisType
    {
        get;
        set;
    }

    /// <summary>
    /// Added to the visible count when sizing grid columns, still capped by maxGridColumn.
    /// </summary>
    public int ExtraVisibleIcons
    {
        get;
        set;
    }

    UiBaseWindow ownWindow;
    Image backgroundImage;
    [SerializeField]GameObject backgroundObject;

    protected override void Awake()
    {
        base.Awake();

        ExtraVisibleIcons = 0;
        backgroundImage = GetComponent<Image>();
        // Nearest UiBaseWindow above this object; AddIcon registers new icons with it, and it may
        // be null outside a window.
        ownWindow = GetComponentInParent<UiBaseWindow>();
    }

    private void Start()
    {
        if (GlobalManager.Instance.camSelector != null)
        {
            // Only subscribes if a camera selector exists at Start; OnDestroy removes the same
            // handler so the event stops calling a destroyed bar.
            GlobalManager.Instance.camSelector.OnSelectProvince += Refresh;
        }
    }

    private void OnDestroy()
    {
        if (GlobalManager.Instance.camSelector != null)
        {
            GlobalManager.Instance.camSelector.OnSelectProvince -= Refresh;
        }
    }

    public override void UpdateMe()
    {
        Refresh(null, true);
    }

    /// <summary>
    /// The selection is read from camSelector rather than from the arguments, which is why UpdateMe
    /// can pass null.
    /// </summary>
    public void Refresh(ProvinceOnMap province, bool contex)
    {
        GlobalPlayer player = GlobalManager.Instance.camSelector.SelectedPlayer;
        PlayerProvince provinc = GlobalManager.Instance.camSelector.SelectedPlayerProvince;

        iconIndex = 0;
        visibleIcons = 0;
        for (int parameterTypeId = 0; parameterTypeId < ParmeterTypes.Count; parameterTypeId++)
        {
            // Every type is shown for CurrentPlayer; PLAYER_RELATION is shown a second time for
            // the selected player, and that pass skips static modifiers.
            HandleParameter(CurrentPlayer, ParmeterTypes[parameterTypeId], false);
            if (ParmeterTypes[parameterTypeId] == ParameterProvider.ParameterMappingType.PLAYER_RELATION)
            {
                HandleParameter(player, ParmeterTypes[parameterTypeId], true);
            }
        }

        if (backgroundImage != null)
        {
            backgroundImage.enabled = visibleIcons > 0;
        }

        if (backgroundObject != null)
        {
            SetObjectActive(backgroundObject, visibleIcons > 0);
        }

        // Columns follow the icon count: 3 visible with no extras gives 3 columns, while 9 visible
        // with maxGridColumn 6 gives 6.
        iconListRoot.constraintCount = Mathf.Min(visibleIcons + ExtraVisibleIcons, maxGridColumn);
    }

    private void HandleParameter(GlobalPlayer player, ParameterProvider.ParameterMappingType parameterType, bool asSecondPlayerRelations)
    {
        BaseParameter parameter = ParameterProvider.GetPlayerParameter(player, parameterType);
        if (parameter != null)
        {
            // Modifiers are recalculated before being read, so the icons reflect current values.
            parameter.CalculateModificators();
            CheckParamter(parameter, asSecondPlayerRelations);
        }
    }

    private void CheckParamter(BaseParameter parameter, bool asSecondPlayerRelations = false)
    {
        GlobalPlayer player = GlobalManager.Instance.Player;
        GlobalPlayer enemy = GlobalManager.Instance.camSelector.SelectedPlayer;

        UiIconBarModificator uiIconMod = null;

        // Static modifiers are left out for the second-player relation pass and when only dynamic
        // ones are wanted.
        if (
            showBehaviuor != ParamterIconBar.ShowingBehaviour.ShowDynamicModificators &&
            !asSecondPlayerRelations)
        {
            bool judge = !takeIngnoredStaticAsOnlyToShow;
            for (int modId = 0; modId < parameter.StaticModificator.Count; modId++)
            {
                // judge flips the list's meaning: with the show-only flag off, ids in the list are
                // skipped; with it on, ids not in the list are skipped.
                if (staticModifiersToIgnore.Count > 0 && staticModifiersToIgnore.Contains(parameter.StaticModificator[modId].ModifierId) == judge)
                {
                    continue;
                }

                // Claimed without activation; whether HandleIconBarModificator accepts the icon
                // decides if it is made visible.
                uiIconMod = GetModIcon(false);

                bool shouldBeEnabled = false;
                if (parameter.StaticModificator[modId].HandleIconBarModificator(uiIconMod))
                {
                    visibleIcons++;
                    uiIconMod.UpdateMe();
                    shouldBeEnabled = true;
                }

                if (uiIconMod.gameObject.activeSelf != shouldBeEnabled)
                {
                    uiIconMod.gameObject.SetActive(shouldBeEnabled);
                }
            }
        }

        if (
            showBehaviuor != ParamterIconBar.ShowingBehaviour.ShowStaticModificators)
        {
            PlayerProvince province = GlobalManager.Instance.camSelector.SelectedPlayerProvince;

            bool judge = !takeIngnoredDynamicAsOnlyToShow;
            for (int modId = 0; modId < parameter.DynamicModificator.Count; modId++)
            {
                if (dynamicModifiersToIgnore.Count > 0 && dynamicModifiersToIgnore.Contains(parameter.DynamicModificator[modId].ModifierId) == judge)
                {
                    continue;
                }

                string currParameterToModify = parameter.DynamicModificator[modId].CurrEffect.ParameterToModify;

                // For player relations, opposite copies of the with-all relation effects are
                // dropped, and block relation effects are dropped unless the effect's owner is in
                // the same block as the selected player.
                if (parameter.PropertyMapping == ParameterProvider.ParameterMappingType.PLAYER_RELATION)
                {
                    if ((currParameterToModify == "RelationModifierWithAll" ||
                        currParameterToModify == "RelationModifierWithAllToCountry" ||
                        currParameterToModify == "NgoRelationModifierWithAll") &&
                        parameter.DynamicModificator[modId].IsOposideCopy)
                    {
                        continue;
                    }
                    else if ((currParameterToModify == "AddBlockRelation" ||
                        currParameterToModify == "AddBlockRelationInCountry" ||
                        currParameterToModify == "AddSpyOperationBlockRelationInCountry") &&
                        enemy.MemberOfBlock != parameter.DynamicModificator[modId].Owner.MemberOfBlock)
                    {
                        continue;
                    }
                }

                if (ShowOnlyModifierInThisType != null &&
                    ShowOnlyModifierInThisType != parameter.DynamicModificator[modId].TargetId &&
                    currParameterToModify != "AddAttackModToCountry" &&
                    currParameterToModify != "AttackMod")
                {
                    continue;
                }

                // Dynamic icons are activated on claim and hidden again if the value shows as zero
                // or filling fails; the slot stays used either way.
                uiIconMod = GetModIcon();

                if (!IsValueZero(parameter.DynamicModificator[modId].CurrentValue,
                                 parameter.DynamicModificator[modId].FloatPrecision,
                                 parameter.DynamicModificator[modId].VisualizationFormat))
                {
                    if (parameter.DynamicModificator[modId].FillIconBarModificator(uiIconMod, enemy, province))
                    {
                        visibleIcons++;
                        uiIconMod.UpdateMe();
                    }
                    else if (uiIconMod.gameObject.activeSelf)
                    {
                        uiIconMod.gameObject.SetActive(false);
                    }
                }
                else if(uiIconMod.gameObject)
                {
                    uiIconMod.gameObject.SetActive(false);
                }
            }
        }

        // Icons past the cursor were not claimed so far; they are hidden, with
        // DontHideTooltipOnDisable set first. Later parameters reclaim and reactivate them through
        // GetModIcon.
        for (int iconId = iconIndex; iconId < icons.Count; iconId++)
        {
            icons[iconId].DontHideTooltipOnDisable = true;
            if (icons[iconId].gameObject.activeSelf)
            {
                icons[iconId].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Counts a value as zero when it rounds to zero at the shown precision, scaling by 10 to the
    /// precision, with two extra digits for percents. For example, 0.004 at precision 2 gives 0.4
    /// and is zero, but as a percent it gives 40 and is shown.
    /// </summary>
    bool IsValueZero(float value, int precision, BaseParameter.VisializeFormat visualization)
    {
        int mult = 1;
        if (visualization == BaseParameter.VisializeFormat.AsPercent)
        {
            precision += 2;
        }

        for (int i = 0; i < precision; i++)
        {
            mult *= 10;
        }

        float precisionValue = value * mult;
        return Mathf.Abs(precisionValue) < 0.5f;
    }

    /// <summary>
    /// Returns the pooled icon at iconIndex, creating one when the pool is exhausted, and advances
    /// the cursor on every call; with forceActive false, the active state is left to the caller.
    /// </summary>
    UiIconBarModificator GetModIcon(bool forceActive = true)
    {
        UiIconBarModificator icon = null;
        if (iconIndex > icons.Count - 1)
        {
            icon = AddIcon();
        }
        else
        {
            icon = icons[iconIndex];
        }

        iconIndex++;
        if (forceActive && !icon.gameObject.activeSelf)
        {
            icon.gameObject.SetActive(true);
        }

        return icon;
    }

    private void SetObjectActive(GameObject currentObject, bool setActive)
    {
        if (currentObject.activeSelf != setActive)
        {
            currentObject.SetActive(setActive);
        }
    }

    UiIconBarModificator AddIcon()
    {
        var icon = Instantiate(iconModifierPrefab);
        // SetParent keeps the world transform by default, so the scale is reset to one under the
        // grid.
        icon.transform.SetParent(iconListRoot.transform);
        icon.transform.localScale = Vector3.one;
        
        icons.Add(icon);
        if (ownWindow != null)
        {
            // Adds the new icon to the owning window's views.
            ownWindow.AddUiViews(icon);
        }

        return icon;
    }
}
