/*
 * Builds one clickable option row in the event window: its text plus a pooled list of effect icons
 * that each describe one effect of the option. Assigning CurrentEventOption runs LoadOption, which
 * reads the owning window's current event, so EventWindow and that event must be set first.
 * Effects are listed only when the event belongs to the local player; double-target options list
 * primary effects for one target and secondary effects for a second. The static HideCoruptedEffect
 * and SetupEffect pair turns an effect's target ids into localized country, province, culture or
 * building names, either appended to the effect name or written into the value label.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiEventOption : UiBasicView
{
    /// <summary>
    /// Localization key for the generic label used when an effect hits more than one selected
    /// country.
    /// </summary>
    private static string participatingCountriesString = "EVENT_OPTION_PARTICIPATING_COUNTRIES";
    /// <summary>
    /// Localization key for the generic label used when an effect hits more than one selected
    /// organization.
    /// </summary>
    private static string participatingOrganizationsString = "PARTICIPATING_ORGANIZATIONS";


    private WorldEventOption currentEventOption;
    private UiEventWindow eventWindow;

    public Text optionText;
    public Transform effectRoot;
    public UiEffectIcon effectIconPrefab;

    /// <summary>
    /// Pool of instantiated effect icons; it grows on demand and is never shrunk, and inactive
    /// entries are free for reuse.
    /// </summary>
    private List<UiEffectIcon> effectIcons = new List<UiEffectIcon>();

    /// <summary>
    /// Cached localized format for the duration suffix, fetched on the first LoadOption and reused
    /// for every later load on this instance.
    /// </summary>
    private string temporaryText = null;

    public WorldEventOption CurrentEventOption
    {
        get
        {
            return currentEventOption;
        }
        set
        {
            currentEventOption = value;
            LoadOption();
        }
    }

    public UiEventWindow EventWindow
    {
        get
        {
            return eventWindow;
        }
        set
        {
            eventWindow = value;
        }
    }

    /// <summary>
    /// Looked up lazily in LoadOption. The window only adds option rows for options it loads in the
    /// same pass, so every row has run LoadOption and has this set before the window reads it.
    /// </summary>
    public Button MainButton { get; set; }

    /// <summary>
    /// Rebuilds the row for the current option: hides all icons, writes the option text, then
    /// refills icons. It reads EventWindow.CurrEvent, so the window must store the event before
    /// assigning options.
    /// </summary>
    void LoadOption()
    {
        if (MainButton == null)
        {
            MainButton = GetComponent<Button>();
        }

        var events = GlobalManager.Instance.events;
        if (temporaryText == null)
        {
            temporaryText = LanguageManager.Instance.GetValue(events.temporaryTextKey);
        }

        // Must run before any GetIcon call: it also drops destroyed icons from the pool, which the
        // lookup in GetIcon assumes.
        DisableIcons();
        // For a double-target option with a known target, the option text is a format string whose
        // {0} becomes the target's country name.
        if (CurrentEventOption.IsDoubleTargetOption && CurrentEventOption.TargetPlayer != null)
        {
            optionText.text = string.Format(CurrentEventOption.interialText, CurrentEventOption.TargetPlayer.Country.interialName);
        }
        else
        {
            optionText.text = CurrentEventOption.interialText;
        }

        var ev = this.EventWindow.CurrEvent;

        // Effect icons are filled only when the event belongs to the local player; otherwise the
        // row keeps just its text, with all icons hidden.
        if (ev.eventPlayer == GlobalManager.Instance.Player)
        {
            int effectCount = CurrentEventOption.effects.Count + CurrentEventOption.secondaryEffects.Count;
            if (effectIcons.Count < effectCount)
            {
                AddEffects(CurrentEventOption.effects.Count - effectIcons.Count);
            }

            if (!CurrentEventOption.IsDoubleTargetOption)
            {
                LoadEffects(ev, currentEventOption.durationTime);
            }
            else
            {
                // Primary effects are labelled against TargetPlayer and secondary effects against
                // SecondaryTargetPlayer, each pass taking further free icons from the pool.
                LoadEffects(ev, currentEventOption.durationTime, CurrentEventOption.TargetPlayer);
                LoadEffects(ev, currentEventOption.durationTime, CurrentEventOption.SecondaryTargetPlayer, true);
            }
        }
    }

    public void SelectOption()
    {
        EventWindow.SelectOption(CurrentEventOption);
    }

    /// <summary>
    /// Fills one icon per effect in the chosen list and decorates its name with the target and
    /// duration. It writes each effect's TargetId back onto the effect, so later reads of that
    /// effect, including the checks below, see the id resolved for the event player.
    /// </summary>
    void LoadEffects(WorldEvent worldEvent, int timeDuration, GlobalPlayer targetPlayer = null, bool asSecondary = false)
    {
        // Secondary effects are used only when the option is double-target and the secondary pass
        // was requested; any other call uses the primary list.
        var effects = CurrentEventOption.IsDoubleTargetOption && asSecondary ? CurrentEventOption.secondaryEffects : CurrentEventOption.effects;
        for (int i = 0; i < effects.Count; i++)
        {
            UiEffectIcon icon = GetIcon();
            icon.LoadEffect(effects[i], false, targetPlayer, null, null, worldEvent.eventPlayer);
            // Resolved after the icon is loaded but before the organization and HideCoruptedEffect
            // checks below, which both read TargetId.
            effects[i].TargetId = effects[i].GetTargetId(worldEvent.eventPlayer, null);

            // Conditionally targeted effects on single-target options name the event's selected
            // target: one existing player gives its country name, organizations give either one
            // localized name or, for several, the generic organizations label.
            if (effects[i].TargetByConditions && CurrentEventOption.IsDoubleTargetOption == false)
            {
                var eventTargets = worldEvent.SelectedTargets;
                if (eventTargets != null && eventTargets.Count == 1 && eventTargets[0] != null && eventTargets[0].TargetPlayer != null)
                {
                    // A single player target flagged NoneExist gets no suffix.
                    if (eventTargets[0].TargetPlayer.NoneExist == false)
                    {
                        icon.effectName.text += string.Format(" ({0})", eventTargets[0].TargetPlayer.Country.interialName);
                    }
                }
                else if (eventTargets != null && eventTargets.Count > 0 && eventTargets[0] != null && eventTargets[0].TargetOrganization != null)
                {
                    if (eventTargets.Count > 1)
                    {
                        icon.effectName.text += string.Format(" ({0})", LanguageManager.Instance.GetValue(participatingOrganizationsString));
                    }
                    else
                    {
                        string organizationName = LanguageManager.Instance.GetValue(eventTargets[0].TargetOrganization.organizationId);
                        icon.effectName.text += string.Format(" ({0})", organizationName);
                    }
                }
            }

            // targeted NGO but target is provided by worldEvent data
            if (effects[i].TargetByConditions == false && effects[i].ParameterMapping == ParameterProvider.ParameterMappingType.ORGANIZATION_RELATIONS)
                if (effects[i].ParameterToModify != "AddRelationToActiveOrganizations" && effects[i].ParameterToModify != "ActivateNgoOrganization")
                    if (!string.IsNullOrEmpty( effects[i].TargetId))
                    {
                        string organizationName = LanguageManager.Instance.GetValue(effects[i].TargetId );
                        icon.effectName.text += string.Format(" ({0})", organizationName);
                    }

            // Name and value rewriting is skipped for double-target options, whose target names
            // come from the option text instead.
            if (!CurrentEventOption.IsDoubleTargetOption)
            {
                HideCoruptedEffect(icon.effectName, icon.effectValue, effects[i], worldEvent);
            }
            // Effects that last beyond one application and have a positive duration get the cached
            // format with the duration as {0}; with duration 0 or applyOnce, nothing is appended.
            if (effects[i].Behaviour != EffectValue.EffBehaviour.applyOnce && timeDuration > 0)
            {
                icon.effectName.text += string.Format(" ({0})", string.Format(temporaryText, timeDuration));
            }

            // if we dont know target and we are selecting player to act on, we can modify anyone
            icon.extraIcon.SetActive(effects[i].TargetByConditions && CurrentEventOption.IsDoubleTargetOption == false &&
                (worldEvent.SelectedTargets == null || worldEvent.SelectedTargets.Count == 0 ||
                (worldEvent.SelectedTargets[0] != null && worldEvent.SelectedTargets[0].TargetType == EffectTarget.ETargetType.PLAYER)));
        }
    }

    /// <summary>
    /// Hides every pooled icon and removes entries Unity reports as destroyed; it walks backwards
    /// so RemoveAt does not shift entries not yet visited.
    /// </summary>
    void DisableIcons()
    {
        for (int i = effectIcons.Count - 1; i >= 0; i--)
        {
            UiEffectIcon icon = effectIcons[i];
            if (icon != null)
            {
                icon.gameObject.SetActive(false);
            }
            else
            {
                effectIcons.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns the first hidden pooled icon, creating one if none is free, and activates it; icons
    /// are therefore handed out in pool order until the pool runs out.
    /// </summary>
    UiEffectIcon GetIcon()
    {
        var icon = effectIcons.Find((tmpIcon) =>
        {
            return !tmpIcon.gameObject.activeSelf;
        });

        if (icon == null)
        {
            icon = AddEffect();
        }

        icon.gameObject.SetActive(true);

        return icon;
    }

    void AddEffects(int nr)
    {
        for (int i = 0; i < nr; i++)
        {
            AddEffect();
        }
    }

    /// <summary>
    /// Creates an icon under effectRoot with unit local scale, hidden and added to the pool, so
    /// callers must activate it themselves.
    /// </summary>
    UiEffectIcon AddEffect()
    {
        UiEffectIcon icon = Instantiate(effectIconPrefab);
        icon.transform.SetParent(effectRoot);
        icon.transform.localScale = Vector3.one;
        icon.gameObject.SetActive(false);
        effectIcons.Add(icon);
        return icon;
    }
    /// <summary>
    /// SetEffectValue replaces the value label; AddEffectName appends " (name)" to the name label.
    /// </summary>
    private enum Behaviour { SetEffectValue, AddEffectName}
    /// <summary>
    /// Which lookup SetupEffect performs on an id; OnlyLocalize treats the id as a localization key
    /// with no lookup.
    /// </summary>
    private enum CheckTypes { Country, Province, Culture, Building, OnlyLocalize}

    /// <summary>
    /// Chooses, by parameter mapping and parameter name, which id of the effect to resolve and
    /// which label gets the result; mappings and names not listed leave both labels untouched.
    /// worldEvent is optional and is only used for the multi-target check on player effects.
    /// </summary>
    public static void HideCoruptedEffect(Text effectNameText, Text effectValue, EffectValue effect, WorldEvent worldEvent = null)
    {
            var mapping = effect.ParameterMapping;

            if (mapping == ParameterProvider.ParameterMappingType.PLAYER_RELATION || mapping == ParameterProvider.ParameterMappingType.PLAYER_WARMONGER || mapping == ParameterProvider.ParameterMappingType.PLAYER_MONEY)
            {
                GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(effect.TargetId);
                string ptm = effect.ParameterToModify;
                // Only these three parameters show the target in the name; other player relation,
                // warmonger or money effects keep their name as is.
                bool showTargetInEffectName =
                    ptm == "AddPlayerRelation" ||
                    ptm == "DeclareWar" ||
                    effect.ParameterToModify == "IterativeAddedMoneyPerMonth";

                // With conditional targets and more than one selected target, for example three
                // countries on "DeclareWar", the generic participating-countries label is appended
                // instead of one country name.
                if (effect.TargetByConditions && worldEvent != null && worldEvent.SelectedTargets != null && worldEvent.SelectedTargets.Count > 1 && showTargetInEffectName == true)
                {
                    effectNameText.text += string.Format(" ({0})", LanguageManager.Instance.GetValue(participatingCountriesString));
                }
                else if (player != null && showTargetInEffectName == true)
                {
                    effectNameText.text += string.Format(" ({0})", player.Country.interialName);
                }

            }
            else if (mapping == ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS || mapping == ParameterProvider.ParameterMappingType.PLAYER_RESOURCES)
            {
                string ptm = effect.ParameterToModify;
                if (ptm == "MultiplyProvinceGDP" || ptm == "ModifyResourcesInProvince")
                {
                    SetupEffect(effectValue, effectNameText, effect.TargetId, CheckTypes.Province, Behaviour.AddEffectName);
                }
                else if (ptm == "ChangeProvinceCultureToAcceptable")
                {

                    SetupEffect(effectValue, effectNameText, effect.TargetId, CheckTypes.Province, Behaviour.SetEffectValue);
                }
                else if (ptm == "ChangeProvinceCultureToForeign")
                {

                    // Two lookups on one effect: the province from TargetId goes into the name and
                    // the culture from StringValue becomes the value.
                    SetupEffect(effectValue, effectNameText, effect.TargetId, CheckTypes.Province, Behaviour.AddEffectName);
                    SetupEffect(effectValue, effectNameText, effect.StringValue, CheckTypes.Culture, Behaviour.SetEffectValue);
                }
                else if (ptm == "TakeAllProvincesFromPlayer")
                {
                    // When TargetId does not match a country, the value falls back to the generic
                    // participating-countries label.
                    if (SetupEffect(effectValue, effectNameText, effect.TargetId, CheckTypes.Country, Behaviour.SetEffectValue) == false)
                    {
                        effectValue.text = LanguageManager.Instance.GetValue(participatingCountriesString);
                    }
                }
                else if (ptm == "GiveProvince" || ptm == "GiveProvinceAndFocus")
                {
                    SetupEffect(effectValue, effectNameText, effect.StringValue, CheckTypes.Province, Behaviour.SetEffectValue);
                }
                else if (ptm == "AddProvinceToCore" || ptm == "AddProvinceToCoreBySpy")
                {
                    // StringValue takes priority; TargetId is used only when StringValue is null
                    // or empty.
                    if (!string.IsNullOrEmpty(effect.StringValue))
                    {
                        SetupEffect(effectValue, effectNameText, effect.StringValue, CheckTypes.Province, Behaviour.SetEffectValue);
                    }
                    else
                    {
                        SetupEffect(effectValue, effectNameText, effect.TargetId, CheckTypes.Province, Behaviour.SetEffectValue);
                    }

                }
                else if (ptm == "AddCulture")
                {
                    SetupEffect(effectValue, effectNameText, effect.TargetId, CheckTypes.Culture, Behaviour.SetEffectValue);
                }

                else if (ptm == "SetCountryName")
                {
                    SetupEffect(effectValue, effectNameText, effect.StringValue, CheckTypes.OnlyLocalize, Behaviour.SetEffectValue);
                }
                else if (ptm == "ChangeAllProvincesCulture")
                {
                    SetupEffect(effectValue, effectNameText, effect.StringValue, CheckTypes.Culture, Behaviour.SetEffectValue);
                }
                else if (ptm == "GrantProvinces")
                {
                    SetupEffect(effectValue, effectNameText, effect.StringValue, CheckTypes.Province , Behaviour.SetEffectValue);
                }
            }
            else if (mapping == ParameterProvider.ParameterMappingType.PLAYER_BUILDINGS)
            {
                string ptm = effect.ParameterToModify;
                if (ptm == "AddBuildingToProvince")
                {
                    SetupEffect(effectValue, effectNameText, effect.StringValue, CheckTypes.Building, Behaviour.SetEffectValue);
                }
            }

    }

    /// <summary> Setups effect with data from its related components. Returns false if object was not found </summary>
    private static bool SetupEffect(Text effectValue, Text effectNameText, string checkId, CheckTypes checkType, Behaviour behv)
    {
        if (checkType == CheckTypes.Country)
        {
            var player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(checkId);
            if (player != null)
            {
                SetupEffect(effectValue, effectNameText, player.Country.interialName, behv);
                return true;
            }
        }
        else if (checkType == CheckTypes.Province)
        {
            var province = GlobalManager.Instance.WorldData.GetProvince(checkId);
            if (province != null)
            {
                SetupEffect(effectValue, effectNameText, province.interialName, behv);
                return true;
            }
        }
        else if (checkType == CheckTypes.Culture)
        {
            var culture = GlobalManager.Instance.WorldData.GetCulture(checkId);
            if (culture != null)
            {
                SetupEffect(effectValue, effectNameText, culture.interialName, behv);
                return true;
            }
        }
        else if (checkType == CheckTypes.Building)
        {
            var building = GlobalManager.Instance.Buildings.GetBuilding(checkId);
            if (building != null)
            {
                SetupEffect(effectValue, effectNameText, LanguageManager.Instance.GetValue(building.BuildingNameKey), behv);
                return true;
            }
        }
        else if (checkType == CheckTypes.OnlyLocalize)
        {
            // Always succeeds, since the id is passed straight to localization without a lookup.
            SetupEffect(effectValue, effectNameText, LanguageManager.Instance.GetValue(checkId), behv);
            return true;
        }

        // Reached when a lookup found nothing.
        return false;
    }

    /// <summary> Set effect value to text </summary>
    private static void SetupEffect(Text effectValue, Text effectNameText, string text, Behaviour behv)
    {
        if (behv == Behaviour.SetEffectValue)
        {
            effectValue.text = text;
        }
        else if (behv == Behaviour.AddEffectName)
        {
            effectNameText.text += string.Format(" ({0})", text);
        }
    }
}
