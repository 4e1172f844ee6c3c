/*
 * Shows one game effect, or a parameter modifier, as an icon with name and value texts and an
 * optional target flag, hiding its own object when the effect should not be displayed. LoadEffect
 * first fills the cached name, value and sprite from the parameter definition's icon data. It then
 * applies overrides in a fixed order: NGO availability, inactive organizations, hidden service
 * effects, no-effect text, target, project and organization names, province, and the checks in
 * CheckVisibility. Each hiding rule deactivates the object and returns before Refresh, which
 * copies the cache into whichever UI elements are assigned. LoadModificator and UpdateValue fill
 * the same cache, which the tooltip also reads.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using DLC;
using DLC.NGO;

public class UiEffectIcon : UiBasicView
{
    public static string[] showEventTriggeringEffects = new string[] { "TriggerEvent", "TriggerRandomEvent", "ForceEventCheck", "TriggerInfoNotification", "CloseTriggeredInfoNotification" };
    /// <summary>
    /// Applies only to effects with the PLAYER_CUSTOM_SETTINGS mapping; names are matched exactly
    /// and case-sensitively.
    /// </summary>
    public static string[] customEffectInvisible = new string[] { "TriggerEvent", "TriggerRandomEvent", "ForceEventCheck", "MoveNorthLimitToLevel", "SetCountryFlag", "TriggerInfoNotification", "CloseTriggeredInfoNotification", "SetCountryColor"}; //here will be put service effects

    public Image effectIcon;
    public Text effectName;
    public Text effectValue;
    public GameObject extraIcon;

    public GameObject targetIcon;
    public Image targetFlag;


    public bool showTooltip;

    string nameText;
    string valueText;
    Sprite iconSprite;
    /// <summary>
    /// Stays true until LoadEffect gets past the NGO and organization checks; it is cleared even
    /// when the effect is hidden afterwards.
    /// </summary>
    bool havenBeenLoadYet = true;
 
    public bool IsNgoEffect { get; set; }

    public string NameText
    {
        get { return nameText; }
        set { nameText = value; }
    }

    public string ValueText
    {
        get { return valueText; }
        set { valueText = value; }
    }

    public Sprite IconSprite
    {
        get { return iconSprite; }
        set { iconSprite = value; }
    }


    public bool HavenBeenLoadYet { get { return havenBeenLoadYet; } }

    /// <summary>
    /// True only for PLAYER_CUSTOM_SETTINGS effects whose parameter name is in
    /// customEffectInvisible.
    /// </summary>
    public static bool EffectIsOnInvisibleList(EffectValue effect)
    {
        if (effect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS)
        {
            foreach (string item in customEffectInvisible)
                if (effect.ParameterToModify == item)
                    return true;
        }
        return false;
    }

    /// <summary>
    /// Gives the same result as the one-argument overload and sets the out flag to false.
    /// </summary>
    public static bool EffectIsOnInvisibleList(EffectValue effect, out bool showEventTriggeringDebug)
    {
        showEventTriggeringDebug = false;
        if (effect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS)
        {
            bool showTriggerEventEffects = GlobalManager.Instance.events.ShowTriggerEventEffects;
            foreach (string item in customEffectInvisible)
                if (effect.ParameterToModify == item)
                    return true;
        }
        return false;
    }

    public UiEffectIcon()
    {
        
    }

    public Text EffectValue
    {
        get
        {
            return effectValue;
        }
    }

    public void LoadEffect(EffectValue effect, bool revert = false, GlobalPlayer target = null, PlayerProvince selectProvince = null, string noEffectText = null, GlobalPlayer owner = null)
    {
        ParameterProvider theParameterProvider = GlobalManager.Instance.ParametersProvider;
        BaseParameter parameterDefinition = theParameterProvider.GetParameterDefinition(effect.ParameterMapping);
        // Without a definition the cached texts and sprite keep whatever earlier loads left in
        // them.
        if (parameterDefinition != null)
        {
            IsNgoEffect = parameterDefinition.IsNgoEffect;
            // NGO effects are hidden when the NGO DLC is not available.
            if (IsNgoEffect && !DlcManager.IsDlcAvailable( DlcManager.EDlcType.NGO))
            {
                gameObject.SetActive(false);
                return;
            }

            // Icon data is always built for the human player, whatever target or owner is passed.
            BaseParameter.EffectIconData iconData = parameterDefinition.GetEffectIconData(effect, revert, PlayerInfo.HumanPlayer, false);

            if (iconData != null)
            {
                valueText = iconData.iconValue;
                nameText = iconData.iconName;
                iconSprite = iconData.iconSprite;
            }
            else
            {
                Debug.Log(string.Format("effect {0} {1} havn't setup icon in Paramter provider", effect.ParameterMapping.ToString(), effect.ParameterToModify));
            }
        }

        if (effect.ParameterMapping == ParameterProvider.ParameterMappingType.ORGANIZATION_RELATIONS && effect.ParameterToModify == "AddOrganizationRelations")
        {
           // Relations with an organization that exists but is not ACTIVE are hidden; an unknown
           // organization id passes.
           Organization organization=  NgoManager.Instance.GetOrganization(effect.TargetId);
            if (organization != null && organization.OrganizationState != Organization.EOrganizationState.ACTIVE)
            {
                gameObject.SetActive(false);
                return;
            }
        }

        havenBeenLoadYet = false;
        bool showEventTriggeringDebug;
        // A noEffectText overrides hiding: the name becomes that text, the value is emptied and
        // the no-effect project icon is used.
        if (EffectIsOnInvisibleList(effect, out showEventTriggeringDebug) && noEffectText == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (noEffectText != null)
        {
            valueText = string.Empty;
            nameText = noEffectText;
            iconSprite = GlobalManager.Instance.programs.NoEffectInProjectIcon;
        }
        else if (showEventTriggeringDebug)
        {
            nameText = string.Format("{0}, {1}, {2}, {3}", effect.ParameterToModify, effect.TargetId, effect.StringValue, effect.Value.ToString("F0"));
        }


        // With a targetIcon the target's flag is shown; without one the target country's name is
        // appended to the name in parentheses.
        bool showTarget = target != null;
        if (targetIcon != null)
        {
            targetIcon.SetActive(showTarget);
            if (showTarget && target != null)
            {
                targetFlag.sprite = target.Country.flagSprite;
            }
        }
        else
        {
            if (showTarget && target != null)
            {
                nameText += string.Format(" ({0})", target.Country.interialName);
            }
        }

        // These two effects show a localized name, looked up from the target id or the string
        // value, instead of a number.
        if (effect.ParameterMapping == ParameterProvider.ParameterMappingType.ORGANIZATION_RELATIONS && effect.ParameterToModify == "ActivateNgoOrganization")
        {
            string name = LanguageManager.Instance.GetValue(effect.TargetId);
            valueText = string.Format("{0}", name);
        }

        if(effect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_PROGRAMS && effect.ParameterToModify == "ImplementProject")
        {
            valueText = LanguageManager.Instance.GetValue(effect.StringValue);
        }

        // A selected province replaces any value set so far; for DeclareWar, CheckVisibility below
        // sets the value again.
        if (selectProvince != null && selectProvince.Prov != null)
        {
            valueText = selectProvince.Prov.interialName;
        }

        // CheckVisibility returns true when the icon should be hidden.
        if (CheckVisibility(effect, owner))
        {
            gameObject.SetActive(false);
            return;
        }

        // Without a parameter definition there is no visualisation data.
        BaseParameter.ElementsVisualisation elementData = parameterDefinition != null ? parameterDefinition.GetElementVisualisation(effect.ParameterToModify) : null;
        // Element data can force the effect's behaviour to resetOnEnd or applyOnce; any other
        // setting leaves it unchanged.
        if (elementData != null)
        {
            if (elementData.ForceBehaviour == BaseParameter.ForceBahaviourType.resetOnEnd)
            {
                effect.Behaviour = global::EffectValue.EffBehaviour.resetOnEnd;
            }
            else if (elementData.ForceBehaviour == BaseParameter.ForceBahaviourType.applyOnce)
            {
                effect.Behaviour = global::EffectValue.EffBehaviour.applyOnce;
            }
        }

        Refresh();
    }

    /// <summary>
    /// Returns true when the icon should be hidden. The target player is looked up from TargetId,
    /// falling back to StringValue as a country id, and DeclareWar also writes the target's name
    /// into the value.
    /// </summary>
    private bool CheckVisibility(global::EffectValue effect, GlobalPlayer owner)
    {
        GlobalPlayer target = GlobalManager.Instance.Countries.GetPlayerFromCountryId(effect.TargetId);
        if (target == null)
        {
            if (!string.IsNullOrEmpty(effect.StringValue))
                target = GlobalManager.Instance.Countries.GetPlayerFromCountryId(effect.StringValue);
        }

        if (effect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_WARMONGER && effect.ParameterToModify == "DeclareWar")
        {
            if (target != null)
            {
                valueText = target.Country.interialName;
                if(owner!=null && owner.IsHumanPlayer)
                {
                    string value = LanguageManager.Instance.GetValue("BAD_BOY");
                    // For a human owner the value gains the warmonger cost; a score of 5 appends "
                    // (+5 " followed by the localized BAD_BOY text and a closing bracket.
                    int score = GlobalManager.Instance.war.GetWarmongerForStartWar(owner, target);
                    valueText += string.Format(" (+{0} {1})", score, value);
                }
            }
            return false;
        }

        if (effect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS && effect.ParameterToModify == "ForceBlockMemberToLeaveBlock")
        {
            // Forcing a member out of a block is hidden when there is no target, the target is in
            // no block, or the target leads its block.
            if (target == null || target.MemberOfBlock == null || target.MemberOfBlock.Leader == target)
                return true;
        }


        return false;
    }

    /// <summary>
    /// Linear search with exact string equality; an empty array gives false.
    /// </summary>
    public static bool IsStringOnList(string stringToFind, string[] array)
    {
        for (int i = 0; i < array.Length; i++)
            if (array[i] == stringToFind)
                return true;
        return false;
    }


    protected override bool SetupTooltip()
    {
        // Returns false without filling the tooltip when showTooltip is off. Otherwise one line
        // shows name and value separated by a space, with the icon.
        if (!showTooltip)
            return false;

        CurrTooltip.Clear();
        CurrTooltip.SetLine(string.Empty);
        CurrTooltip.AddLine(string.Format("{0} {1}", nameText, valueText), iconSprite);
        return true;
    }

    public void LoadModificator(ParameterModifier mod)
    {
        nameText = mod.InterialName;
        valueText = mod.StringValue;
        iconSprite = mod.IconSprite;
        Refresh(); 
    }

    /// <summary>
    /// Shows the number with four decimals, e.g. 0.5 as 0.5000, keeping the name and icon.
    /// </summary>
    public void UpdateValue(float value)
    {
        valueText = value.ToString("F4");
        Refresh();
    }

    /// <summary>
    /// Each UI element is optional, so prefabs lacking a text or icon still work.
    /// </summary>
    private void Refresh()
    {
        if (effectValue!= null)
            effectValue.text = valueText;

        if (effectName != null )
            effectName.text = nameText;

        if (effectIcon != null )
            effectIcon.sprite = iconSprite;
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }
}
