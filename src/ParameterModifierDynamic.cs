/*
 * Wraps one timed effect applied to a parameter and presents it in a UiIconBarModificator. The
 * value lives in the wrapped EffectValue, so reading or writing CurrentValue changes the effect
 * itself. The display settings come from the owner parameter's element visualisation for the
 * modified parameter, and the remaining-days label is localized when the object is built.
 * SetNeutralizeTime must run before ApplyNeutralizeStep, which moves the value toward zero by one
 * step per call. FillIconBarModificator asks the owner parameter whether to show the effect, then
 * builds the line, adding extra text for some mappings and effect ids.
 */
using UnityEngine;
using System;

public class ParameterModifierDynamic
{
	/// <summary>
	/// Excluded from serialization, like the other object references here, so they must be set
	/// again after loading.
	/// </summary>
	[NonSerialized]
	private BaseParameter baseParameterOwner;

	[NonSerialized]
	private GlobalPlayer owner;

	private string targetId;

	[NonSerialized]
	private GlobalPlayer otherPlayer;

	/// <summary>
	/// It is target province in terms of targeting province, 
	/// not in the terms whether the modifier is applied for player or for a single province.
	/// </summary>
	[NonSerialized]
	private PlayerProvince targetProvince;
	[NonSerialized]
	private EffectValue currEffect;
	/// <summary>
	/// Filled only by SetNeutralizeTime, and zero before it, so ApplyNeutralizeStep would not
	/// change the value.
	/// </summary>
	private float neutralizeStep;

	/// <summary>
	/// Create a type variable. This is the "wrong" way.
	/// The right way is to use MethodInfo, to run the methods, which will be updating the state of the owner.
	/// </summary>
	[SerializeField]
	protected string modifierId;
	protected bool isOposideCopy;
	private string effectName;
	private Texture effectIcon;
	private Sprite effectSprite; 

	[SerializeField]
	protected BaseParameter.VisializeFormat visualizationFormat;

	protected int floatPrecision;

	protected string stringValue;

	/// <summary>
	/// Maybe it will be better to move this field to the base parameter
	/// </summary>
	private string dayLeftText;

	/// <summary>
	/// Display precision, format and icons are copied only when the owner parameter has a
	/// visualisation for the effect's ParameterToModify; otherwise they keep their defaults, e.g.
	/// precision 0, which gives "F0".
	/// </summary>
	public ParameterModifierDynamic(BaseParameter parameterOwner, EffectValue effectValue, GlobalPlayer other)
	{
		baseParameterOwner = parameterOwner;
		currEffect = effectValue;
		OtherPlayer = other;
		ModifierId = effectValue.ParameterToModify;
        Owner = this.BaseParameterOwner.Owner;
		BaseParameter.ElementsVisualisation elementVizualisation = parameterOwner.GetElementVisualisation(effectValue.ParameterToModify);
		if(elementVizualisation != null)
		{
			FloatPrecision = elementVizualisation.FloatPrecision;
			VisualizationFormat = elementVizualisation.VizualizationFormat;
			EffectIcon = elementVizualisation.Icon;
			EffectSprite = elementVizualisation.IconSprite;
		}

		// gameTime is static, so the first instance fetches the timer and every later one reuses
		// it.
		if(gameTime == null)
		{
			gameTime = GlobalManager.Instance.timer;
		}
		dayLeftText = LanguageManager.Instance.GetValue(GlobalManager.Instance.events.dayLeftForEffects);
	}

	public BaseParameter BaseParameterOwner
	{
		get { return baseParameterOwner; }
	}

	public ParameterModifierDynamic OppositeModifier { get; set; }

	public GlobalPlayer Owner
	{
		get { return owner; }
        set { owner = value; }
	}

	public string TargetId
	{
		get { return targetId; }
		set { targetId = value; }
	}

	public GlobalPlayer OtherPlayer
	{
		get { return otherPlayer; }
		set { otherPlayer = value; }
	}

	/// <summary>
	/// Returns -1 when there is no other player.
	/// </summary>
	public int OtherPlayerId
	{
		get 
		{
			if (otherPlayer != null)
				return otherPlayer.ID; 
			else
				return -1;
		}
	}
		
	public PlayerProvince TargetProvince
	{
		get { return targetProvince; }
		set { targetProvince = value; }
	}

	public EffectValue CurrEffect
	{
		get { return currEffect; }
		set { currEffect = value; }
	}

	public float NeutralizeStep
	{
		get { return neutralizeStep; }
	}

	/// <summary>
	/// Reads and writes straight through to CurrEffect, so a null effect makes both fail.
	/// </summary>
	public float CurrentValue
	{
		get { return CurrEffect.CurrentValue; }
		set {CurrEffect.CurrentValue = value; }
	}

	public string ModifierId
	{
		get { return modifierId; }
		set { modifierId = value; }
	}

	public bool IsOposideCopy
	{
		get { return isOposideCopy; }
		set { isOposideCopy = value; }
	}

	public string EffectName
	{
		get { return effectName; }
		set { effectName = value; }
	}

	public Texture EffectIcon
	{
		get { return effectIcon; }
		set { effectIcon = value; }
	}

	public Sprite EffectSprite
	{
		get { return effectSprite; }
		set { effectSprite = value; }
	}

	public int DayWhenEnd
	{
		get { return CurrEffect.DayWhenEnd; }
	}
    public Sprite OwnerFlag { get; set; }
	public BaseParameter.VisializeFormat VisualizationFormat
	{
		get { return visualizationFormat; }
		set { visualizationFormat = value; }
	}

	public int FloatPrecision
	{ 
		get { return floatPrecision; }
		set { floatPrecision = value; }
	}

	private static Timer gameTime = null;
	
	public bool IsEffectValuePositive { get; private set; }

	public string FloatPrecisionString
	{
		get { return string.Format("F{0}", FloatPrecision); }
	}

	/// <summary>
	/// Rebuilt on every read and stored in stringValue; zero and positive values get "+", e.g.
	/// AsPercent, precision 0 and 0.25 give "+25%", while AsMultiplayer gives "x" with no sign.
	/// </summary>
	public string StringValue
	{
		get
		{
			var plusSign = string.Empty;
					
			if (CurrentValue >= 0) 
			{
				plusSign = "+";
			}
					
			if (VisualizationFormat == BaseParameter.VisializeFormat.AsPercent) 
			{
				stringValue = string.Format ("{0}{1}%", plusSign, (CurrentValue * 100).ToString (FloatPrecisionString));
			} 
			else if (VisualizationFormat == BaseParameter.VisializeFormat.AsMultiplayer) 
			{
				stringValue = string.Format ("x{0}", CurrentValue.ToString (FloatPrecisionString));
			} 
			else 
			{
				stringValue = string.Format ("{0}{1}", plusSign, CurrentValue.ToString (FloatPrecisionString));
			}

			return stringValue;
		}
	}

    /// <summary>
    /// Splits the value evenly over duration steps and reverses its sign, e.g. value 10 and
    /// duration 5 give a step of -2, and value -3 and duration 2 give 1.5.
    /// </summary>
    public void SetNeutralizeTime(float value, int duration)
    {
        neutralizeStep = -1f * (value / duration);
        // Remembers which side of zero the effect started on, so ApplyNeutralizeStep knows where
        // to clamp.
        IsEffectValuePositive = value >= 0;
    }

    /// <summary>
    /// Moves the value one step toward zero and clamps it there, e.g. 10 with step -2 goes 8, 6, 4,
    /// 2, 0 and then stays at 0.
    /// </summary>
    public void ApplyNeutralizeStep()
    {
        CurrentValue += NeutralizeStep;
        if (IsEffectValuePositive)
        {
            CurrentValue = CurrentValue < 0 ? 0 : CurrentValue;
        }
        else
        {
            CurrentValue = CurrentValue > 0 ? 0 : CurrentValue;
        }
    }

	/// <summary>
	/// Returns whether the owner parameter allowed the effect to be shown; the icon is written only
	/// then.
	/// </summary>
	public bool FillIconBarModificator(UiIconBarModificator modificatorIcon, GlobalPlayer selectedPlayer, PlayerProvince selectedProvince)
	{
		bool shouldBeShowned = BaseParameterOwner.CanShowModificatorIcons(this, selectedPlayer, selectedProvince);
		if (shouldBeShowned) 
		{
			modificatorIcon.icon.sprite = this.EffectSprite;
			var effectHaveOwner = OwnerFlag != null;
			// SetActive is called only when the flag's visibility has to change.
			if (modificatorIcon.flagImage.gameObject.activeSelf != effectHaveOwner) 
			{
			    modificatorIcon.flagImage.gameObject.SetActive (effectHaveOwner);
			}

			if (effectHaveOwner) {
                modificatorIcon.flagImage.sprite = OwnerFlag;
			}
            
            // value is the bare number used for mobile; visibleValue starts as the same text and
            // later gains the day count and other suffixes.
            var line = EffectName;
            var value = this.StringValue;
            var visibleValue = value;
            
            if(CurrEffect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_ARMY_POWER)
            {
                // For these two army limit effects, the army power modifier text replaces the
                // number in both value and visibleValue, but only when that text is not null.
                if (CurrEffect.ParameterToModify == "ArmyLimitMod" || CurrEffect.ParameterToModify == "NgoArmyLimitMod")
                {
                    var modifierString = Owner.Army.ArmyPower.GetArmyPowerModifier(CurrEffect, false);
                    if (modifierString != null)
                    {
						visibleValue = modifierString;
                        value = visibleValue;
                    }
                }
            }
            // For these income effects the number moves into the line text, followed by the
            // localized members label, and the value column is cleared.
            if (CurrEffect.ParameterToModify == "MoneyIncomeModifier" || CurrEffect.ParameterToModify == "MoneyIncomeSpyModifier")
            {
				line +=  string.Format(" {0} {1}", visibleValue, LanguageManager.Instance.GetValue("FOR_MEMBERS") );
                visibleValue = string.Empty;
            }
            else if (CurrEffect.ParameterToModify == "NgoMoneyIncomeModifier")
            {
                var moneyFromOrganizations = Owner.Economy.StockExchange.GetMoneyFromOrganizations(CurrEffect.Value);
                // A result of zero or less gets "-" in front.
                var sign = moneyFromOrganizations > 0 ? "+" : "-";
                line += string.Format("{0}{1}", sign, moneyFromOrganizations);
                visibleValue = string.Empty;
            }

			// Days left are the end day minus the timer's current time, e.g. 12 - 10 gives " (2
			// …)" with the localized label, and nothing is added when the result is zero or less.
			var dayLeft = DayWhenEnd - gameTime.CurrTime;
			if (dayLeft > 0) 
			{
				visibleValue += string.Format (" ({0} {1})", dayLeft, dayLeftText);
			}

            if (CurrEffect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_MILITARISM)
            {
                visibleValue += AttackPerUnitValueHax();
            }

            if(CurrEffect.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_RELATION)
            {
                if(CurrEffect.ParameterToModify == "RelationModifierWithAll" || CurrEffect.ParameterToModify == "NgoRelationModifierWithAll" || CurrEffect.ParameterToModify == "RelationModifierWithAllToCountry")
                {
                    visibleValue += string.Format(" ({0})", Owner.Country.interialName);
                }
            }

			// Clear runs before AddLine so the bar shows only this effect's line.
			modificatorIcon.Clear ();
            modificatorIcon.AddLine(line, visibleValue);
            modificatorIcon.ValueForMobile = value;
		}
		return shouldBeShowned;
	}

    /// <summary>
    /// Adds the target unit's name in brackets only for the unit-versus-unit attack effect; the
    /// effect's StringValue is used as the unit lookup key, and an unknown unit adds nothing.
    /// </summary>
    private string AttackPerUnitValueHax()
    {
        if (CurrEffect.ParameterToModify == "UnitAttackModifierVsUnit")
        {
            var unit = GlobalManager.Instance.WorldData.GetUnit(CurrEffect.StringValue);
            if (unit != null)
            {
                return string.Format(" ({0})", unit.interialName);
            }
        }
        return string.Empty;
    }

	public override string ToString ()
	{
		return string.Format ("{0} {1} {2}", EffectName, CurrentValue, CurrEffect.ParameterToModify);
	}
}
