/*
 * Integer counterpart of the float parameter. The setter clamps the value into 0 to
 * MAX_STUFF_VALUE and then into the optional bounds. It rebuilds the display string only when the
 * incoming value differs from the stored one, and then recalculates modifiers. Effects go through
 * the setter after truncating their float argument. Values persist through SerializationInfo or a
 * binary stream with the base fields first, and operators and an implicit conversion let the
 * parameter be used as an int.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class IntParameter : BaseParameter
{
	private const string PARAMETER_VALUE = "PARAMETER_VALUE";

	/// <summary>
	/// Hard upper limit for values set through ParameterValue or SetStartValue; both also clamp at
	/// 0, so negative values are never stored that way.
	/// </summary>
	public const int MAX_STUFF_VALUE = 1000000000;

	[SerializeField]
	protected int currentValue;

	public IntParameter()
	{
	}

	public IntParameter(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		ParameterValue = (int)info.GetValue("PARAMETER_VALUE", typeof(int));
	}

	public IntParameter(ParameterProvider.ParameterMappingType mapping, GlobalPlayer owner)
		: base(mapping, owner)
	{
		base.ParameterValueType = ValueType.INTEGER;
	}

	public virtual int ParameterValue
	{
		get
		{
			return currentValue;
		}
		set
		{
			// Compared against the raw input before clamping. Storing 5 over a stored 5 skips the
			// string rebuild, while an input of -3 over a stored 0 counts as a change even though
			// 0 is stored again.
			bool changed = value != currentValue;
			currentValue = Mathf.Clamp(value, 0, MAX_STUFF_VALUE);
			// MinValue and MaxValue are truncated to int; with UseMaxValue and MaxValue 10.7, an
			// input of 15 is stored as 10.
			if (UseMinValue && currentValue < (int)MinValue)
			{
				currentValue = (int)MinValue;
			}
			if (UseMaxValue && currentValue > (int)MaxValue)
			{
				currentValue = (int)MaxValue;
			}
			// The string is rebuilt from the stored new value.
			if (changed)
			{
				SetStringValue();
			}
			CalculateModificators();
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("PARAMETER_VALUE", ParameterValue);
	}

	public void SetStartValue(int startValue)
	{
		// Clamps only to 0..MAX_STUFF_VALUE and writes the field directly, leaving the optional
		// bounds, the string and the modifiers untouched.
		startValue = Mathf.Clamp(startValue, 0, MAX_STUFF_VALUE);
		currentValue = startValue;
	}

	public override void ApplyEffect(EffectValue effect, float value, int elementType)
	{
		// The float argument is truncated toward zero first, so Multiply by 1.5 acts as
		// multiplying by 1, and Multiply by 0.5 stores 0, or MinValue when that bound is enabled.
		int intValue = (int)value;
		switch (effect.CalculationType)
		{
		case EffectValue.CalculationMethod.Add:
			ParameterValue += intValue;
			break;
		case EffectValue.CalculationMethod.Multiply:
			ParameterValue *= intValue;
			break;
		case EffectValue.CalculationMethod.Set:
			ParameterValue = intValue;
			break;
		}
	}

	public override object GetValue(int valueMapping)
	{
		return ParameterValue;
	}

	protected void SetStringValue()
	{
		if (VisualizationFormat == VisializeFormat.AsPercent)
		{
			// The int is multiplied by 100f, so 3 is shown as 300 followed by a percent sign.
			stringValue = string.Format("{0}%", (ParameterValue * 100f).ToString(FloatPrecisionString));
		}
		else if (VisualizationFormat == VisializeFormat.AsMultiplayer)
		{
			stringValue = string.Format("x{0}", ParameterValue.ToString(FloatPrecisionString));
		}
		else
		{
			stringValue = ParameterValue.ToString(FloatPrecisionString);
		}
	}

	internal override void SaveObject(BinaryWriter writer)
	{
		base.SaveObject(writer);
		writer.Write(ParameterValue);
	}

	internal override void LoadObject(BinaryReader reader)
	{
		base.LoadObject(reader);
		// Must read in the order SaveObject writes, base fields and then one Int32; the setter
		// re-applies clamping on load.
		ParameterValue = reader.ReadInt32();
	}

	/// <summary>
	/// Operators yield plain ints from each operand's ParameterValue; a null parameter operand
	/// throws NullReferenceException.
	/// </summary>
	public static int operator +(IntParameter thisParameter, IntParameter otherParameter)
	{
		return thisParameter.ParameterValue + otherParameter.ParameterValue;
	}

	public static int operator +(IntParameter thisParameter, int intValue)
	{
		return thisParameter.ParameterValue + intValue;
	}

	public static int operator +(int intValue, IntParameter thisParameter)
	{
		return thisParameter.ParameterValue + intValue;
	}

	public static int operator -(IntParameter thisParameter, IntParameter otherParameter)
	{
		return thisParameter.ParameterValue - otherParameter.ParameterValue;
	}

	public static int operator -(IntParameter thisParameter, int intValue)
	{
		return thisParameter.ParameterValue - intValue;
	}

	public static int operator -(int intValue, IntParameter thisParameter)
	{
		return intValue - thisParameter.ParameterValue;
	}

	public static bool operator >(IntParameter thisParameter, int intValue)
	{
		return thisParameter.ParameterValue > intValue;
	}

	public static bool operator >(int intValue, IntParameter thisParameter)
	{
		return intValue > thisParameter.ParameterValue;
	}

	public static bool operator >=(IntParameter thisParameter, int intValue)
	{
		return thisParameter.ParameterValue >= intValue;
	}

	public static bool operator >=(int intValue, IntParameter thisParameter)
	{
		return intValue >= thisParameter.ParameterValue;
	}

	public static bool operator <(IntParameter thisParameter, int intValue)
	{
		return thisParameter.ParameterValue < intValue;
	}

	public static bool operator <(int intValue, IntParameter thisParameter)
	{
		return intValue < thisParameter.ParameterValue;
	}

	public static bool operator <=(IntParameter thisParameter, int intValue)
	{
		return thisParameter.ParameterValue <= intValue;
	}

	public static bool operator <=(int intValue, IntParameter thisParameter)
	{
		return intValue <= thisParameter.ParameterValue;
	}

	public static implicit operator int(IntParameter thisParameter)
	{
		return thisParameter.ParameterValue;
	}
}
