using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A world event: when its conditions hold it is shown to a player, who picks one of its options.
/// Targets are chosen by the TargetRandomizer settings it derives from.
/// </summary>
[Serializable]
public class WorldEvent : TargetRandomizer
{
    public enum EventTargetType
    {
        PLAYER,
        HUMAN_PLAYER,
        AI_PLAYER,
        ALL
    }

    public string id = string.Empty;
    /// <summary>Running number given when the event lists are built.</summary>
    public int eid;
    public string interialName = string.Empty;
    public string localzationKey = string.Empty;
    public string interialText = string.Empty;
    public string localzationKeyText = string.Empty;
    public Texture graphic;
    public Sprite eventSprite;
    public Texture eventIcon;
    public List<WorldEventOption> options = new List<WorldEventOption>();
    public EventTargetType eventTargetType;
    public List<PropertyCondition> conditions = new List<PropertyCondition>();

    public bool isRandomEvent;
    public bool isScenarioEvent;
    public bool canBeOnlyTriggered;
    public bool applyOnlyOnce;
    /// <summary>Days between two checks of the conditions.</summary>
    public int checkingDuration;
    public bool hideWindow;
    public bool dontShowTargetCountries;
    public bool showSystemParameters;
    public bool showRelations;

    [SerializeField]
    private bool checkAfterNewGame;
    [SerializeField]
    private bool hideWindowForAI;

    /// <summary>The player the event is shown to.</summary>
    public GlobalPlayer eventPlayer;

    public bool CheckAfterNewGame { get { return checkAfterNewGame; } set { checkAfterNewGame = value; } }

    public bool HideWindowForAI { get { return hideWindowForAI; } set { hideWindowForAI = value; } }

    public int TicksToNextCheck { get; set; }

    public bool EventTriggered { get; set; }

    /// <summary>Days before a delayed showing of this event.</summary>
    public int EventDelay { get; set; }

    public virtual WorldEvent GetCopy()
    {
        WorldEvent newEvent = new WorldEvent();
        CopyValuesTo(newEvent);
        return newEvent;
    }

    protected void CopyValuesTo(WorldEvent destination)
    {
        throw new NotImplementedException();
    }

    public virtual bool CheckEvent(GlobalPlayer player = null)
    {
        throw new NotImplementedException();
    }

    public bool CheckConditions(GlobalPlayer player)
    {
        throw new NotImplementedException();
    }

    public virtual bool GetIsNgoEvent()
    {
        return false;
    }

    public virtual bool IsTargetingOrganizations()
    {
        return false;
    }

    public void AddOption(WorldEventOption option)
    {
        options.Add(option);
    }

    /// <summary>
    /// Replaces the title, text and option texts with their translations; a text without a
    /// translation keeps its current value.
    /// </summary>
    public void LoadLocalization()
    {
        LanguageManager lang = LanguageManager.Instance;
        interialName = Localize(lang, localzationKey, interialName);
        interialText = Localize(lang, localzationKeyText, interialText);
        for (int i = 0; i < options.Count; i++)
        {
            options[i].interialText = Localize(lang, options[i].localzationKey, options[i].interialText);
        }
    }

    private static string Localize(LanguageManager lang, string key, string current)
    {
        string value = lang.GetValue(key);
        return value != string.Empty && value != key ? value : current;
    }

    public void ActivateCooldown()
    {
        throw new NotImplementedException();
    }

    public void ActivateOption(int optionId, GlobalPlayer player, List<ParameterModifierDynamic> neutralizeModifiers, bool isLoad = false, int endDay = 0, bool flag = false)
    {
        throw new NotImplementedException();
    }

    public void DeactivateOption(int optionId, GlobalPlayer player)
    {
        throw new NotImplementedException();
    }

    public void DeactivateDoubleTargetOption(int optionId, GlobalPlayer player, GlobalPlayer target, GlobalPlayer secondaryTarget)
    {
        throw new NotImplementedException();
    }

    public void NeutralizeOption(List<ParameterModifierDynamic> neutralizeModifiers)
    {
        throw new NotImplementedException();
    }
}
