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

    /// <summary>
    /// Copies the definition, the target settings and the state into destination. The condition
    /// lists are shared; the options are new copies sharing their effects, so the effects a copy
    /// applies are kept by the copy itself (see ActivateOption).
    /// </summary>
    protected void CopyValuesTo(WorldEvent destination)
    {
        FillSettings(destination);
        destination.TargetPlayerConditions = TargetPlayerConditions;
        destination.id = id;
        destination.eid = eid;
        destination.interialName = interialName;
        destination.localzationKey = localzationKey;
        destination.interialText = interialText;
        destination.localzationKeyText = localzationKeyText;
        destination.graphic = graphic;
        destination.eventSprite = eventSprite;
        destination.eventIcon = eventIcon;
        destination.options = options.ConvertAll(option => option.GetCopyWithReferences());
        destination.eventTargetType = eventTargetType;
        destination.conditions = conditions;
        destination.isRandomEvent = isRandomEvent;
        destination.isScenarioEvent = isScenarioEvent;
        destination.canBeOnlyTriggered = canBeOnlyTriggered;
        destination.applyOnlyOnce = applyOnlyOnce;
        destination.checkingDuration = checkingDuration;
        destination.hideWindow = hideWindow;
        destination.dontShowTargetCountries = dontShowTargetCountries;
        destination.showSystemParameters = showSystemParameters;
        destination.showRelations = showRelations;
        destination.CheckAfterNewGame = CheckAfterNewGame;
        destination.HideWindowForAI = HideWindowForAI;
        destination.eventPlayer = eventPlayer;
        destination.TicksToNextCheck = TicksToNextCheck;
        destination.EventTriggered = EventTriggered;
        destination.EventDelay = EventDelay;
    }

    /// <summary>
    /// Whether the event's conditions hold for the player.
    /// </summary>
    public virtual bool CheckEvent(GlobalPlayer player = null)
    {
        return CheckConditions(player);
    }

    /// <summary>
    /// The conditions folded from left to right with no precedence, the conjunction of condition
    /// i-1 joining condition i (as NgoEvent.CheckEvent does); no conditions give true.
    /// </summary>
    public bool CheckConditions(GlobalPlayer player)
    {
        bool isValid = true;
        for (int i = 0; i < conditions.Count; i++)
        {
            bool conditionState = conditions[i].CheckCondition(player);
            if (i == 0)
            {
                isValid = conditionState;
            }
            else if (conditions[i - 1].ConditionConjunction == PropertyCondition.Conjunction.AND)
            {
                isValid = isValid && conditionState;
            }
            else
            {
                isValid = isValid || conditionState;
            }
        }
        return isValid;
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

    /// <summary>
    /// The event fired: its next check waits checkingDuration days.
    /// </summary>
    public void ActivateCooldown()
    {
        TicksToNextCheck = checkingDuration;
    }

    /// <summary>
    /// One effect applied by an option of this event instance, kept until the option ends.
    /// </summary>
    private class AppliedEffect
    {
        public int optionId;
        public GlobalPlayer player;
        public EffectValue effect;
        public GlobalPlayer owner;
        public GlobalPlayer other;
    }

    [NonSerialized]
    private List<AppliedEffect> appliedEffects = new List<AppliedEffect>();

    /// <summary>
    /// Applies the option for the player for its durationTime days: the callbacks run (not on a
    /// load), then each effect is applied on a copy of its own. A double-target option applies its
    /// effects to TargetPlayer (the secondary target as the other side) and its secondaryEffects
    /// to SecondaryTargetPlayer; otherwise effects with TargetByConditions go to each selected
    /// target and the others to the player. On a load, endDay is the saved end, and effects that
    /// must not be counted twice are started without their value. flag is not read.
    /// </summary>
    public void ActivateOption(int optionId, GlobalPlayer player, List<ParameterModifierDynamic> neutralizeModifiers, bool isLoad = false, int endDay = 0, bool flag = false)
    {
        if (optionId < 0 || optionId >= options.Count)
        {
            return;
        }
        WorldEventOption option = options[optionId];
        if (!isLoad)
        {
            if (option.OnActivate != null)
            {
                option.OnActivate(player);
            }
            if (option.OnActivateOption != null)
            {
                option.OnActivateOption();
            }
        }

        if (option.IsDoubleTargetOption)
        {
            for (int i = 0; i < option.effects.Count; i++)
            {
                ApplyEffect(optionId, player, option, option.effects[i], option.TargetPlayer, option.SecondaryTargetPlayer, null, neutralizeModifiers, isLoad, endDay);
            }
            for (int i = 0; i < option.secondaryEffects.Count; i++)
            {
                ApplyEffect(optionId, player, option, option.secondaryEffects[i], option.SecondaryTargetPlayer, option.TargetPlayer, null, neutralizeModifiers, isLoad, endDay);
            }
            return;
        }

        for (int i = 0; i < option.effects.Count; i++)
        {
            EffectValue effect = option.effects[i];
            if (effect.TargetByConditions && SelectedTargets != null)
            {
                for (int j = 0; j < SelectedTargets.Count; j++)
                {
                    EffectTarget target = SelectedTargets[j];
                    if (target.TargetType == EffectTarget.ETargetType.PLAYER)
                    {
                        ApplyEffect(optionId, player, option, effect, player, target.TargetPlayer, null, neutralizeModifiers, isLoad, endDay);
                    }
                    else
                    {
                        ApplyEffect(optionId, player, option, effect, player, null, target.TargetOrganization.organizationId, neutralizeModifiers, isLoad, endDay);
                    }
                }
            }
            else
            {
                ApplyEffect(optionId, player, option, effect, player, null, null, neutralizeModifiers, isLoad, endDay);
            }
        }
    }

    private void ApplyEffect(int optionId, GlobalPlayer player, WorldEventOption option, EffectValue source, GlobalPlayer owner, GlobalPlayer other, string selectedTargetId,
        List<ParameterModifierDynamic> neutralizeModifiers, bool isLoad, int endDay)
    {
        if (owner == null)
        {
            return;
        }
        EffectValue effect = source.GetCopy();
        effect.DayWhenEnd = 0;
        effect.AppyCreate(owner, other, option.durationTime, null, null, interialName, null, eventSprite, neutralizeModifiers, null, id, endDay);
        bool applyValue = !(isLoad && ForbiddenEffectsOnLoad.IsDoubleEffectForbidden(effect));
        effect.ApplyStart(owner, other, selectedTargetId, applyValue);

        AppliedEffect applied = new AppliedEffect();
        applied.optionId = optionId;
        applied.player = player;
        applied.effect = effect;
        applied.owner = owner;
        applied.other = other;
        appliedEffects.Add(applied);
    }

    /// <summary>
    /// Ends what ActivateOption applied for this option and player.
    /// </summary>
    public void DeactivateOption(int optionId, GlobalPlayer player)
    {
        for (int i = 0; i < appliedEffects.Count; i++)
        {
            AppliedEffect applied = appliedEffects[i];
            if (applied.optionId == optionId && applied.player == player)
            {
                applied.effect.ApplyEnd(applied.owner, applied.other);
                appliedEffects.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Ends a double-target option; its effects were applied to the target and the secondary
    /// target given when it was activated, which the option still holds.
    /// </summary>
    public void DeactivateDoubleTargetOption(int optionId, GlobalPlayer player, GlobalPlayer target, GlobalPlayer secondaryTarget)
    {
        DeactivateOption(optionId, player);
    }

    /// <summary>
    /// One fading step of each neutralizing modifier, on its owner's parameter.
    /// </summary>
    public void NeutralizeOption(List<ParameterModifierDynamic> neutralizeModifiers)
    {
        if (neutralizeModifiers == null)
        {
            return;
        }
        for (int i = 0; i < neutralizeModifiers.Count; i++)
        {
            ParameterModifierDynamic modifier = neutralizeModifiers[i];
            modifier.CurrEffect.ApplyNeutralize(modifier.Owner, modifier, null);
        }
    }
}
