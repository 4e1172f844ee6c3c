/*
 * Wraps one float as a game parameter. Its setter clamps the value to optional minimum and maximum
 * bounds, recalculates modifiers, rebuilds the display string and then calls an overridable change
 * hook. Effects, deserialization and binary loading all write through that setter. Persistence
 * writes the base fields before the float, and operators plus an implicit conversion let the
 * parameter be used as a float.
 */
using System;
using System.Runtime.Serialization;

public class FloatParameter : BaseParameter
{
	private const string PARAMETER_VALUE = "PARAMETER_VALUE";

	[UnityEngine.SerializeField]
	protected float currentValue;

	public virtual float ParameterValue
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
			// The minimum is applied before the maximum, so if MinValue exceeds MaxValue with both
			// enabled the maximum wins; e.g. min 5 and max 3 turn an input of 1 into 5, then into
			// 3.
			if (UseMinValue && currentValue < MinValue)
			{
				currentValue = MinValue;
			}
			if (UseMaxValue && currentValue > MaxValue)
			{
				currentValue = MaxValue;
			}
			// Modifiers are recalculated before the string is built, and the change hook runs
			// last, once the value and the text are both current.
			CalculateModificators();
			SetStringValue();
			ParameterValueChanged();
		}
	}

	public FloatParameter(ParameterProvider.ParameterMappingType mapping, GlobalPlayer owner)
		: base(mapping, owner)
	{
		base.ParameterValueType = ValueType.FLOAT;
	}

	public FloatParameter(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		// The key must match the one written in GetObjectData; loading through the setter
		// re-applies the bounds.
		ParameterValue = info.GetSingle("PARAMETER_VALUE");
	}

	public FloatParameter()
	{
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("PARAMETER_VALUE", ParameterValue);
	}

	internal override void LoadObject(System.IO.BinaryReader reader)
	{
		base.LoadObject(reader);
		// Reads must mirror SaveObject's order: base fields first, then this float.
		ParameterValue = reader.ReadSingle();
	}

	internal override void SaveObject(System.IO.BinaryWriter writer)
	{
		base.SaveObject(writer);
		writer.Write(ParameterValue);
	}

	protected virtual void ParameterValueChanged()
	{
	}

	protected void SetStringValue()
	{
		if (VisualizationFormat == VisializeFormat.AsPercent)
		{
			// Percent display scales by 100, so 0.25 is formatted as 25 using FloatPrecisionString
			// and followed by a percent sign.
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

	public override void ApplyEffect(EffectValue effect, float value, int elementType)
	{
		switch (effect.CalculationType)
		{
		case EffectValue.CalculationMethod.Add:
			// Compound assignment reads the getter and writes once through the setter, so the
			// result is clamped; e.g. 8 plus 5 with MaxValue 10 enabled stores 10.
			ParameterValue += value;
			break;
		case EffectValue.CalculationMethod.Multiply:
			ParameterValue *= value;
			break;
		case EffectValue.CalculationMethod.Set:
			ParameterValue = value;
			break;
		}
	}

	public void SetStartValue(float startValue)
	{
		// Stores the raw start value with no bounds, recalculation, string update or change hook.
		currentValue = startValue;
	}

	public override object GetValue(int parameterMapping)
	{
		return ParameterValue;
	}

	/// <summary>
	/// Arithmetic operators return plain floats, not new parameters, and read each operand's
	/// ParameterValue, so a null parameter operand throws NullReferenceException.
	/// </summary>
	public static float operator +(FloatParameter thisParameter, FloatParameter otherParameter)
	{
		return thisParameter.ParameterValue + otherParameter.ParameterValue;
	}

	public static float operator +(FloatParameter thisParameter, float floatValue)
	{
		return thisParameter.ParameterValue + floatValue;
	}

	public static float operator +(float floatValue, FloatParameter thisParameter)
	{
		return thisParameter.ParameterValue + floatValue;
	}

	public static float operator -(FloatParameter thisParameter, FloatParameter otherParameter)
	{
		return thisParameter.ParameterValue - otherParameter.ParameterValue;
	}

	public static float operator -(FloatParameter thisParameter, float floatValue)
	{
		return thisParameter.ParameterValue - floatValue;
	}

	public static float operator -(float floatValue, FloatParameter thisParameter)
	{
		return floatValue - thisParameter.ParameterValue;
	}

	public static bool operator >(FloatParameter thisParameter, float floatValue)
	{
		return thisParameter.ParameterValue > floatValue;
	}

	public static bool operator >(float floatValue, FloatParameter thisParameter)
	{
		return floatValue > thisParameter.ParameterValue;
	}

	public static bool operator >=(FloatParameter thisParameter, float floatValue)
	{
		return thisParameter.ParameterValue >= floatValue;
	}

	public static bool operator >=(float floatValue, FloatParameter thisParameter)
	{
		return floatValue >= thisParameter.ParameterValue;
	}

	public static bool operator <(FloatParameter thisParameter, float floatValue)
	{
		return thisParameter.ParameterValue < floatValue;
	}

	public static bool operator <(float floatValue, FloatParameter thisParameter)
	{
		return floatValue < thisParameter.ParameterValue;
	}

	public static bool operator <=(FloatParameter thisParameter, float floatValue)
	{
		return thisParameter.ParameterValue <= floatValue;
	}

	public static bool operator <=(float floatValue, FloatParameter thisParameter)
	{
		return floatValue <= thisParameter.ParameterValue;
	}

	/// <summary>
	/// Lets a FloatParameter be passed wherever a float is expected; converting null throws
	/// NullReferenceException.
	/// </summary>
	public static implicit operator float(FloatParameter thisParameter)
	{
		return thisParameter.ParameterValue;
	}
}
