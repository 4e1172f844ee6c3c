/*
 * Represents one configurable effect that changes a player parameter, and drives it from setup to
 * removal. AppyCreate must run first: it resolves the owner and the other player, computes
 * CurrentValue and builds the running modifier, plus a mirrored one for player relations.
 * ApplyStart then applies the value to the target player's parameter and, unless the behaviour is
 * applyOnce, registers the modifiers. ApplyEnd unregisters them and, for resetOnEnd, reverses the
 * change; ApplyNeutralize advances a neutralize effect step by step. Serialize and Deserialize
 * save and restore the configured fields in one fixed order.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class EffectValue
{
    [SerializeField]
    private ParameterProvider.ParameterMappingType propertyType;

    [SerializeField]
    private int displayPriority;

    [SerializeField]
    private string parameterToModify = "ParameterValue";

    [SerializeField]
    private ValueScale effectValueScale = ValueScale.none;

    [SerializeField]
    private float effectValue;

    /// <summary>
    /// Scaled amount produced by CalculateCurrentValue in AppyCreate and used by the Apply methods;
    /// it is not a serialized field for the inspector, but the binary save does write it.
    /// </summary>
    private float currentValue;

    [SerializeField]
    private string stringValue;

    [SerializeField]
    private Sprite spriteValue;

    [SerializeField]
    private bool dontActivateAaStartingProject;

    [SerializeField]
    private string targetId;

    [SerializeField]
    private bool toOtherPlayer = false;

    [SerializeField]
    private bool targetByConditions;

    [SerializeField]
    private EffBehaviour behaviour;

    [SerializeField]
    private CalculationMethod calculationType;

    [SerializeField]
    private TargetIdSource targetIdFieldSource;

    /// <summary>
    /// When true, ValueToShow reads CalculatedValue times ValueToShowMultiplier instead of the
    /// running modifier's live value; for example, 40 * 0.5 shows 20.
    /// </summary>
    private bool showCalculatedValue;

    private float calculatedValue;

    private float valueToShowMultiplier = 1;

    /// <summary>
    /// The running modifiers are runtime links rebuilt by AppyCreate, so they are excluded from
    /// serialization and are neither copied by GetCopy nor saved.
    /// </summary>
    [System.NonSerialized]
    private ParameterModifierDynamic runningEffectValue;

    [System.NonSerialized]
    private ParameterModifierDynamic runningEffectValueOposite;

    [System.NonSerialized]
    private GlobalPlayer owner;

    /// <summary>
    /// Zero means no end day has been fixed yet; ApplyStart fills it in, and a loaded save can
    /// restore it through AppyCreate's loadedEndDay.
    /// </summary>
    private int dayWhenEnd;

    /// <summary>
    /// Set from durationTime in AppyCreate and read in ApplyStart to compute DayWhenEnd; GetCopy
    /// does not carry it and the binary save does not write it.
    /// </summary>
    private int effectDuration;

    /// <summary>
    /// applyOnce only changes the parameter value; the other two also register running modifiers.
    /// resetOnEnd reverses the change in ApplyEnd, and neutralize hands the value out in steps
    /// through ApplyNeutralize.
    /// </summary>
    public enum EffBehaviour
    {
        applyOnce,
        resetOnEnd,
        neutralize
    }

    public enum ValueScale
    {
        none,
        countrySize, // based on number of provinces in country
        GDP,
        population
    }

    /// <summary>
    /// Used by ApplyEnd to reverse a resetOnEnd effect: Add is undone by the negated value and
    /// Multiply by the reciprocal, while Set is not reversed.
    /// </summary>
    public enum CalculationMethod { Add, Multiply, Set }

    //region PROPERTIES
    public ParameterProvider.ParameterMappingType ParameterMapping { get { return propertyType; } set { propertyType = value; } }
    public int DisplayPriority { get { return displayPriority; } set { displayPriority = value; } }
    public string ParameterToModify { get { return parameterToModify; } set { parameterToModify = value; } }
    public ValueScale EffectValueScale { get { return effectValueScale; } set { effectValueScale = value; } }
    public float Value { get { return effectValue; } set { effectValue = value; } }
    /// <summary>
    /// Read-only alias of Value: the unscaled amount before EffectValueScale is applied.
    /// </summary>
    public float BaseValue { get { return effectValue; } }

    public float CurrentValue { get { return currentValue; } set { currentValue = value; } }

    /// <summary>
    /// Returns false when the parameter definition or its visualisation element is missing, so only
    /// an element that is found can report true.
    /// </summary>
    public bool DontActivateOnLoad
    {
        get
        {
            var parameterDefinition = GlobalManager.Instance.ParametersProvider.GetParameterDefinition(ParameterMapping);
            if (parameterDefinition == null) return false;

            var element = parameterDefinition.GetElementVisualisation(ParameterToModify);
            if (element == null) return false;

            return element.DontActivateOnLoad;
        }
    }
    public string StringValue { get { return stringValue; } set { stringValue = value; } }

    /// <summary>
    /// Builds display text from the raw Value. For INTEGER parameters, the int cast drops the
    /// fraction toward zero, so 2.7 becomes 2. Without a visualisation element, the untruncated
    /// Value.ToString() is returned.
    /// </summary>
    public string FormatedValue
    {
        get
        {
            string formatedValue = Value.ToString();
            var parameterDefinition = GlobalManager.Instance.ParametersProvider.GetParameterDefinition(ParameterMapping);
            var elementVisualisation = parameterDefinition.GetElementVisualisation(ParameterToModify);
            float valueForString = Value;
            if (parameterDefinition.ParameterValueType == BaseParameter.ValueType.INTEGER)
            {
                valueForString = (int)Value;
            }

            if (elementVisualisation != null)
            {
                formatedValue = elementVisualisation.GetFormatedValue(this, valueForString, false);
            }

            // For unit recruitment modifiers, the localized text of TargetId is appended after the
            // number.
            if (ParameterToModify == "UnitRecruitmentModifier")
            {
                formatedValue += string.Format(" {0}", LanguageManager.Instance.GetValue(TargetId));
            }

            return formatedValue;
        }
    }

    public Sprite SpriteValue { get { return spriteValue; } set { spriteValue = value; } }

    public bool DontActivateAaStartingProject { get { return dontActivateAaStartingProject; } set { dontActivateAaStartingProject = value; } }

    public string TargetId { get { return targetId; } set { targetId = value; } }

    public bool ToOtherPlayer { get { return toOtherPlayer; } set { toOtherPlayer = value; } }

    public bool TargetByConditions { get { return targetByConditions; } set { targetByConditions = value; } }

    public EffBehaviour Behaviour { get { return behaviour; } set { behaviour = value; } }

    public CalculationMethod CalculationType { get { return calculationType; } set { calculationType = value; } }

    public TargetIdSource TargetIdFieldSource { get { return targetIdFieldSource; } set { targetIdFieldSource = value; } }

    public bool ShowCalculatedValue { get { return showCalculatedValue; } set { showCalculatedValue = value; } }

    /// <summary>
    /// When ShowCalculatedValue is false, this reads the live value from the running modifier, so
    /// it relies on AppyCreate having built one.
    /// </summary>
    public float ValueToShow { get { return ShowCalculatedValue ? CalculatedValue * ValueToShowMultiplier : RunningEffectValue.CurrentValue; } }

    public float CalculatedValue { get { return calculatedValue; } set { calculatedValue = value; } }

    public float ValueToShowMultiplier { get { return valueToShowMultiplier; } set { valueToShowMultiplier = value; } }

    public ParameterModifierDynamic RunningEffectValue { get { return runningEffectValue; } set { runningEffectValue = value; } }
    public ParameterModifierDynamic RunningEffectValueOposite { get { return runningEffectValueOposite; } set { runningEffectValueOposite = value; } }

    public GlobalPlayer Owner { get { return owner; } protected set { owner = value; } }

    public int DayWhenEnd { get { return dayWhenEnd; } set { dayWhenEnd = value; } }
    //region

    private GlobalPlayer CheckTargetPlayer()
    {
        // A player is resolved only when the id comes from the editor and is not empty; every
        // other source yields null and leaves the caller's fallback in place.
        if (TargetIdFieldSource == TargetIdSource.FromEditor && targetId != string.Empty)
        {
            return GlobalManager.Instance.Countries.GetPlayerFromCountryId(targetId);
        }
        return null;
    }

    /// <summary>
    /// Creates a fresh instance holding the configured fields. CalculatedValue is reset to 0, and
    /// the running modifiers, owner and effect duration are left at their defaults, so the copy
    /// must go through AppyCreate before it is applied.
    /// </summary>
    public EffectValue GetCopy()
    {
        return new EffectValue
        {
            ParameterMapping =  this.ParameterMapping,
            DisplayPriority =  this.DisplayPriority,
            ParameterToModify = this.ParameterToModify,
            EffectValueScale = this.EffectValueScale,
            Value = this.Value,
            CurrentValue = this.CurrentValue,
            StringValue = this.StringValue,
            SpriteValue = this.SpriteValue,
            DontActivateAaStartingProject = this.DontActivateAaStartingProject,
            TargetId = this.TargetId,
            ToOtherPlayer = this.ToOtherPlayer,
            TargetByConditions = this.TargetByConditions,
            Behaviour = this.Behaviour,
            CalculationType = this.CalculationType,
            TargetIdFieldSource = this.TargetIdFieldSource,
            ShowCalculatedValue = this.ShowCalculatedValue,
            CalculatedValue = 0,
            ValueToShowMultiplier = this.ValueToShowMultiplier,
            DayWhenEnd = this.DayWhenEnd,
        };
    }

    /// <summary>
    /// Checks against world data that the ids in TargetId and StringValue exist, using the target
    /// and string object types declared by the parameter's visualisation element. It returns
    /// silently when the owner has no such parameter or the element is missing.
    /// </summary>
    public void CheckIsSetupCorrectly(GlobalPlayer owner, GlobalPlayer other, string sourceID)
    {
        var parameter = ParameterProvider.GetPlayerParameter(owner, ParameterMapping);
        if (parameter == null)
        {
            return;
        }

        BaseParameter.ElementsVisualisation element = parameter.GetElementVisualisation(ParameterToModify);
        if (element != null)
        {
            BaseParameter.TargetType targetType = element.TargetObjectType;
            EffectValue.CheckType(targetType, "EventEffect", sourceID, TargetId);

            BaseParameter.TargetType stringType = element.StringObjectType;
            EffectValue.CheckType(stringType, "EventEffect", sourceID, this.StringValue);

            if (ParameterMapping == ParameterProvider.ParameterMappingType.ORGANIZATION_RELATIONS)
            {
                Debug.LogErrorFormat("sprawdzamy targetType: {0}, stringType: {1}, source ID: {2}, targetId: {3} stringValue: {4}", targetType, stringType, sourceID, TargetId, this.StringValue);
            }
        }
    }
    
    /// <summary>
    /// Looks up target in the registry that matches type and logs through CheckLogging when it is
    /// not found. Types without a case here are not checked.
    /// </summary>
    public static void CheckType(BaseParameter.TargetType type, string sourceType, string sourceID, string target)
    {
        switch (type)
        {
            case BaseParameter.TargetType.CountryId:
                var player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(target);
                if (player == null)
                {
                    EffectValue.CheckLogging("Country", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.ProvinceId:
                var province = GlobalManager.Instance.WorldData.GetProvince(target);
                if (province == null)
                {
                    EffectValue.CheckLogging("Province", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.EventId:
                var WorldEvent = GlobalManager.Instance.events.GetEventWithId(target);
                if (WorldEvent == null)
                {
                    EffectValue.CheckLogging("Event", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.UnitId:
                var unit = GlobalManager.Instance.WorldData.GetUnit(target);
                if (unit == null)
                {
                    EffectValue.CheckLogging("Unit", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.CulutreId:
                var culture = GlobalManager.Instance.WorldData.GetCulture(target);
                if (culture == null)
                {
                    EffectValue.CheckLogging("Culture", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.FundingId:
                var funding = GlobalManager.Instance.FundingManager.GetFundingDefinition(target);
                if (funding == null)
                {
                    EffectValue.CheckLogging("Funding", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.SpyOperationId:
                SpyOperation operation = GlobalManager.Instance.programs.GetSpyOperationByName(target);
                if (operation == null)
                {
                    EffectValue.CheckLogging("Spy operation", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.ProjectId:
                Project project = GlobalManager.Instance.programs.GetProjectFromName(target);
                if (project == null)
                {
                    EffectValue.CheckLogging("Project", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.TaskId:
                Task task = GlobalManager.Instance.tasks.GetTaskById(target);
                if (task == null)
                {
                    EffectValue.CheckLogging("Task", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.IndustruProfileId:
                IndustryLevel profile = GlobalManager.Instance.economy.GetIndustryLevelById(target);
                if (profile == null)
                {
                    EffectValue.CheckLogging("IndustryLevel", sourceType, sourceID, target);
                }
                break;
            case BaseParameter.TargetType.BuildingId:
                ProvinceBuilding building = GlobalManager.Instance.Buildings.GetBuilding(target);
                if (building == null)
                {
                    EffectValue.CheckLogging("Building", sourceType, sourceID, target);
                }
                break;
            // A semicolon-separated list is checked province by province, and one missing id is
            // enough to report. For example, "P1;P2" with P2 unknown produces a single log line
            // that contains the whole list string.
            case BaseParameter.TargetType.ProvinceList:
                char[] separator = { ';' };
                string[] targetIdList = target.Split(separator);
                bool checkFastCollumn = false;
                for (int i = 0; i < targetIdList.Length; i++)
                {
                    Province tempProv = GlobalManager.Instance.WorldData.GetProvince(targetIdList[i]);
                    if (tempProv == null)
                    {
                        checkFastCollumn = true;
                    }
                }
                if (checkFastCollumn)
                {
                    EffectValue.CheckLogging("ProvinceList", sourceType, sourceID, target);
                }
                break;
        }
    }
    
    /// <summary>
    /// Empty targets are not reported, so optional id fields that were left blank raise no error.
    /// </summary>
    private static void CheckLogging(string type, string sourceType, string source, string target)
    {
        if (target != string.Empty)
        {
            Debug.LogError(string.Format("In {0} [{1}], {2} with id [{3}] didnt exist", sourceType, source, type, target));
        }
    }

    /// <summary>
    /// Convenience overload without duration, program or texture. Because sourceName stays empty,
    /// the zero-duration warning in the full overload never fires here.
    /// </summary>
    public void AppyCreate(GlobalPlayer owner, GlobalPlayer other, IElementWithEffects debugElement, string alternativeName = null, Sprite alternativeSprite = null)
    {
        AppyCreate(owner, other, 0, null, null, alternativeName, null, alternativeSprite, null, debugElement);
    }

    /// <summary>
    /// Prepares the effect before ApplyStart. It resolves both players, applies any forced
    /// behaviour from the parameter element and scales CurrentValue for the final owner. It then
    /// builds and cross-links the running modifiers and chooses their target id. It returns early,
    /// leaving the previous modifiers in place, when owner is null or the owner has no matching
    /// parameter.
    /// </summary>
    public void AppyCreate(GlobalPlayer owner, GlobalPlayer other, int durationTime = 0, Program program = null, ProgramInProcess process = null, string alternativeName = null,
        Texture alternativeTexture = null, Sprite alternativeSprite = null, List<ParameterModifierDynamic> neutralizeModifiers = null
        , IElementWithEffects debugElement = null
        , string sourceName = "", int loadedEndDay = 0)
    {
        if (owner == null) return;
        // The selection is captured before any owner swap and is stored on each running modifier
        // as TargetProvince.
        PlayerProvince selectedProvince = GlobalManager.Instance.camSelector.SelectedPlayerProvince;

        //this player can select other player as a target
        if (owner == GlobalManager.Instance.Player)
        {
            // Only the local player's effects default to the camera-selected player. Other players
            // fall through to the editor target id below.
            if (other == null)
            {
                other = GlobalManager.Instance.camSelector.SelectedPlayer;
            }
        }

        effectDuration = durationTime;

        if (other == null)
        {
            GlobalPlayer tempOther = CheckTargetPlayer();
            if (tempOther != null)
            {
                other = tempOther;
            }
        }

        // Effects aimed at the other player swap the roles, so every later step, including the
        // value scaling, treats the other player as owner. The warmonger string is filled with the
        // original owner's country id before the swap.
        if (toOtherPlayer)
        {
            if (this.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_WARMONGER && string.IsNullOrEmpty(this.StringValue))
            {
                this.StringValue = owner.Country.id;
            }

            GlobalPlayer tempOwner = owner;
            owner = other;
            other = tempOwner;
        }

        // Only a non-empty sourceName enables this warning, so callers that do not name a source
        // get no report.
        if (behaviour != EffBehaviour.applyOnce && durationTime <= 0 && sourceName != string.Empty)
        {
            Debug.LogWarningFormat("Effect {0}->{1} from [{2}] have zero duration time", this.ParameterMapping.ToString(), this.ParameterToModify, sourceName);
        }

        var parameter = ParameterProvider.GetPlayerParameter(owner, ParameterMapping);
        if (parameter == null)
        {
            return;
        }

        BaseParameter.ElementsVisualisation element = parameter.GetElementVisualisation(ParameterToModify);
        if (element != null)
        {
            // A forced behaviour from the element overwrites the behaviour field itself, so it
            // persists into ApplyStart, ApplyEnd and later copies.
            if (element.ForceBehaviour == BaseParameter.ForceBahaviourType.resetOnEnd)
            {
                behaviour = EffBehaviour.resetOnEnd;
            }
            else if (element.ForceBehaviour == BaseParameter.ForceBahaviourType.applyOnce)
            {
                behaviour = EffBehaviour.applyOnce;
            }
        }

        CurrentValue = CalculateCurrentValue(owner);
        ParameterModifierDynamic newRunningEffectValue;
        ParameterModifierDynamic newOposideRunningEffectValue = null;
        SetupRuningEffectValue(owner, other, selectedProvince, false, out newRunningEffectValue, durationTime, program, alternativeName, alternativeTexture, alternativeSprite, debugElement);
        // Player relations are two-sided, so a mirrored modifier is built on the other player's
        // parameter, with owner and other swapped and marked as the opposite copy.
        if (ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_RELATION)
        {
            SetupRuningEffectValue(other, owner, selectedProvince, true, out newOposideRunningEffectValue, durationTime, program, alternativeName, alternativeTexture, alternativeSprite, debugElement);
        }

        RunningEffectValue = newRunningEffectValue;
        runningEffectValueOposite = newOposideRunningEffectValue;

        if(RunningEffectValue == null)
        {
            return;
        }
        // Each modifier keeps a link to its counterpart. The opposite link is null unless a mirror
        // was built.
        RunningEffectValue.OppositeModifier = this.RunningEffectValueOposite;
        if(RunningEffectValueOposite != null)
        {
            RunningEffectValueOposite.OppositeModifier = this.RunningEffectValue;
        }


        // The caller can gather neutralize modifiers in this list and pass them to the
        // ApplyNeutralize overload that takes an explicit modifier.
        if (neutralizeModifiers != null && Behaviour == EffBehaviour.neutralize)
        {
            neutralizeModifiers.Add(RunningEffectValue);
        }

        // Visible, non-project programs aim at the other player's country. Every other case keeps
        // the configured TargetId.
        if (program != null && !program.IsProject && !program.IsHiden && parameter != null && other != null)
        {
            RunningEffectValue.TargetId = other.Country.id;
        }
        else
        {
            RunningEffectValue.TargetId = TargetId;
        }

        if (loadedEndDay > 0)
        {
            DayWhenEnd = loadedEndDay;
        }
    }

    /// <summary>
    /// Creates the modifier on the given owner's parameter and links it back to this effect.
    /// Program name, icon and sprite are set first, and any non-null alternative then overrides
    /// them. When the parameter is missing, the out value is null and a warning is logged only if
    /// an owner was given.
    /// </summary>
    private void SetupRuningEffectValue(GlobalPlayer parameterOwner, GlobalPlayer otherPlayer, PlayerProvince targetProvince, bool isOposideCopy, out ParameterModifierDynamic runingEffect, int durationTime, Program program, string alternativeName, Texture alternativeTexture, Sprite alternativeSprite, IElementWithEffects debugElement)
    {
        BaseParameter parameter = ParameterProvider.GetPlayerParameter(parameterOwner, ParameterMapping);
        if(parameter != null)
        {
            runingEffect = parameter.AddDynamicModificator(this, parameterOwner);
            runingEffect.CurrEffect = this;
            runingEffect.IsOposideCopy = isOposideCopy;
            runingEffect.TargetProvince = targetProvince;
            // Neutralize effects spread CurrentValue over durationTime through the modifier's
            // neutralize settings and start from the full value.
            if(Behaviour == EffBehaviour.neutralize)
            {
                runingEffect.SetNeutralizeTime(CurrentValue, durationTime);
                runingEffect.CurrentValue = CurrentValue;
            }

            if (program != null)
            {
                runingEffect.EffectName = program.Name;
                runingEffect.EffectIcon = program.Icon;
                runingEffect.EffectSprite = program.IconSprite;
            }

            BaseParameter.ElementsVisualisation element = parameter.GetElementVisualisation(ParameterToModify);
            if(element != null)
            {
                // The owner's flag is shown only when the element asks for it; otherwise the flag
                // is cleared, so a reused modifier carries no stale flag.
                runingEffect.OwnerFlag = element.ShowOwnerFlag ? parameterOwner.Country.flagSprite : null;
            }
            else
            {
                runingEffect.OwnerFlag = null;
            }

            if (alternativeName != null)
            {
                runingEffect.EffectName = alternativeName;
            }
            if (alternativeTexture != null)
            {
                runingEffect.EffectIcon = alternativeTexture;
            }
            if (alternativeSprite != null)
            {
                runingEffect.EffectSprite = alternativeSprite;
            }
        }
        else
        {
            if (parameterOwner != null)
            {
                runingEffect = null;
                if (debugElement != null)
                {
                    Debug.LogWarningFormat("EFFECT: parameter [{0}] not found [{1}: {2}]", this.ParameterMapping.ToString(), debugElement.ElementTypeName, debugElement.ElementName);
                }
                else
                {
                    Debug.LogWarningFormat("EFFECT: parameter [{0}] not found", this.ParameterMapping.ToString());
                }
            }
            else
            {
                runingEffect = null;
            }
        }
    }

    /// <summary>
    /// Drops both references so that a later AppyCreate starts from nothing. The parameters they
    /// were registered on are not touched.
    /// </summary>
    public void ClearRunningEffectValue()
    {
        RunningEffectValue = null;
        RunningEffectValueOposite = null;
    }

    /// <summary>
    /// Applies the prepared effect to the target player's parameter. It does nothing until
    /// AppyCreate has produced a running modifier. Target id precedence, from weakest to strongest:
    /// the running modifier's id, the computer player's other country, and then selectedTargetId.
    /// Passing applyEffectValue false registers the modifiers without changing the value.
    /// </summary>
    public void ApplyStart(GlobalPlayer gp, GlobalPlayer other = null, string selectedTargetId = null, bool applyEffectValue = true)
    {
        if(RunningEffectValue == null)
        {
            return;
        }
        // jeœli effect dzia³a dla komputera to ustawiamy other jako cel jeœli jest zdefiniowany
        if (!gp.IsHumanPlayer && other != null && ParameterToModify != "AddProvinceToCore" && ParameterToModify != "AddProvinceToCoreBySpy")
        {

            TargetId = other.Country.id;
            RunningEffectValue.TargetId = TargetId;

        }


        // Adding a province to a core keeps the configured TargetId and ignores the running
        // modifier's id, so the retargeting above does not affect it.
        string finalTarget = (ParameterToModify != "AddProvinceToCore" && ParameterToModify != "AddProvinceToCoreBySpy") ? RunningEffectValue.TargetId : TargetId;
        if (other == null)
        {
            other = CheckTargetPlayer();
        }

        // The end day is fixed only once. For example, on day 100 with a duration of 30, it
        // becomes 130, and a value restored from a save is left untouched.
        if (DayWhenEnd == 0)
        {
            DayWhenEnd = GlobalManager.Instance.timer.GetCurentTime() + effectDuration;
        }

        if (selectedTargetId != null)
        {
            finalTarget = selectedTargetId;
            this.TargetId = finalTarget;
            RunningEffectValue.TargetId = finalTarget;
        }
        // After this swap, other always means the non-target side. ApplyEnd relies on the same
        // rule when it picks the mirrored parameter.
        GlobalPlayer targetPlayer = GetTargetPlayer(gp, other);
        if (targetPlayer == other)
        {
            other = gp;
        }
        BaseParameter parameter = ParameterProvider.GetPlayerParameter(targetPlayer, ParameterMapping);
        // With the NGO content available and an explicit target, the effect applies to that
        // organization's relations parameter instead of the player's.
        if (ParameterMapping == ParameterProvider.ParameterMappingType.ORGANIZATION_RELATIONS && selectedTargetId != null && DLC.DlcManager.IsDlcAvailable(DLC.DlcManager.EDlcType.NGO))
        {

            var targetedOrganization = DLC.NGO.NgoManager.Instance.GetOrganization(selectedTargetId);
            if (targetedOrganization != null)
            {
                parameter = targetedOrganization.organizationRelations;
            }
        }

        if (parameter != null && applyEffectValue)
        {
            parameter.ApplyEffect(this, CurrentValue, ParameterToModify, this.StringValue, finalTarget, false, spriteValue);
        }

        // Persistent behaviours stay attached as modifiers. The mirror goes onto the other side
        // only when that parameter differs from the target's, so one parameter never holds both
        // copies.
        if (behaviour != EffBehaviour.applyOnce && parameter != null)
        {
            parameter.DynamicModificator.Add(RunningEffectValue);
            if (RunningEffectValue != null)
            {
                RunningEffectValue.OtherPlayer = other;
            }
            else
            {
                Debug.LogError("runninig effect null : player " + targetPlayer.Country.id + " , paramter : " + ParameterMapping.ToString());
            }
            if (RunningEffectValueOposite != null)
            {
                BaseParameter otherPlayerParameter = ParameterProvider.GetPlayerParameter(other, ParameterMapping);
                if (otherPlayerParameter != parameter)
                {
                    if (otherPlayerParameter != null)
                    {
                        otherPlayerParameter.DynamicModificator.Add(RunningEffectValueOposite);
                    }
                    RunningEffectValueOposite.OtherPlayer = targetPlayer;
                }
            }
        }
    }

    /// <summary>
    /// Undoes ApplyStart on the same target parameter, which GetTargetPlayer resolves with the same
    /// rule. It removes both modifiers, reverses resetOnEnd changes and refreshes derived values.
    /// applyOnce effects are left untouched.
    /// </summary>
    public void ApplyEnd(GlobalPlayer gp, GlobalPlayer other = null)
    {
        GlobalPlayer targetPlayer = GetTargetPlayer(gp, other);
        BaseParameter parameter = ParameterProvider.GetPlayerParameter(targetPlayer, ParameterMapping);

        if (behaviour != EffBehaviour.applyOnce && parameter != null)
        {
            parameter.RemoveDynamicModificator(RunningEffectValue);
            BaseParameter otherPlayerParameter = null;
            if (RunningEffectValueOposite != null)
            {
                // This mirrors the role swap in ApplyStart: when the target is other, the opposite
                // modifier lives on gp.
                otherPlayerParameter = ParameterProvider.GetPlayerParameter(targetPlayer == other ? gp : other, ParameterMapping);
                if (otherPlayerParameter != null)
                {
                    otherPlayerParameter.RemoveDynamicModificator(RunningEffectValueOposite);
                    RefreshValue(otherPlayerParameter);
                }
            }

            // Worked reversal: Add with CurrentValue 5 applies -5, and Multiply with 1.25 applies
            // 0.8. A zero multiplier is skipped because it has no reciprocal, and Set is not
            // reversed.
            if (behaviour == EffBehaviour.resetOnEnd)
            {
                if (CalculationType == CalculationMethod.Add)
                {
                    parameter.ApplyEffect(this, -CurrentValue, ParameterToModify, this.StringValue, TargetId, true);
                }
                else if (CalculationType == CalculationMethod.Multiply && CurrentValue != 0)
                {
                    parameter.ApplyEffect(this, 1 / CurrentValue, ParameterToModify, this.StringValue, TargetId, true);
                }
            }
            parameter.RemoveDynamicModifier(this);
            RefreshValue(parameter);

            if (RunningEffectValueOposite != null)
            {
                if (otherPlayerParameter != null)
                {
                    otherPlayerParameter.RemoveDynamicModifier(this);
                    RefreshValue(otherPlayerParameter);
                }
            }
        }
    }

    /// <summary>
    /// Only unhappiness parameters need a follow-up here: the owner's total additional unhappiness
    /// is recomputed after a modifier is removed.
    /// </summary>
    private void RefreshValue(BaseParameter parameter)
    {
        bool unhappyEffect = ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_UNHAPPY;
        //Some dynamic effect need a little help
        if (unhappyEffect)
        {
            parameter.Owner.TotalUnhappy.UpdateAdditionalUnhappy();
        }
    }

    /// <summary>
    /// Advances this effect's own running modifier.
    /// </summary>
    public void ApplyNeutralize(GlobalPlayer gp, GlobalPlayer other = null)
    {
        ApplyNeutralize(gp, RunningEffectValue, other);
    }

    /// <summary>
    /// The modifier parameter hides the property of the same name, so callers can step any
    /// modifier, such as those gathered through neutralizeModifiers. Each call advances the step
    /// first and then applies that step's amount to the modifier's target.
    /// </summary>
    public void ApplyNeutralize(GlobalPlayer gp, ParameterModifierDynamic RunningEffectValue, GlobalPlayer other = null)
    {
        GlobalPlayer targetPlayer = GetTargetPlayer(gp, other);
        BaseParameter parameter = ParameterProvider.GetPlayerParameter(targetPlayer, ParameterMapping);
        if (parameter != null)
        {
            RunningEffectValue.ApplyNeutralizeStep();
            parameter.ApplyEffect(this, RunningEffectValue.NeutralizeStep, ParameterToModify, this.StringValue, RunningEffectValue.TargetId);
        }
    }

    /// <summary>
    /// Scales Value by the initiator's size. For example, countrySize with 12 provinces and Value
    /// 0.5 gives 6. Without an initiator, the unscaled Value is returned.
    /// </summary>
    public float CalculateCurrentValue(GlobalPlayer initiator)
    {
        float tempValue = 0;

        if (initiator == null)
        {
            return Value;
        }

        switch (EffectValueScale)
        {
            case ValueScale.countrySize:
                tempValue = initiator.Provinces.Count * Value;
                break;
            case ValueScale.GDP:
                tempValue = initiator.Economy.GDP.ParameterValue * Value;
                break;
            case ValueScale.population:
                tempValue = initiator.Population.ParameterValue * Value;
                break;
            default:
                tempValue = Value;
                break;

        }
        return tempValue;
    }

    /// <summary>
    /// The other player is chosen only when the effect targets it and one is given; otherwise the
    /// initiator is the target.
    /// </summary>
    private GlobalPlayer GetTargetPlayer(GlobalPlayer initiatorPlayer, GlobalPlayer otherPlayer)
    {
        if (ToOtherPlayer && otherPlayer != null)
        {
            return otherPlayer;
        }
        else
        {
            return initiatorPlayer;
        }
    }

    /// <summary>
    /// Resolves a target id according to TargetIdFieldSource and returns an empty string when
    /// nothing resolves. Camera selections apply only to the local player's own effects; other
    /// owners fall back to the editor targetId.
    /// </summary>
    public string GetTargetId(GlobalPlayer owner, GlobalPlayer otherPlayer)
    {
        GlobalManager gm = GlobalManager.Instance;
        GlobalPlayer currentPlayer = gm.Player;
        string finalTarget = string.Empty;

        if (TargetIdFieldSource == TargetIdSource.FromEditor)
        {
            finalTarget = targetId;
        }
        else if (TargetIdFieldSource == TargetIdSource.HumanPlayerCountry)
        {
            if (gm.Player != null)
            {
                finalTarget = gm.Player.Country.id;
            }
        }
        else if (TargetIdFieldSource == TargetIdSource.SelectedCountry)
        {
            if (owner != currentPlayer)
            {
                finalTarget = targetId;
            }
            else
            {
                if (gm.camSelector != null && gm.camSelector.SelectedPlayer != null)
                {
                    finalTarget = gm.camSelector.SelectedPlayer.Country.id;
                }
            }
        }
        else if (TargetIdFieldSource == TargetIdSource.SelectedProvince)
        {
            if (owner != currentPlayer)
            {
                finalTarget = targetId;
            }
            else
            {
                if (gm.camSelector != null && gm.camSelector.SelectedPlayerProvince != null)
                {
                    finalTarget = gm.camSelector.SelectedPlayerProvince.Prov.id;
                }
            }
        }
        else if (TargetIdFieldSource == TargetIdSource.RandomProvinceId)
        {
            // Picks from the other player's provinces when one is given, otherwise from the
            // owner's. Random.Range with int bounds excludes the upper bound, so the index stays
            // within the list.
            GlobalPlayer targetPlayer = (otherPlayer == null) ? owner : otherPlayer;
            List<PlayerProvince> targetPlayerProv = targetPlayer.Provinces;

            PlayerProvince resultProvince = targetPlayerProv[UnityEngine.Random.Range(0, targetPlayerProv.Count)];
            finalTarget = resultProvince.Prov.id;
        }
        return finalTarget;
    }

    //serialization
    internal void Serialize(BinaryWriter writer)
    {
        // The write order must match Deserialize field for field, since the stream carries no
        // tags. BinaryWriter.Write(string) needs non-null strings here. SpriteValue, the running
        // modifiers and the effect duration are not saved.
        writer.Write((int)ParameterMapping);
        writer.Write(DisplayPriority);
        writer.Write(ParameterToModify);
        writer.Write((int)EffectValueScale);

        writer.Write(Value);
        writer.Write(CurrentValue);
        writer.Write(StringValue);


        writer.Write(DontActivateAaStartingProject);
        writer.Write(TargetId);
        writer.Write(ToOtherPlayer);
        writer.Write(TargetByConditions);

        writer.Write((int)Behaviour);
        writer.Write((int)CalculationType);
        writer.Write((int)TargetIdFieldSource);
        writer.Write(ShowCalculatedValue);

        writer.Write(CalculatedValue);
        writer.Write(ValueToShowMultiplier);

        writer.Write(DayWhenEnd);
    }

    /// <summary>
    /// Reads in exactly the order Serialize writes. Enums are restored from their stored integers,
    /// so reordering enum members would change what loaded saves mean.
    /// </summary>
    internal void Deserialize(BinaryReader reader)
    {
        ParameterMapping = (ParameterProvider.ParameterMappingType)reader.ReadInt32();
        DisplayPriority = reader.ReadInt32();
        ParameterToModify = reader.ReadString();
        EffectValueScale = (ValueScale)reader.ReadInt32();

        Value = reader.ReadSingle();
        CurrentValue = reader.ReadSingle();
        StringValue = reader.ReadString();


        DontActivateAaStartingProject = reader.ReadBoolean();
        TargetId = reader.ReadString();
        ToOtherPlayer = reader.ReadBoolean();
        TargetByConditions = reader.ReadBoolean();

        Behaviour = (EffBehaviour)reader.ReadInt32();
        CalculationType = (CalculationMethod)reader.ReadInt32();
        TargetIdFieldSource = (TargetIdSource)reader.ReadInt32();
        ShowCalculatedValue = reader.ReadBoolean();

        CalculatedValue = reader.ReadSingle();
        ValueToShowMultiplier = reader.ReadSingle();

        DayWhenEnd = reader.ReadInt32();
    }

    /// <summary>
    /// Comparison delegate for sorting effects by display priority, lowest first. For example,
    /// priorities 3 and 7 return -1, so A is placed first.
    /// </summary>
    public static int EffectValueCompare(EffectValue effectA, EffectValue effectB)
    {
        ParameterProvider provider = GlobalManager.Instance.ParametersProvider;
        int aPriority = GetEffectPosition(provider, effectA);
        int bPriority = GetEffectPosition(provider, effectB);
        return aPriority.CompareTo(bPriority);
    }

    /// <summary>
    /// Plain "ParameterValue" effects use the parameter's own priority. Other entries use their
    /// element's priority and fall back to the parameter's. When no definition exists, the effect's
    /// own DisplayPriority is used.
    /// </summary>
    private static int GetEffectPosition(ParameterProvider provider, EffectValue effect)
    {
        BaseParameter param = provider.GetParameterDefinition(effect.ParameterMapping);
        if (param != null)
        {
            if (effect.ParameterToModify == "ParameterValue")
            {
                return param.DisplayPriority;
            }
            else
            {
                var valueElement = param.GetElementVisualisation(effect.parameterToModify);
                if (valueElement != null)
                {
                    return valueElement.DisplayPriority;
                }
                else
                {
                    return param.DisplayPriority;
                }
            }
        }
        return effect.DisplayPriority;
    }

    public enum TargetType
    {
        None,
        Country,
        Province,
    }

    /// <summary>
    /// Selects how GetTargetId fills the target. Only FromEditor also lets CheckTargetPlayer
    /// resolve a player from targetId.
    /// </summary>
    public enum TargetIdSource
    {
        FromEditor,
        HumanPlayerCountry,
        SelectedCountry,
        SelectedProvince,
        RandomProvinceId
    }
}
