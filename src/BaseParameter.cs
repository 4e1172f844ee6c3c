/*
 * Defines a Unity-serializable game parameter whose public properties are changed at run time by
 * effects through reflection. ApplyEffect looks up a property by name and first routes
 * target-bearing properties through HandlePropertyWithTarget. Otherwise it combines the current
 * value with the effect value through GetCalculationResult, according to the property's TypeCode.
 * Per-element display settings (ElementsVisualisation) and conditions are kept in lists keyed by
 * an element-type string, and GetEffectIconData uses them, or the parameter's own settings, to
 * fill one reused EffectIconData with a formatted value, name and icon. Static modifiers are built
 * from an enum chosen by the parameter's mapping, dynamic modifiers are tracked per running
 * effect, and GetAvailableFieldNames lists the property and method names that effects or
 * conditions may target. Settings are persisted through two matched schemes: ISerializable keys
 * and a fixed-order BinaryWriter/BinaryReader stream.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.Serialization;
using System.IO;
using UnityEngine;

/// <summary>
/// Two serialization paths persist different field sets: Unity keeps the [SerializeField] fields
/// such as the lists, names and icons, while GetObjectData and SaveObject keep only the mapping,
/// limits, format, value type and string state.
/// </summary>
[System.Serializable]
public class BaseParameter : ISerializable
{
    /// <summary>
    /// Marker value for EffectValue.ParameterToModify meaning the effect targets the parameter as a
    /// whole; GetEffectIconData then formats with the parameter's own VisualizationFormat and icon
    /// instead of looking up an ElementsVisualisation.
    /// </summary>
    public const string BASE_PARAMETER_NAME = "ParameterValue";

    /// <summary>
    /// Display settings for one named element of the parameter, found by GetElementVisualisation
    /// through ElementType; each entry has its own format, precision and icons, separate from the
    /// parameter's.
    /// </summary>
    [System.Serializable]
    public class ElementsVisualisation
    {
        [SerializeField]
        int displayPriority;
        [SerializeField]
        string elementType;
        [SerializeField]
        string internalName;
        [SerializeField]
        string localizationKey;
        [SerializeField]
        Texture icon;
        [SerializeField]
        Sprite iconSprite;
        [SerializeField]
        bool showOwnerFlag;
        [SerializeField]
        bool dontActivateOnLoad;

        [SerializeField]
        protected VisializeFormat vizualizationFormat;
        [SerializeField]
        protected int floatPrecision;
        [SerializeField]
        protected TargetType targetObjectType;
        [SerializeField]
        protected TargetType stringObjectType;
        [SerializeField]
        protected ForceBahaviourType forceBehaviour;

        /// <summary>
        /// elementType is set only here and has no setter, so an entry's key is fixed for its
        /// lifetime; the other fields keep their defaults (precision 0, format AsIs) until
        /// assigned.
        /// </summary>
        public ElementsVisualisation(string type)
        {
            elementType = type;

        }

        public int DisplayPriority { get { return displayPriority; } set { displayPriority = value; } }
        public string ElementType { get { return elementType; } }
        public string InternalName { get { return internalName; } set { internalName = value; } }
        public string LocalizationKey { get { return localizationKey; } set { localizationKey = value; } }
        public Texture Icon { get { return icon; } set { icon = value; } }
        public Sprite IconSprite { get { return iconSprite; } set { iconSprite = value; } }
        public bool ShowOwnerFlag { get { return showOwnerFlag; } set { showOwnerFlag = value; } }
        public bool DontActivateOnLoad { get { return dontActivateOnLoad; } set { dontActivateOnLoad = value; } }
        public VisializeFormat VizualizationFormat { get { return vizualizationFormat; } set { vizualizationFormat = value; } }
        public int FloatPrecision { get { return floatPrecision; } set { floatPrecision = value; } }
        public TargetType TargetObjectType { get { return targetObjectType; } set { targetObjectType = value; } }
        public TargetType StringObjectType { get { return stringObjectType; } set { stringObjectType = value; } }
        public ForceBahaviourType ForceBehaviour { get { return forceBehaviour; } set { forceBehaviour = value; } }

        /// <summary>
        /// Builds a standard numeric format string, e.g. precision 2 gives "F2" so 1.5f prints as
        /// "1.50"; the decimal separator follows the current culture.
        /// </summary>
        public string FloatPrecisionString { get { return string.Format("F{0}", FloatPrecision); } }
        public bool ShowInEditor { get; set; }

        /// <summary>
        /// revert flips the sign first, and a plus sign is added only for positive values when the
        /// effect is not Set. Example with precision 1: 0.25 under Add and AsPercent gives
        /// "+25.0%", and with revert "-25.0%"; 1.5 under AsMultiplayer gives "x 1.5", with a space
        /// and never a plus sign. IsString and DontShowValue fall through to the plain form, which
        /// GetEffectIconData then overrides.
        /// </summary>
        public string GetFormatedValue(EffectValue currEffect, float value, bool revert)
        {
            string retVal = string.Empty;

            if (revert)
            {
                value *= -1f;
            }
            if (value > 0f && currEffect.CalculationType != EffectValue.CalculationMethod.Set)
            {
                retVal = "+";
            }
            if (this.VizualizationFormat == VisializeFormat.AsPercent)
                return string.Format("{0}{1}%", retVal, (100f * value).ToString(FloatPrecisionString));
            if (this.VizualizationFormat == VisializeFormat.AsMultiplayer)
                return string.Format("x {0}", value.ToString(FloatPrecisionString));
            return string.Format("{0}{1}", retVal, value.ToString(FloatPrecisionString));
        }
    }

    /// <summary>
    /// Per-element condition settings, looked up by GetElementCondition through ElementType; stores
    /// only the kind of id the element's string refers to.
    /// </summary>
    [System.Serializable]
    public class ElementCondition
    {
        [SerializeField]
        string elementType;

        [SerializeField]
        protected TargetType stringObjectType;

        public ElementCondition(string type)
        {
            elementType = type;
        }

        public string ElementType { get { return elementType; } }
        public TargetType StringObjectType { get { return stringObjectType; } set { stringObjectType = value; } }

        public bool ShowInEditor { get; set; }
    }

    /// <summary>
    /// Searched linearly by ElementType; when two entries share a type, List.Find returns the
    /// first.
    /// </summary>
    [SerializeField]
    protected List<ElementsVisualisation> visualisations = new List<ElementsVisualisation>();
    [SerializeField]
    protected List<ElementCondition> conditions = new List<ElementCondition>();

    [SerializeField]
    int displayPriority;
    [SerializeField]
    protected string internalName = String.Empty;
    [SerializeField]
    protected string localizationKey = String.Empty;
    [SerializeField]
    protected Texture icon;
    [SerializeField]
    protected Sprite iconSprite;
    /// <summary>
    /// minValue and maxValue apply only when the matching use flag is set; this class stores,
    /// copies and persists them but does not clamp any value against them.
    /// </summary>
    [SerializeField]
    protected bool useMinValue;
    [SerializeField]
    protected float minValue;
    [SerializeField]
    protected bool useMaxValue;
    [SerializeField]
    protected float maxValue;
    [SerializeField]
    protected VisializeFormat visualizationFormat;
    [SerializeField]
    protected int floatPrecision;

    /// <summary>
    /// Inside this class ValueType names the nested enum below, not System.ValueType.
    /// </summary>
    [SerializeField]
    private ValueType parameterValueType;

    [SerializeField]
    protected ParameterProvider.ParameterMappingType propertyMapping;

    [SerializeField]
    protected bool isNgoEffect;

    /// <summary>
    /// Excluded from both Unity serialization and the ISerializable path, so a loaded parameter has
    /// no owner until one is assigned through the protected setter.
    /// </summary>
    [NonSerialized]
    private GlobalPlayer owner;

    /// <summary>
    /// A single scratch object reused by every GetEffectIconData call; it is created lazily by
    /// EffectData.
    /// </summary>
    protected EffectIconData effectData;

    /// <summary>
    /// Without SerializeField, Unity does not keep these two; only GetObjectData and SaveObject
    /// persist them.
    /// </summary>
    protected string stringValue = String.Empty;
    protected string stringResult = String.Empty;
    [SerializeField]
    protected List<ParameterModifier> staticModificator = new List<ParameterModifier>();
    [SerializeField]
    protected List<ParameterModifierDynamic> dynamicModificator = new List<ParameterModifierDynamic>();

    public enum ForceBahaviourType
    {
        dontForce,
        resetOnEnd,
        applyOnce
    }

    public enum VisializeFormat
    {
        AsIs,
        AsPercent,
        AsMultiplayer,
        IsString,
        DontShowValue
    }

    public enum ValueType
    {
        CUSTOM_CLASS,
        INTEGER,
        FLOAT
    }

    public BaseParameter(ParameterProvider.ParameterMappingType mappingType)
    {
        propertyMapping = mappingType;
    }

    /// <summary>
    /// Registers itself with a non-null owner immediately, so constructing with an owner also adds
    /// the parameter to the owner's mappings.
    /// </summary>
    public BaseParameter(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner)
    {
        propertyMapping = mappingType;
        this.Owner = owner;
        if (Owner != null)
        {
            Owner.AddParameterMapping(this);
        }
    }

    /// <summary>
    /// Leaves propertyMapping at its default enum value and owner null.
    /// </summary>
    public BaseParameter()
    {
    }

    /// <summary>
    /// Placeholder returned by ModifierTypes when a subclass defines no modifiers.
    /// </summary>
    public enum None
    {
        NONE = 0
    }

    /// <summary>
    /// Placeholder returned by ParameterFields, with the single value SELF.
    /// </summary>
    public enum NoValues
    {
        SELF=0
    }

    public List<ElementsVisualisation> Visualisations
    {
        get
        {
            return visualisations;
        }
    }

    public List<ElementCondition> Conditions
    {
        get
        {
            return conditions;
        }
    }

    public int DisplayPriority { get { return displayPriority; } set { displayPriority = value; }}
    public string InternalName { get { return internalName; } set { internalName = value; }}
    public string LocalizationKey { get { return localizationKey; } set { localizationKey = value; } }
    public Texture Icon { get { return icon; } set { icon = value; }}
    public Sprite IconSprite { get { return iconSprite; } set { iconSprite = value; }}
    public bool UseMinValue { get { return useMinValue; } set { useMinValue = value; } }
    public float MinValue { get { return minValue; } set { minValue = value; } }
    public bool UseMaxValue { get { return useMaxValue; } set { useMaxValue = value; } }
    public float MaxValue { get { return maxValue; } set { maxValue = value; } }
    public VisializeFormat VisualizationFormat { get { return this.visualizationFormat; } set { this.visualizationFormat = value; } }
    public int FloatPrecision { get { return this.floatPrecision; } set { this.floatPrecision = value; } }
    public string FloatPrecisionString { get { return string.Format("F{0}", FloatPrecision); } }
    /// <summary>
    /// Subclasses override these two to expose enums describing their fields and modifiers; the
    /// base class returns the placeholder enums above.
    /// </summary>
    public virtual Type ParameterFields { get { return typeof(NoValues); } }
    public virtual Type ModifierTypes { get { return typeof(None); } }
    public ValueType ParameterValueType { get { return parameterValueType; } set { parameterValueType = value; } }
    public bool ShowInEditor { get; set; }
    public ParameterProvider.ParameterMappingType PropertyMapping { get { return propertyMapping; } }
    public bool IsNgoEffect { get { return isNgoEffect; } }

    public string StringValue { get { return stringValue; } }
    public string StringResult { get { return stringResult; } }
    public GlobalPlayer Owner
    {
        get
        {
            return owner;
        }
        protected set
        {
            owner = value;
        }
    }

    /// <summary>
    /// The getter creates the instance on first use, so callers never see null; GetEffectIconData
    /// relies on this when it writes fields before any assignment.
    /// </summary>
    protected EffectIconData EffectData
    {
        get
        {
            if (effectData == null)
            {
                effectData = new EffectIconData();
            }
            return effectData;
        }
        set
        {
            if (effectData == null)
            {
                effectData = new EffectIconData();
            }
            effectData = value;
        }
    }

    public List<ParameterModifier> StaticModificator
    {
        get
        {
            return staticModificator;
        }
    }

    public List<ParameterModifierDynamic> DynamicModificator
    {
        get
        {
            return dynamicModificator;
        }
    }

    public AchievementsManager AchievementsManagerInstance
    {
        get
        {
            return AchievementsManager.Instance;
        }
    }
    /// <summary>
    /// Element-index overload; it does nothing in the base class and exists for subclasses to
    /// override.
    /// </summary>
    public virtual void ApplyEffect(EffectValue effect, float vaule, int elementType)
    {
    }

    /// <summary>
    /// Unknown property names are ignored. Order matters: target-bearing properties are handled
    /// first and return early, Sprite values are assigned whole, and everything else is combined by
    /// TypeCode. Properties whose type code matches no case below, for example any class other than
    /// Sprite, are left unchanged.
    /// </summary>
    public virtual void ApplyEffect(EffectValue effect, float value, string parameterName, string stringValue = null, string targetId = null, bool isEnding = false, System.Object objectValue = null)
    {
        PropertyInfo info = this.GetType().GetProperty(parameterName);

        if (info == null)
            return;

        if (HandlePropertyWithTarget(info, parameterName, targetId, value, stringValue, isEnding))
        {
            return;
        }
        // The current value is read before any write, so Add and Multiply combine with what the
        // property held before this effect.
        var currentValue = info.GetValue(this, null);
        TypeCode valueTypeCode = System.Type.GetTypeCode(info.PropertyType);

        // A Sprite property has TypeCode.Object and would match no case below, so it needs this
        // separate branch; an objectValue that is not a Sprite leads to the switch instead.
        if (info.PropertyType == typeof(Sprite) && objectValue is Sprite)
        {
            info.SetValue(this, objectValue, null);
        }
        else
        {
            switch (valueTypeCode)
            {
                // Integer properties are combined as float and rounded back: current 7, value 1.4
                // and Multiply give 9.8, which rounds to 10, then is converted to the property's
                // own width. A result outside Int16 range makes Convert.ChangeType throw
                // OverflowException for a short property.
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:

                    float calcResult = GetCalculationResult(Convert.ToSingle(currentValue), value, effect.CalculationType);
                    int resultAsInt = Mathf.RoundToInt(calcResult);
                    info.SetValue(this, Convert.ChangeType(resultAsInt, info.PropertyType), null);

                    break;

                case TypeCode.Single:
                    // The cast unboxes the stored float; the Add, Multiply or Set result is
                    // written as-is, without clamping to MinValue or MaxValue.
                    float calcF = GetCalculationResult((float)currentValue, value, effect.CalculationType);
                    info.SetValue(this, calcF, null);

                    break;
                case TypeCode.String:
                    // A null stringValue leaves the string property unchanged; an empty string
                    // does overwrite it.
                    if (stringValue != null)
                    {
                        info.SetValue(this, stringValue, null);
                    }
                    break;

                case TypeCode.Boolean:
                    // Any nonzero value, including a negative one, sets true, and only exactly 0
                    // sets false; the calculation method is ignored.
                    bool boolValue = value == 0 ? false : true;
                    info.SetValue(this, boolValue, null);
                    break;
            }
        }
    }

    /// <summary>
    /// Assigns the given object directly with no conversion; if its runtime type does not fit the
    /// property, PropertyInfo.SetValue throws ArgumentException.
    /// </summary>
    public virtual void ApplyEffect(EffectValue effect, PropertyWithTarget value, string parameterName)
    {
        PropertyInfo info = this.GetType().GetProperty(parameterName);

        if (info == null)
            return;

        info.SetValue(this, value, null);
    }

    /// <summary>
    /// override this method if you need extended load
    /// </summary>
    public virtual void LoadValues(GlobalPlayerDefinition playerSource)
    {

    }

    /// <summary>
    /// override if you need to
    /// </summary>
    public virtual bool CanShowModificatorIcons(ParameterModifierDynamic dynamicMod, GlobalPlayer selectedPlayer, PlayerProvince selectedProvince)
    {
        return true;
    }

    public virtual float GetBlockIntegratorValue(float modifierValue, string effectName)
    {
        return modifierValue;
    }

    /// <summary>
    /// Only constructs the modifier from this parameter, the effect and the other player; this
    /// method itself does not add the result to DynamicModificator.
    /// </summary>
    public ParameterModifierDynamic AddDynamicModificator(EffectValue effect, GlobalPlayer other)
    {
        return new ParameterModifierDynamic(this, effect, other);
    }

    /// <summary>
    /// Uses List.Remove, so only the first matching entry is removed; a null argument is ignored.
    /// </summary>
    public void RemoveDynamicModificator(ParameterModifierDynamic modificator)
    {
        if (modificator != null)
        {
            this.DynamicModificator.Remove(modificator);
        }
    }

    /// <summary>
    /// Removes at most one dynamic modifier whose CurrEffect equals this effect. The list is
    /// scanned from the end, so the most recently added match goes first. Returns early when the
    /// effect or its RunningEffectValue is null.
    /// </summary>
    public void RemoveDynamicModifier(EffectValue effectValue)
    {


        if (effectValue == null || effectValue.RunningEffectValue == null)
        {
            return;
        }


        ParameterModifierDynamic par = effectValue.RunningEffectValue;
        List<ParameterModifierDynamic> dynamicModificators = this.DynamicModificator;
        for (int i = dynamicModificators.Count - 1; i >= 0; i--)
        {
            ParameterModifierDynamic mod = dynamicModificators[i];
            if (mod.CurrEffect == effectValue)
            {
                dynamicModificators.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Copies scalar settings and display data from a definition into this parameter;
    /// LocalizationKey and DisplayPriority are not copied. Precondition: this.StaticModificator
    /// must already hold at least as many entries as the source, in the same order, for example
    /// after CreateModificators with the same mapping; otherwise the indexer throws
    /// ArgumentOutOfRangeException. Visualisations and Conditions are appended by reference, so
    /// both parameters then share those objects, and a second call adds them again.
    /// </summary>
    public void CopyFromDefinition(BaseParameter sourceParameter)
    {
        BaseParameter sourcePar = sourceParameter;
        this.InternalName = sourcePar.InternalName;
        this.Icon = sourcePar.Icon;
        this.IconSprite = sourcePar.IconSprite;
        this.VisualizationFormat = sourcePar.VisualizationFormat;
        this.FloatPrecision = sourcePar.FloatPrecision;
        this.ParameterValueType = sourcePar.ParameterValueType;
        this.UseMinValue = sourcePar.UseMinValue;
        this.MinValue = sourcePar.MinValue;
        this.UseMaxValue = sourcePar.UseMaxValue;
        this.MaxValue = sourcePar.MaxValue;

        for (int i = 0; i < sourceParameter.staticModificator.Count; i++)
        {
            ParameterModifier thisMod = this.StaticModificator[i];
            ParameterModifier sourceMod = sourceParameter.staticModificator[i];
            thisMod.Icon = sourceMod.Icon;
            thisMod.IconSprite = sourceMod.IconSprite;
            thisMod.InterialName = sourceMod.InterialName;
            thisMod.CustomVisualisationFormat = sourceMod.CustomVisualisationFormat;
            thisMod.VizualizationFormat = sourceMod.VizualizationFormat;
            thisMod.FloatPrecision = sourceMod.FloatPrecision;
        }

        for (int i = 0; i < sourceParameter.Visualisations.Count; i++)
        {
            sourceParameter.Visualisations[i].InternalName = sourceParameter.Visualisations[i].InternalName;
            this.Visualisations.Add(sourceParameter.Visualisations[i]);
        }

        for (int i = 0; i < sourceParameter.Conditions.Count; i++)
        {
            this.Conditions.Add(sourceParameter.Conditions[i]);
        }
    }

    /// <summary>
    /// Recalculation hooks for subclasses; both are empty here.
    /// </summary>
    public virtual void CalculateValue()
    {

    }

    public virtual void CalculateModificators()
    {

    }

    #region special functions
    /// <summary>
    /// Placeholder returned when the mapping has no modifier enum; CreateModificators checks the
    /// lookup again, so this entry never becomes a modifier.
    /// </summary>
    static string[] emptyArray = new string[] { "no fields definied" };
    /// <summary>
    /// Returns the names of the modifier enum registered in ParameterProvider for this parameter's
    /// mapping, in declaration order.
    /// </summary>
    public string[] GetModificatorStringArray()
    {
        Type modificatorDefinition = ParameterProvider.GetParamtersModificators(this.PropertyMapping);
        if (modificatorDefinition != null)
        {
            return Enum.GetNames(modificatorDefinition);
        }
        return emptyArray;
    }

    /// <summary>
    /// Appends one ParameterModifier per enum name, carrying its index and name, then runs the
    /// subclass hook. Calling this again appends a second full set. An exception from
    /// OnAfterModifiersCreated is logged as a warning with the mapping and stack trace and then
    /// swallowed, so creation still completes.
    /// </summary>
    public void CreateModificators()
    {
        string[] static_mods = GetModificatorStringArray();
        if (ParameterProvider.GetParamtersModificators(this.PropertyMapping) != null)
        {
            for (int i = 0; i < static_mods.Length; i++)
            {
                ParameterModifier stat_mod = new ParameterModifier(i, this);
                stat_mod.ModifierId = static_mods[i];
                staticModificator.Add(stat_mod);
            }
        }
        try
        {
            OnAfterModifiersCreated();
        }
        catch(Exception e)
        {
            Debug.LogWarningFormat("parameter {0} {1}: {2}", PropertyMapping.ToString(), e.Message, e.StackTrace);
        }
    }
    #endregion

    /// <summary>
    /// Index-based lookup left for subclasses; the base class returns null.
    /// </summary>
    public virtual object GetValue(int parameterMapping)
    {
        return null;
    }

    /// <summary>
    /// Returns null both for an unknown name and for a property whose current value is null.
    /// </summary>
    public object GetValue(string propertyName)
    {
        PropertyInfo info = this.GetType().GetProperty(propertyName);

        if (info != null)
        {
            return info.GetValue(this, null);
        }
        return null;
    }

    public bool IsEnum(string propertyName)
    {
        PropertyInfo info = this.GetType().GetProperty(propertyName);
        if (info != null)
        {
            Type valueType = info.PropertyType;
            return valueType.IsEnum;
        }

        return false;
    }

    /// <summary>
    /// TypeCode.DBNull is returned when no public property has this name.
    /// </summary>
    public TypeCode GetValueTypeCode(string propertyName)
    {
        Type valueType = GetValueType(propertyName);
        if (valueType != null)
        {
            return Type.GetTypeCode(valueType);
        }
        return TypeCode.DBNull;
    }

    public Type GetValueType(string propertyName)
    {
        PropertyInfo info = this.GetType().GetProperty(propertyName);
        if (info != null)
        {
            return info.PropertyType;
        }
        return null;
    }

    /// <summary>
    /// Lists the names an effect (forEffects true) or a condition may target: first public
    /// properties declared below BaseParameter that have the accessor their use needs, then
    /// attributed methods.
    /// </summary>
    public List<String> GetAvailableFieldNames(bool forEffects = false)
    {
        PropertyInfo[] info = this.GetType().GetProperties();

        List<string> retVal = new List<string>();

        for (int i = 0; i < info.Length; i++)
        {
            PropertyInfo ifo = info[i];

            TypeCode valueTypeCode = Type.GetTypeCode(ifo.PropertyType);
            MethodInfo setMethod = ifo.GetSetMethod();
            MethodInfo getMethod = ifo.GetGetMethod();

            //dla efektow wybieramy set, dla warunkow get
            bool missingMethods = (forEffects && setMethod == null) || (!forEffects && getMethod == null);

            // Properties declared on BaseParameter itself are skipped, so its own settings such as
            // limits, icons and names are never offered as targets.
            if (ifo.DeclaringType == typeof(BaseParameter) || missingMethods)
            {
                continue;
            }


            // Type.GetTypeCode returns TypeCode.Object for every class, so this test admits any
            // property of a non-primitive type, not only PropertyWithTarget ones.
            if (valueTypeCode == Type.GetTypeCode(typeof(PropertyWithTarget)))
            {
                retVal.Add(ifo.Name);
                continue;
            }

            // Enums report their underlying integer TypeCode, so enum properties are listed
            // through the Int32 case; other codes such as Double or Decimal are skipped.
            switch (valueTypeCode)
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:

                case TypeCode.Single:

                case TypeCode.Boolean:

                case TypeCode.String:

                    retVal.Add(ifo.Name);
                    break;
            }
        }
        MethodInfo[] methods = this.GetType().GetMethods();

        // A method marked with ConditionDescription is listed only when its IsEffect equals
        // forEffects. A method with BoolWithDoubleTargetAttribute is listed in both modes, so a
        // method carrying both attributes can appear twice.
        foreach (MethodInfo method in methods)
        {
            ConditionDescription[] att = (ConditionDescription[])method.GetCustomAttributes(typeof(ConditionDescription), true);

            if (att != null && att.Length > 0)
            {
                ConditionDescription actualAttribute = att[0];
                if (actualAttribute.IsEffect == forEffects)
                {
                    retVal.Add(method.Name);
                }
            }

            BoolWithDoubleTargetAttribute[] secondAtt = (BoolWithDoubleTargetAttribute[])method.GetCustomAttributes(typeof(BoolWithDoubleTargetAttribute), true);

            if (secondAtt != null && secondAtt.Length > 0)
            {
                retVal.Add(method.Name);
            }
        }

        return retVal;
    }

    /// <summary>
    /// True only when the property exists and currently holds a non-null PropertyWithTarget or
    /// subclass; a property of that type whose value is still null gives false.
    /// </summary>
    public bool IsParameterWithTarget(string parameterName)
    {
        bool retVal = false;

        object property = GetValue(parameterName);


        retVal = property != null && property is PropertyWithTarget;

        return retVal;
    }

    protected float GetCalculationResult(int firstValue, float secondValue, EffectValue.CalculationMethod whatToDo)
    {
        return GetCalculationResult((float)firstValue, secondValue, whatToDo);
    }
    /// <summary>
    /// Add and Multiply combine the two values; Set and any other method return secondValue.
    /// Example: 10 and 5 give 15 for Add, 50 for Multiply and 5 for Set.
    /// </summary>
    protected float GetCalculationResult(float firstValue, float secondValue, EffectValue.CalculationMethod whatToDo)
    {
        float retVal = secondValue;

        switch (whatToDo)
        {
            case EffectValue.CalculationMethod.Add:
                retVal = firstValue + secondValue;
                break;
            case EffectValue.CalculationMethod.Multiply:
                retVal = firstValue * secondValue;
                break;
        }

        return retVal;
    }

    /// <summary>
    /// Records the value on the modifier when one is given and returns the value unchanged, so it
    /// can wrap an assignment inline, e.g. total = SetModifierValue(x, mod).
    /// </summary>
    protected float SetModifierValue(float value, ParameterModifier currentModifier)
    {
        if (currentModifier != null)
        {
            currentModifier.CurrentValue = value;
        }

        return value;
    }

    protected int SetModifierValue(int value, ParameterModifier currentModifier)
    {
        if (currentModifier != null)
        {
            currentModifier.CurrentValue = value;
        }

        return value;
    }

    /// <summary>
    /// Called at the end of CreateModificators, after the static modifiers exist; exceptions from
    /// overrides are caught there.
    /// </summary>
    protected virtual void OnAfterModifiersCreated()
    {

    }

    /// <summary>
    /// Replaces a target-bearing property with a new object built from targetId, isEnding and the
    /// value, choosing the concrete class from the property's declared type. It runs only when
    /// targetId is non-null and the property already holds a PropertyWithTarget; otherwise it
    /// returns false and ApplyEffect continues with its general path.
    /// </summary>
    private bool HandlePropertyWithTarget(PropertyInfo propertyInfo, string parameterName, string targetId, float value, string stringValue, bool isEnding = false)
    {
        bool retVal = false;

        if (targetId != null && IsParameterWithTarget(parameterName))
        {
            Type coreType = this.GetValueType(parameterName);

            if (coreType == typeof(IntPropertyWithTarget))
            {
                IntPropertyWithTarget targetObject = new IntPropertyWithTarget();
                targetObject.IsEnding = isEnding;
                targetObject.TargetId = targetId;
                // The cast truncates toward zero, so 2.7 stores 2 and -2.7 stores -2, unlike the
                // rounding in the integer path of ApplyEffect.
                targetObject.Value = (int)value;
                propertyInfo.SetValue(this, targetObject, null);
                retVal = true;
            }
            else if (coreType == typeof(FloatPropertyWithTarget))
            {
                FloatPropertyWithTarget targetObject = new FloatPropertyWithTarget();
                targetObject.IsEnding = isEnding;
                targetObject.TargetId = targetId;
                targetObject.Value = (float)value;
                propertyInfo.SetValue(this, targetObject, null);
                retVal = true;
            }
            else if (coreType == typeof(StringPropertyWithTarget))
            {
                StringPropertyWithTarget targetObject = new StringPropertyWithTarget();
                targetObject.IsEnding = isEnding;
                targetObject.TargetId = targetId;
                // For string targets the float value is not used.
                targetObject.Value = stringValue;
                propertyInfo.SetValue(this, targetObject, null);
                retVal = true;
            }
            else if (coreType == IntPropertyWithDoubleTarget.Type)
            {
                IntPropertyWithDoubleTarget targetObject = new IntPropertyWithDoubleTarget();
                targetObject.IsEnding = isEnding;
                targetObject.TargetId = targetId;
                // Here stringValue carries the second id rather than a value.
                targetObject.SecondaryId = stringValue;
                targetObject.Value = (int)value;
                propertyInfo.SetValue(this, targetObject, null);
                retVal = true;
            }
            else
            {
                // The fallback for any other declared type carries only the id and the ending
                // flag, with no value.
                PropertyWithTarget targetObject = new PropertyWithTarget();
                targetObject.IsEnding = isEnding;
                targetObject.TargetId = targetId;
                propertyInfo.SetValue(this, targetObject, null);
                retVal = true;
            }
        }
        return retVal;
    }

    //zawsze w parametrze
    public ElementsVisualisation GetElementVisualisation(string elementName)
    {
        // Returns null when no entry has this element type.
        return Visualisations.Find(vis => vis.ElementType == elementName);
    }

    public ElementCondition GetElementCondition(string elementName)
    {
        return Conditions.Find(vis => vis.ElementType == elementName);
    }

    //widoczne dla gracza
    public string GetFormatedValue(EffectValue currEffect, float value, bool revert)
    {
        // Formats with the parameter's own format and precision. Example with precision 0: 3 under
        // Add gives "+3" and under Set "3"; 0.1 under AsPercent gives "+10%"; 2 under
        // AsMultiplayer gives "x2", with no space, unlike the element-level version.
        string retVal = string.Empty;

        if (revert)
        {
            value *= -1f;
        }
        if (value > 0f && currEffect.CalculationType != EffectValue.CalculationMethod.Set)
        {
            retVal = "+";
        }

        if (this.VisualizationFormat == VisializeFormat.AsPercent)
            return string.Format("{0}{1}%", retVal, (100f * value).ToString(FloatPrecisionString));
        if (this.VisualizationFormat == VisializeFormat.AsMultiplayer)
            return string.Format("x{0}", value.ToString(FloatPrecisionString));
        return string.Format("{0}{1}", retVal, value.ToString(FloatPrecisionString));
    }


    ///returns data for icons
    ///effect - current effect
    public virtual EffectIconData GetEffectIconData(EffectValue effect, bool revert, GlobalPlayer currentPlayer = null, bool getCurrentValue = false)
    {
        // The shared EffectIconData is filled and returned, so a caller that keeps the result sees
        // it change on the next call. The four fields are cleared first so that values from a
        // previous effect do not remain when a branch below sets only some of them.
        EffectData.iconValue = string.Empty;
        EffectData.iconName = string.Empty;
        EffectData.iconGraphic = null;
        EffectData.iconSprite = null;

        // These two mappings try the unit-specific path first; it returns null for parameter names
        // it does not handle, and those fall through to the general handling below.
        if (effect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_MILITARISM || effect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_ARMY_COSTS)
        {
            EffectIconData retVal = GetMilitarismEffectIconData(effect, revert);
            if (retVal != null)
            {
                return retVal;
            }
        }
        if (effect.ParameterToModify == BASE_PARAMETER_NAME)
        {
            EffectData.iconValue = GetFormatedValue(effect,effect.CalculateCurrentValue(currentPlayer), revert);
            EffectData.iconName = this.InternalName;
            EffectData.iconGraphic = this.Icon;
            EffectData.iconSprite = this.IconSprite;
        }
        else
        {
            ElementsVisualisation visualisation = this.GetElementVisualisation(effect.ParameterToModify);
            if (visualisation != null)
            {
                // getCurrentValue takes the effect's stored CurrentValue instead of recomputing it
                // for currentPlayer.
                if (!getCurrentValue)
                {
                    EffectData.iconValue = visualisation.GetFormatedValue(effect, effect.CalculateCurrentValue(currentPlayer), revert);
                }
                else
                {
                    EffectData.iconValue = visualisation.GetFormatedValue(effect, effect.CurrentValue, revert);
                }
                EffectData.iconName = visualisation.InternalName;
                EffectData.iconGraphic = visualisation.Icon;
                EffectData.iconSprite = visualisation.IconSprite;
                // For string-valued elements, the numeric text just computed is replaced by the
                // effect's StringValue, or by its TargetId when StringValue is null or empty.
                if (visualisation.VizualizationFormat == VisializeFormat.IsString)
                {
                    if (!String.IsNullOrEmpty(effect.StringValue))
                    {
                        EffectData.iconValue = effect.StringValue;
                    }
                    else
                    {

                        EffectData.iconValue = effect.TargetId;
                    }
                }
                else if (visualisation.VizualizationFormat == VisializeFormat.DontShowValue)
                {
                    EffectData.iconValue = String.Empty;
                }

            }
        }
        // Runs after the branches above. The element's InternalName serves as a format string with
        // the operation name as {0}, the operation's sprite replaces the icon, and "%" is appended
        // to the value text. If no operation matches TargetId, the earlier results stay.
        if (effect.ParameterToModify == "ChanceToSpyOperationFail")
        {
            SpyOperation spyOperation = GlobalManager.Instance.programs.GetSpyOperationByName(effect.TargetId);
            ElementsVisualisation visualisation = this.GetElementVisualisation(effect.ParameterToModify);
            if (spyOperation != null)
            {
                EffectData.iconName = string.Format(visualisation.InternalName, spyOperation.Name);
                EffectData.iconSprite = spyOperation.IconSprite;
                EffectData.iconValue += "%";
            }
        }
        // This is the same object as EffectData, already created by the getter above.
        return effectData;
    }

    /// <summary>
    /// Handles five unit-related parameter names and returns null for all others. The unit id comes
    /// from TargetId for attack and recruitment modifiers and from StringValue for unlocking and
    /// adding units.
    /// </summary>
    private EffectIconData GetMilitarismEffectIconData(EffectValue effect, bool revert)
    {
        bool showAddAttackMod = effect.ParameterToModify == "AddAttackModToUnit";
        bool showUnlockArmy = effect.ParameterToModify == "UnlockArmyUnit";
        bool showAttackModVsUnit = effect.ParameterToModify == "UnitAttackModifierVsUnit";
        bool showRectruitmentModifier = effect.ParameterToModify == "UnitRecruitmentModifier";
        bool showAddUnitToArmy = effect.ParameterToModify == "AddUnitToArmy";
        bool applyForMilitarism = showAddAttackMod || showUnlockArmy || showRectruitmentModifier || showAttackModVsUnit || showAddUnitToArmy;
        if (applyForMilitarism)
        {
            string targetId = string.Empty;
            if (showAddAttackMod || showRectruitmentModifier || showAttackModVsUnit)
            {
                targetId = effect.TargetId;
            }
            else if (showUnlockArmy|| showAddUnitToArmy)
            {
                targetId = effect.StringValue;
            }
            ElementsVisualisation visualisation = this.GetElementVisualisation(effect.ParameterToModify);
            MilitaryUnit unit = GlobalManager.Instance.WorldData.GetUnit(targetId);
            if (unit != null && visualisation != null)
            {
                float modifierValue;
                if (showRectruitmentModifier)
                {
                    // Recruitment modifiers show an amount of money rather than the factor:
                    // recruitmentMoney 200 and Value 0.15 give 30, rounded to a whole number.
                    modifierValue = Mathf.RoundToInt(unit.recruitmentMoney*effect.Value);
                }
                else
                {
                    modifierValue = effect.Value;
                }
                EffectData.iconValue = visualisation.GetFormatedValue(effect, modifierValue, revert); 
                // For attack-versus-unit effects, InternalName is a format string with the two
                // units as {0} and {1}; if the second unit is not found, the name stays empty.
                if (!showAttackModVsUnit)
                {
                    EffectData.iconName = string.Format("{0} ({1})", visualisation.InternalName, unit.interialName);
                }
                else
                {
                    MilitaryUnit following = GlobalManager.Instance.WorldData.GetUnit(effect.StringValue);
                    if (following != null)
                    {
                        EffectData.iconName = string.Format(visualisation.InternalName, unit.interialName, following.interialName);
                    }
                }
                EffectData.iconGraphic = unit.icon;
                EffectData.iconSprite = unit.UnitSprite;
                // Unlocking a unit shows only its name and icon, with no value text.
                if (showUnlockArmy)
                {
                    EffectData.iconValue = string.Empty;
                }
            }
            else
            {
                // An unknown unit id or a missing visualisation still returns a non-null result,
                // so the caller stops there with this marker text and an empty value.
                EffectData.iconName = "wrong unit id";
            }

            return EffectData;
        }
        return null; 
    }

    #region Serialization

    /// <summary>
    /// Writes ten values under the keys below. The deserialization constructor must read the same
    /// keys with matching types, so renaming a key or changing a type breaks loading. Lists, icons,
    /// names, owner and modifiers are not included.
    /// </summary>
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(PROPERTY_MAPPING, PropertyMapping);

        info.AddValue(USE_MIN_VALUE, UseMinValue);
        info.AddValue(MIN_VALUE, MinValue);
        info.AddValue(USE_MAX_VALUE, UseMaxValue);
        info.AddValue(MAX_VALUE, MaxValue);
        info.AddValue(VISUALIZATION_FORMAT, VisualizationFormat);
        info.AddValue(FLOAT_PRECISION, FloatPrecision);
        info.AddValue(PARAMETER_VALUE_TYPE, ParameterValueType);

        info.AddValue(STRING_VALUE, stringValue);
        info.AddValue(STRING_RESULT, stringResult);
    }

    /// <summary>
    /// Writes the same ten values in a fixed binary order. LoadObject reads them in exactly this
    /// order and width, so a field added here must be added at the same position there.
    /// BinaryWriter.Write(string) throws on null, so stringValue and stringResult must be non-null
    /// when saving.
    /// </summary>
    internal virtual void SaveObject(BinaryWriter writer)
    {
        writer.Write((int)PropertyMapping);

        writer.Write(UseMinValue);
        writer.Write(MinValue);
        writer.Write(UseMaxValue);
        writer.Write(MaxValue);
        writer.Write((int)VisualizationFormat);
        writer.Write(FloatPrecision);
        writer.Write((int)ParameterValueType);

        writer.Write(stringValue);
        writer.Write(stringResult);
    }

    /// <summary>
    /// Mirrors SaveObject field for field. Enums are read back as Int32 casts, so reordering enum
    /// members changes what existing saves load as.
    /// </summary>
    internal virtual void LoadObject(BinaryReader reader)
    {
        propertyMapping = (ParameterProvider.ParameterMappingType)reader.ReadInt32();
        UseMinValue = reader.ReadBoolean();
        MinValue = reader.ReadSingle();
        UseMaxValue = reader.ReadBoolean();
        MaxValue = reader.ReadSingle();
        VisualizationFormat = (VisializeFormat)reader.ReadInt32();
        FloatPrecision = reader.ReadInt32();
        ParameterValueType = (ValueType)reader.ReadInt32();

        stringValue = reader.ReadString();
        stringResult = reader.ReadString();
    }

    //This is our deserialization constructor.
    public BaseParameter(SerializationInfo info, StreamingContext context)
    {
        // Reads back what GetObjectData wrote; a key absent from the data makes SerializationInfo
        // throw SerializationException.
        propertyMapping = (ParameterProvider.ParameterMappingType)info.GetValue(PROPERTY_MAPPING, typeof(ParameterProvider.ParameterMappingType));

        UseMinValue = info.GetBoolean(USE_MIN_VALUE);
        MinValue = info.GetSingle(MIN_VALUE);
        UseMaxValue = info.GetBoolean(USE_MAX_VALUE);
        MaxValue = info.GetSingle(MAX_VALUE);
        VisualizationFormat = (VisializeFormat)info.GetValue(VISUALIZATION_FORMAT, typeof(VisializeFormat));
        FloatPrecision = (int)info.GetValue(FLOAT_PRECISION, typeof(int));
        ParameterValueType = (ValueType)info.GetValue(PARAMETER_VALUE_TYPE, typeof(ValueType));
        stringValue = info.GetString(STRING_VALUE);
        stringResult = info.GetString(STRING_RESULT);
    }

    //Redefine keys to use for serialization
    const string PROPERTY_MAPPING = "PROPERTY_MAPPING";
    /// <summary>
    /// The key strings, not the constant names, are stored in the data; for example,
    /// VISUALIZATION_FORMAT is saved as "VIS_FORMAT". Changing a value makes previously saved data
    /// unreadable.
    /// </summary>
    const string USE_MIN_VALUE = "USE_MIN_VALUE";
    const string MIN_VALUE = "MIN_VALUE";
    const string USE_MAX_VALUE = "USE_MAX_VALUE";
    const string MAX_VALUE = "MAX_VALUE";
    const string VISUALIZATION_FORMAT = "VIS_FORMAT";
    const string FLOAT_PRECISION = "FLOAT_PRECISION";
    const string PARAMETER_VALUE_TYPE = "PARAMETER_VALUE_TYPE";
    const string STRING_VALUE = "STRING_VALUE";
    const string STRING_RESULT = "STRING_RESULT";
    const string DYNAMIC_MODIFICATOR = "DYNAMIC_MODIFICATOR";
    const string DYNAMIC_MODIFICATOR_COUNT = "DYNAMIC_MODIFICATOR_COUNT";
    #endregion

    /// <summary>
    /// Mutable holder for one icon's name, texture, sprite and value text, filled by
    /// GetEffectIconData and shared between its calls.
    /// </summary>
    public class EffectIconData
    {
        public string iconName;
        public Texture iconGraphic;
        public Sprite iconSprite;
        public string iconValue;
    }
    /// <summary>
    /// Kinds of id that an element's string value refers to, stored by ElementsVisualisation and
    /// ElementCondition.
    /// </summary>
    public enum TargetType
    {
        None,
        CountryId,
        ProvinceId,
        EventId,
        UnitId,
        CulutreId,
        FundingId,
        SpyOperationId,
        ProjectId,
        TaskId,
        IndustruProfileId,
        BuildingId,
        ProvinceList,
        TimeDate = 100,
    }
}
