/*
 * Checks a player, or an organization's relations, against a configured target. `ParameterMapping`
 * picks a `BaseParameter` and `FieldToCheck` names what to read from it. If `GetValue` returns a
 * value, `CheckProperty` compares it by its runtime type; if it returns null, the field is treated
 * as a method name and `CheckMethod` invokes it by reflection. For relative checks,
 * `SetRelativeValue` must run first: it stores the player's current value times `RelativeValue` in
 * `RelativeCompareValue`, which numeric comparisons then use instead of `FloatValue`. `GetCopy`,
 * `CopyValues` and `CopyConditions` duplicate conditions, with subclasses adding their own fields
 * through the virtual `CopyValues`.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DLC.NGO;
using UnityEngine;

[Serializable]
public class PropertyCondition
{
	public enum OrganizationSelectionType
	{
		TargetId,
		RandomBasedOnState,
		AllBasedOnState
	}

	/// <summary>
	/// Bool and string comparisons only honour `EQUAL` and `NOT_EQUAL`; any other value makes them
	/// return false.
	/// </summary>
	public enum ComparisonType
	{
		EQUAL,
		NOT_EQUAL,
		GREATER,
		GREATER_OR_EQUAL,
		LESS,
		LESS_OR_EQUAL
	}

	public enum Conjunction
	{
		AND,
		OR
	}

	[SerializeField]
	private ParameterProvider.ParameterMappingType parameterMapping;

	/// <summary>
	/// Passed to `BaseParameter.GetValue`. When that yields null, the same string is looked up as a
	/// public method name on the parameter's runtime type.
	/// </summary>
	[SerializeField]
	private string fieldToCheck = "ParameterValue";

	[SerializeField]
	private ComparisonType compareType;

	/// <summary>
	/// When true, numeric comparisons use `relativeCompareValue` in place of `floatValue`; string
	/// and bool comparisons are unaffected.
	/// </summary>
	[SerializeField]
	private bool takeRelativeValue;

	[SerializeField]
	private float relativeValue;

	[SerializeField]
	private Conjunction conditionConjunction;

	[SerializeField]
	private float floatValue;

	[SerializeField]
	private string stringValue;

	/// <summary>
	/// Only sent to methods marked with `BoolWithDoubleTargetAttribute`, as their second argument.
	/// </summary>
	[SerializeField]
	private string secondStringValue;

	[SerializeField]
	private int stringValueMask;

	[SerializeField]
	private bool boolValue;

	/// <summary>
	/// With `ORGANIZATION_RELATIONS`, names the organization whose relations are checked. It is
	/// also the fourth argument for methods marked with `UseOrganizationIdAttribute`.
	/// </summary>
	[SerializeField]
	private string targetOrganizationId;

	/// <summary>
	/// Has no `SerializeField`, so Unity does not store it; it is filled at runtime by
	/// `SetRelativeValue` or copied between instances.
	/// </summary>
	private float relativeCompareValue;

	public ParameterProvider.ParameterMappingType ParameterMapping
	{
		get
		{
			return parameterMapping;
		}
		set
		{
			parameterMapping = value;
		}
	}

	public string FieldToCheck
	{
		get
		{
			return fieldToCheck;
		}
		set
		{
			fieldToCheck = value;
		}
	}

	public ComparisonType CompareType
	{
		get
		{
			return compareType;
		}
		set
		{
			compareType = value;
		}
	}

	public bool TakeRelativeValue
	{
		get
		{
			return takeRelativeValue;
		}
		set
		{
			takeRelativeValue = value;
		}
	}

	public float RelativeValue
	{
		get
		{
			return relativeValue;
		}
		set
		{
			relativeValue = value;
		}
	}

	public Conjunction ConditionConjunction
	{
		get
		{
			return conditionConjunction;
		}
		set
		{
			conditionConjunction = value;
		}
	}

	public float FloatValue
	{
		get
		{
			return floatValue;
		}
		set
		{
			floatValue = value;
		}
	}

	public string StringValue
	{
		get
		{
			return stringValue;
		}
		set
		{
			stringValue = value;
		}
	}

	public string SecondStringValue
	{
		get
		{
			return secondStringValue;
		}
		set
		{
			secondStringValue = value;
		}
	}

	public int StringValueMask
	{
		get
		{
			return stringValueMask;
		}
		set
		{
			stringValueMask = value;
		}
	}

	public bool BoolValue
	{
		get
		{
			return boolValue;
		}
		set
		{
			boolValue = value;
		}
	}

	public string TargetOrganizationId
	{
		get
		{
			return targetOrganizationId;
		}
		set
		{
			targetOrganizationId = value;
		}
	}

	public float RelativeCompareValue
	{
		get
		{
			return relativeCompareValue;
		}
		set
		{
			relativeCompareValue = value;
		}
	}

	/// <summary>
	/// Set by each check to the type that was compared. Int and enum properties are recorded as
	/// `Single` because they are compared as floats.
	/// </summary>
	public TypeCode ValueTypeCode { get; protected set; }

	public bool CheckCondition(GlobalPlayer player)
	{
		string targetId = string.Empty;
		return CheckCondition(player, out targetId);
	}

	/// <summary>
	/// `CopyValues` is virtual, so a subclass's override also copies that subclass's extra fields
	/// into the new instance.
	/// </summary>
	public T GetCopy<T>() where T : PropertyCondition, new()
	{
		T copy = new T();
		copy.CopyValues(this);
		return copy;
	}

	public virtual void CopyValues<T>(T source) where T : PropertyCondition, new()
	{
		ParameterMapping = source.ParameterMapping;
		FieldToCheck = source.FieldToCheck;
		CompareType = source.CompareType;
		TakeRelativeValue = source.TakeRelativeValue;
		RelativeValue = source.RelativeValue;
		ConditionConjunction = source.ConditionConjunction;
		FloatValue = source.FloatValue;
		StringValue = source.StringValue;
		SecondStringValue = source.SecondStringValue;
		BoolValue = source.BoolValue;
		TargetOrganizationId = source.TargetOrganizationId;
		RelativeCompareValue = source.RelativeCompareValue;
		ValueTypeCode = source.ValueTypeCode;
	}

	/// <summary>
	/// Property path example: an int value of 41 with `RelativeValue` 0.5 gives 20.5, which
	/// `RoundRelativeValue` raises to 21. The method path multiplies after the switch and is never
	/// rounded.
	/// </summary>
	public void SetRelativeValue(GlobalPlayer player)
	{
		BaseParameter playerParameter = player.GetParameter(parameterMapping);
		// With no parameter, the previous `RelativeCompareValue` is kept.
		if (playerParameter == null)
		{
			return;
		}
		object value = playerParameter.GetValue(FieldToCheck);
		if (value != null)
		{
			// A value that is neither float nor int leaves `RelativeCompareValue` as it was, but
			// it is still rounded.
			if (value is float)
			{
				RelativeCompareValue = (float)value * RelativeValue;
			}
			else if (value is int)
			{
				RelativeCompareValue = (int)value * RelativeValue;
			}
			RoundRelativeValue();
			return;
		}
		MethodInfo method = playerParameter.GetType().GetMethod(FieldToCheck);
		if (method != null)
		{
			// Methods used here receive the string, float and bool targets in that order.
			object[] parameters = new object[3] { StringValue, FloatValue, BoolValue };
			TypeCode typeCode = Type.GetTypeCode(method.ReturnType);
			object methodResult = method.Invoke(playerParameter, parameters);
			switch (typeCode)
			{
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
				RelativeCompareValue = (int)methodResult;
				break;
			case TypeCode.Single:
				RelativeCompareValue = (float)methodResult;
				break;
			default:
				// For other return types, -1 is then multiplied, so a `RelativeValue` of 2 gives
				// -2.
				RelativeCompareValue = -1f;
				break;
			}
			RelativeCompareValue *= RelativeValue;
		}
	}

	/// <summary>
	/// Looks up the element condition for `FieldToCheck` and passes its expected string object
	/// type, with `StringValue`, to `EffectValue.CheckType`. Without a parameter or element
	/// condition it does nothing.
	/// </summary>
	public void CheckIsSetupCorrectly(GlobalPlayer owner, string sourceType, string sourceID)
	{
		BaseParameter playerParameter = ParameterProvider.GetPlayerParameter(owner, ParameterMapping);
		if (playerParameter != null)
		{
			BaseParameter.ElementCondition elementCondition = playerParameter.GetElementCondition(FieldToCheck);
			if (elementCondition != null)
			{
				BaseParameter.TargetType stringObjectType = elementCondition.StringObjectType;
				EffectValue.CheckType(stringObjectType, sourceType, sourceID, StringValue);
			}
		}
	}

	/// <summary>
	/// `resultId` receives the matched string when a string comparison succeeds; otherwise it stays
	/// empty. A null player, a missing organization or a missing parameter all yield false.
	/// </summary>
	public bool CheckCondition(GlobalPlayer player, out string resultId)
	{
		resultId = string.Empty;
		if (player == null)
		{
			return false;
		}
		BaseParameter baseParameter;
		if (parameterMapping == ParameterProvider.ParameterMappingType.ORGANIZATION_RELATIONS)
		{
			// Fields containing "IsAny" need no specific organization and are read from the
			// mapping's description shell instead.
			bool isAnyField = fieldToCheck.Contains("IsAny");
			if (!isAnyField)
			{
				if (string.IsNullOrEmpty(TargetOrganizationId))
				{
					// Only logs; the lookup still runs with the empty id.
					Debug.LogError("Null in target organization ID");
				}
				Organization organization = NgoManager.Instance.GetOrganization(TargetOrganizationId);
				if (organization == null)
				{
					return false;
				}
				baseParameter = organization.organizationRelations;
			}
			else
			{
				baseParameter = ParameterProvider.GetParameterDescriptionShell(ParameterProvider.ParameterMappingType.ORGANIZATION_RELATIONS);
				if (baseParameter == null)
				{
					Debug.LogError("parametr nie ma definition shell'a!");
				}
			}
		}
		else
		{
			baseParameter = player.GetParameter(parameterMapping);
		}
		bool result = false;
		if (baseParameter != null)
		{
			object value = baseParameter.GetValue(FieldToCheck);
			if (value != null)
			{
				result = CheckProperty(baseParameter, out resultId);
			}
			else
			{
				result = CheckMethod(baseParameter, out resultId);
			}
		}
		return result;
	}

	/// <summary>
	/// Throws unless the mapping is `ORGANIZATION_RELATIONS`. It overwrites `TargetOrganizationId`
	/// with this organization's id, which persists on the instance and feeds `CheckMethod`'s fourth
	/// argument.
	/// </summary>
	public bool CheckCondition(Organization organization)
	{
		if (parameterMapping != ParameterProvider.ParameterMappingType.ORGANIZATION_RELATIONS)
		{
			throw new Exception("Parameter to check isn't set for Organization Relations");
		}
		TargetOrganizationId = organization.organizationId;
		string resultId;
		bool result = false;
		BaseParameter organizationRelations = organization.organizationRelations;
		if (organizationRelations != null)
		{
			object value = organizationRelations.GetValue(FieldToCheck);
			result = ((value == null) ? CheckMethod(organizationRelations, out resultId) : CheckProperty(organizationRelations, out resultId));
		}
		return result;
	}

	/// <summary>
	/// Rounds up, so 12.3 becomes 13, except for the listed mapping and field pairs, which keep
	/// fractions.
	/// </summary>
	private void RoundRelativeValue()
	{
		switch (ParameterMapping)
		{
		case ParameterProvider.ParameterMappingType.PLAYER_GDP:
			if (FieldToCheck == "GDPGrowMod" || FieldToCheck == "NgoGDPGrowMod")
			{
				return;
			}
			break;
		case ParameterProvider.ParameterMappingType.PLAYER_UNEMPLOYMENT:
			if (FieldToCheck == "UnemploymentGrow")
			{
				return;
			}
			break;
		case ParameterProvider.ParameterMappingType.PLAYER_ARMY_POWER:
			if (FieldToCheck == "ArmySizePerArmyLimit")
			{
				return;
			}
			break;
		case ParameterProvider.ParameterMappingType.PLAYER_UNHAPPY:
			if (FieldToCheck == "ParameterValue")
			{
				return;
			}
			break;
		}
		RelativeCompareValue = Mathf.Ceil(RelativeCompareValue);
	}

	/// <summary>
	/// Dispatches on the runtime type of the value. Example: an int value 7 with `FloatValue` 5 and
	/// `GREATER` gives true. A value of any other type leaves the result false.
	/// </summary>
	public bool CheckProperty(BaseParameter playerParameter, out string resultId, bool debug = false)
	{
		object value = playerParameter.GetValue(FieldToCheck);
		float target = FloatValue;
		bool result = false;
		resultId = string.Empty;
		if (TakeRelativeValue)
		{
			target = RelativeCompareValue;
		}
		if (value is string)
		{
			string text = (string)value;
			result = CompareValues(text, StringValue);
			if (result)
			{
				resultId = text;
			}
			ValueTypeCode = TypeCode.String;
		}
		else if (value is float)
		{
			result = CompareValues((float)value, target);
			ValueTypeCode = TypeCode.Single;
		}
		else if (value is int || value.GetType().IsEnum)
		{
			// Enums are unboxed as int and compared like ints.
			result = CompareValues((int)value, target);
			ValueTypeCode = TypeCode.Single;
		}
		else if (value is bool)
		{
			result = CompareValues((bool)value, BoolValue);
			ValueTypeCode = TypeCode.Boolean;
		}
		return result;
	}

	/// <summary>
	/// Preserves order, making one independent copy per element and skipping null copies.
	/// </summary>
	public static List<T> CopyConditions<T>(List<T> source) where T : PropertyCondition, new()
	{
		List<T> list = new List<T>();
		for (int i = 0; i < source.Count; i++)
		{
			T copy = source[i].GetCopy<T>();
			if (copy != null)
			{
				list.Add(copy);
			}
		}
		return list;
	}

	private bool CheckMethod(BaseParameter playerParameter, out string targetId)
	{
		bool result = false;
		targetId = string.Empty;
		MethodInfo method = playerParameter.GetType().GetMethod(FieldToCheck);
		if (method != null)
		{
			float target = FloatValue;
			if (TakeRelativeValue)
			{
				target = RelativeCompareValue;
			}
			object[] parameters = new object[3] { StringValue, FloatValue, BoolValue };
			// If both attributes are present, the later `BoolWithDoubleTargetAttribute` check
			// decides the arguments.
			if (method.GetCustomAttributes(typeof(UseOrganizationIdAttribute), true).Length > 0)
			{
				parameters = new object[4] { StringValue, FloatValue, BoolValue, targetOrganizationId };
			}
			if (method.GetCustomAttributes(typeof(BoolWithDoubleTargetAttribute), true).Length > 0)
			{
				parameters = new object[2] { StringValue, SecondStringValue };
			}
			TypeCode typeCode = Type.GetTypeCode(method.ReturnType);
			object methodResult = method.Invoke(playerParameter, parameters);
			ValueTypeCode = typeCode;
			switch (typeCode)
			{
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
				result = CompareValues(Convert.ToSingle(methodResult), target);
				break;
			case TypeCode.Boolean:
				// A bool result is used directly, ignoring `CompareType` and `BoolValue`. Return
				// types not listed in this switch give false.
				result = (bool)methodResult;
				break;
			case TypeCode.Single:
				result = CompareValues((float)methodResult, target);
				break;
			case TypeCode.String:
				result = CompareValues((string)methodResult, StringValue);
				if (result)
				{
					targetId = (string)methodResult;
				}
				break;
			}
		}
		return result;
	}

	private bool CompareValues(int firstValue, float secondValue)
	{
		return CompareValues((float)firstValue, secondValue);
	}

	/// <summary>
	/// `EQUAL` uses exact float equality, so 0.1 + 0.2 against 0.3 can fail.
	/// </summary>
	private bool CompareValues(float firstValue, float secondValue)
	{
		bool result = false;
		switch (CompareType)
		{
		case ComparisonType.EQUAL:
			result = firstValue == secondValue;
			break;
		case ComparisonType.NOT_EQUAL:
			result = firstValue != secondValue;
			break;
		case ComparisonType.GREATER:
			result = firstValue > secondValue;
			break;
		case ComparisonType.GREATER_OR_EQUAL:
			result = firstValue >= secondValue;
			break;
		case ComparisonType.LESS:
			result = firstValue < secondValue;
			break;
		case ComparisonType.LESS_OR_EQUAL:
			result = firstValue <= secondValue;
			break;
		}
		return result;
	}

	private bool CompareValues(bool firstValue, bool secondValue)
	{
		bool result = false;
		switch (CompareType)
		{
		case ComparisonType.EQUAL:
			result = firstValue == secondValue;
			break;
		case ComparisonType.NOT_EQUAL:
			result = firstValue != secondValue;
			break;
		}
		return result;
	}

	private bool CompareValues(string firstValue, string secondValue)
	{
		bool result = false;
		switch (CompareType)
		{
		case ComparisonType.EQUAL:
			// `string.Compare` here is case-sensitive and culture-sensitive.
			result = string.Compare(firstValue, secondValue) == 0;
			break;
		case ComparisonType.NOT_EQUAL:
			result = !(string.Compare(firstValue, secondValue) == 0);
			break;
		}
		return result;
	}
}
