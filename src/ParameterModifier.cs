/*
 * Holds one named modifier on a BaseParameter, with its value, icon and display settings, and
 * keeps a formatted text copy of that value for the icon bar. Setting CurrentValue rebuilds the
 * text from either the modifier's own format and precision or, when CustomVisualisationFormat is
 * off, the owner parameter's. HandleIconBarModificator then writes the icon, name and text into a
 * UiIconBarModificator, but only for non-zero values that ShouldBeenShow allows. Owner is not
 * serialized and must be set before the value changes or the bar is filled, because both steps
 * read through it.
 */
using System;
using UnityEngine;

/// <summary>
/// It is almost UI buisiness logic, because it show how the parameter must be visualized in the different parts of the game.
/// Saving a link to a definition by an id? 
/// It could be a problem when applying the changes, because then things could get mixed up.
/// </summary>
[Serializable]
public class ParameterModifier
{
    /// <summary>
    /// Excluded from serialization, so after loading it is null until Owner is assigned again.
    /// </summary>
    [NonSerialized]
    protected BaseParameter owner;
    /// <summary>
    /// Create a type variable. This is the "wrong" way.
    /// The right way is to use MethodInfo, to run the methods, which will be updating the state of the owner.
    /// </summary>
    [SerializeField]
    protected int modificationType;
    [SerializeField]
    protected string modifierId;
    [SerializeField]
    protected string interialName = String.Empty;
    [SerializeField]
    protected string localizationKey = String.Empty;
    [SerializeField]
    protected Texture icon;
    [SerializeField]
    protected Sprite iconSprite;
    [SerializeField]
    protected bool customVisualisationFormat;
    [SerializeField]
    protected BaseParameter.VisializeFormat vizualizationFormat;
    [SerializeField]
    protected int floatPrecision;
	/// <summary>
	/// The final calculated value
	/// </summary>
	[SerializeField]
	protected float currentValue;
	/// <summary>
	/// Carries no SerializeField, so only CurrentValue changes or SetStringValue fill it.
	/// </summary>
	protected string stringValue;

	/// <summary>
	/// The constructor does not touch currentValue, so StringValue stays unset until CurrentValue
	/// is first given a value other than zero.
	/// </summary>
	public ParameterModifier(int parmaterModificatorType, BaseParameter parameterOwner)
	{
        this.modificationType = parmaterModificatorType;
        Owner = parameterOwner;
		HaveAdditionalText = false;

	}

    public BaseParameter Owner
    {
		get { return owner; }
        set { owner = value; }
    }

    public int ModificationType
    {
		get { return modificationType; }
    }

    public string ModifierId
    {
		get { return modifierId; }
		set { modifierId = value; }
    }

    public string InterialName
    {
        get { return interialName; }
        set { interialName = value; }
    }

    public string LocalizationKey
    {
        get { return localizationKey; }
        set { localizationKey = value; }
    }

    public Texture Icon
    {
        get { return icon; }
        set { icon = value; }
    }

    public Sprite IconSprite
    {
        get { return iconSprite; }
        set { iconSprite = value; }
    }

    public bool CustomVisualisationFormat
    {
		get { return customVisualisationFormat; }
        set { customVisualisationFormat = value; }
    }

    public BaseParameter.VisializeFormat VizualizationFormat
    {
        get { return vizualizationFormat; }
        set { vizualizationFormat = value; }
    }

    public int FloatPrecision
    { 
        get { return floatPrecision; }
        set { floatPrecision = value; }
    }

    /// <summary>
    /// Builds a standard numeric format string, e.g. FloatPrecision 2 gives "F2", which turns 1.5
    /// into "1.50".
    /// </summary>
    public string FloatPrecisionString
    {
        get { return string.Format("F{0}", FloatPrecision); }
    }

    public float CurrentValue
    {
        get
        {
            return currentValue;
        }
        set
        {
			// The text is rebuilt only on a real change, so assigning the same value leaves
			// StringValue, and any text from SetStringValue, as it is.
			if (currentValue != value) 
			{
				currentValue = value;
				ChageValueToString();
			}
        }
    }

    public string StringValue
    {
        get { return stringValue; }
    }

    public bool ShowInEditor { get; set; }

    public bool HaveAdditionalText { get; set; }

    public string AdditionalText { get; set; }

    /// <summary>
    /// Hides relation modifiers while the selected player is the local player; every other mapping
    /// is shown.
    /// </summary>
    public bool ShouldBeenShow()
    {
        var globalManager = GlobalManager.Instance;
        if((Owner.PropertyMapping == ParameterProvider.ParameterMappingType.PLAYER_RELATION) && (globalManager.PlayerInfo.SelectedPlayer == globalManager.Player))
        {
            return false;
        }
        return true;
    }

	public virtual bool HandleIconBarModificator(UiIconBarModificator iconMod)
	{
		// A zero value writes nothing and returns false, so the caller can tell whether the bar
		// was filled.
		if (CurrentValue != 0 && ShouldBeenShow())
		{
			iconMod.icon.sprite = IconSprite;
			iconMod.Clear();
			if(!HaveAdditionalText)
			{
				iconMod.AddLine(InterialName, StringValue);
			}else
			{
				// On desktop the extra text is appended to the value on one line; on mobile it
				// goes into ValueForMobile instead.
				if(!GlobalManager.Instance.IsRunningOnMobile()){
					iconMod.AddLine(InterialName, string.Format("{0}{1}", StringValue, AdditionalText));
				}else
				{
					iconMod.AddLine(InterialName, StringValue);
					iconMod.ValueForMobile = AdditionalText;
				}
			}
			return true;
		}
		return false;
	}
    /// <summary>
    /// Picks the format and precision, adds a sign, then formats the value, e.g. AsPercent with F1
    /// turns 0.15 into "+15.0%", and AsIs with F0 turns -3 into "-3".
    /// </summary>
    private void ChageValueToString()
    {
		var initalFormat = BaseParameter.VisializeFormat.AsIs;
		string currentPrecision = string.Empty;
		string plusSign = string.Empty;
		if (CustomVisualisationFormat) 
		{
			initalFormat = VizualizationFormat;
			currentPrecision = FloatPrecisionString;
		} 
		else 
		{
			initalFormat = Owner.VisualizationFormat;
			currentPrecision = Owner.FloatPrecisionString;
		}

		// Zero also gets "+"; negatives need no prefix because ToString already writes the minus.
		if (CurrentValue >= 0) 
		{
			plusSign = "+";
		}

		if (initalFormat == BaseParameter.VisializeFormat.AsPercent) 
		{
			stringValue = string.Format ("{0}{1}%", plusSign, (currentValue * 100).ToString (currentPrecision));
		} 
		else if (initalFormat == BaseParameter.VisializeFormat.AsMultiplayer) 
		{
			// Multiplier text never carries the plus sign, e.g. 1.5 with F2 gives "x1.50".
			stringValue = string.Format ("x{0}", currentValue.ToString (currentPrecision));
		} 
		else 
		{
			stringValue = string.Format ("{0}{1}", plusSign, currentValue.ToString (currentPrecision));
		}

    }

    /// <summary>
    /// The text set here lasts only until CurrentValue next changes.
    /// </summary>
    public void SetStringValue(string text)
    {
        stringValue = text;
    }

	public override string ToString ()
	{
		return string.Format ("{0} {1}", InterialName, CurrentValue.ToString());
	}
}
