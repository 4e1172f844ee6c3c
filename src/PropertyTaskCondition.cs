/*
 * Extends the condition for tasks by choosing which player is checked: the task receiver or the
 * selected target player. For the receiver, the target can first be replaced from context: a field
 * copied from the target player's parameter, or the target player's country id or province id
 * written into `StringValue`. These replacements overwrite the instance's own fields, so later
 * checks see them. The copy constructor and the `CopyValues` override carry the four task settings
 * along with the base fields.
 */
using System;
using UnityEngine;

[Serializable]
public class PropertyTaskCondition : PropertyCondition
{
	/// <summary>
	/// `FROM_EDITOR` keeps the configured values. The other three values rewrite them from the
	/// target player or province before a check.
	/// </summary>
	public enum TargetValueType
	{
		FROM_EDITOR,
		FROM_TARGET_PLAYER,
		PLAYER_ID_REPLACE_STRING,
		PROVINCE_ID_REPLACE_STRING
	}

	public enum WhoToCheck
	{
		TASK_RECEIVER,
		SELECTED_PLAYER
	}

	[SerializeField]
	private TargetValueType targetValue;

	[SerializeField]
	private ParameterProvider.ParameterMappingType targetPlayerParameterMapping;

	[SerializeField]
	private WhoToCheck playerTypeToCheck;

	[SerializeField]
	private string targetPlayerFieldToCheck = "ParameterValue";

	public ParameterProvider.ParameterMappingType TargetPlayerParameterMapping
	{
		get
		{
			return targetPlayerParameterMapping;
		}
		set
		{
			targetPlayerParameterMapping = value;
		}
	}

	public string TargetPlayerFieldToCheck
	{
		get
		{
			return targetPlayerFieldToCheck;
		}
		set
		{
			targetPlayerFieldToCheck = value;
		}
	}

	public TargetValueType TargetValue
	{
		get
		{
			return targetValue;
		}
		set
		{
			targetValue = value;
		}
	}

	public WhoToCheck PlayerTypeToCheck
	{
		get
		{
			return playerTypeToCheck;
		}
		set
		{
			playerTypeToCheck = value;
		}
	}

	public PropertyTaskCondition()
	{
	}

	/// <summary>
	/// Copies the same fields as the base `CopyValues`, plus the four task settings.
	/// </summary>
	public PropertyTaskCondition(PropertyTaskCondition source)
		: this()
	{
		PlayerTypeToCheck = source.PlayerTypeToCheck;
		TargetPlayerFieldToCheck = source.TargetPlayerFieldToCheck;
		TargetPlayerParameterMapping = source.TargetPlayerParameterMapping;
		TargetValue = source.TargetValue;
		BoolValue = source.BoolValue;
		CompareType = source.CompareType;
		ConditionConjunction = source.ConditionConjunction;
		FieldToCheck = source.FieldToCheck;
		FloatValue = source.FloatValue;
		ParameterMapping = source.ParameterMapping;
		RelativeCompareValue = source.RelativeCompareValue;
		RelativeValue = source.RelativeValue;
		StringValue = source.StringValue;
		SecondStringValue = source.SecondStringValue;
		TakeRelativeValue = source.TakeRelativeValue;
		ValueTypeCode = source.ValueTypeCode;
		TargetOrganizationId = source.TargetOrganizationId;
	}

	/// <summary>
	/// Example: `PROVINCE_ID_REPLACE_STRING` with a province "P1" sets `StringValue` to "P1" and
	/// checks `player`. A null province returns false at once, while a null target player leaves
	/// the editor value in place. `SELECTED_PLAYER` checks `targetPlayer` unchanged, and a null one
	/// yields false.
	/// </summary>
	public bool CheckCondition(GlobalPlayer player, GlobalPlayer targetPlayer, PlayerProvince targetProvince)
	{
		GlobalPlayer player2 = null;
		if (PlayerTypeToCheck == WhoToCheck.TASK_RECEIVER)
		{
			if (TargetValue != TargetValueType.FROM_EDITOR)
			{
				switch (TargetValue)
				{
				case TargetValueType.FROM_TARGET_PLAYER:
					if (targetPlayer != null)
					{
						SetValueFromTargetPlayer(targetPlayer);
					}
					break;
				case TargetValueType.PLAYER_ID_REPLACE_STRING:
					if (targetPlayer != null)
					{
						SetTargetPlayerIdAsValue(targetPlayer);
					}
					break;
				case TargetValueType.PROVINCE_ID_REPLACE_STRING:
					if (targetProvince == null)
					{
						return false;
					}
					SetTargetProvinceIdAsValue(targetProvince);
					break;
				}
			}
			player2 = player;
		}
		else
		{
			player2 = targetPlayer;
		}
		return CheckCondition(player2);
	}

	/// <summary>
	/// Applies the same replacements outside a check, and only when the receiver is checked and a
	/// province is given.
	/// </summary>
	public void SetTargetValues(GlobalPlayer targetPlayer, PlayerProvince targetProvince)
	{
		if (PlayerTypeToCheck != WhoToCheck.TASK_RECEIVER || targetProvince == null)
		{
			return;
		}
		switch (TargetValue)
		{
		case TargetValueType.FROM_TARGET_PLAYER:
			SetValueFromTargetPlayer(targetPlayer);
			break;
		case TargetValueType.PLAYER_ID_REPLACE_STRING:
			SetTargetPlayerIdAsValue(targetPlayer);
			break;
		case TargetValueType.PROVINCE_ID_REPLACE_STRING:
			if (targetProvince != null)
			{
				SetTargetProvinceIdAsValue(targetProvince);
			}
			break;
		}
	}

	/// <summary>
	/// An int field is stored as float in `FloatValue`. Other types, or a missing parameter, change
	/// nothing.
	/// </summary>
	private void SetValueFromTargetPlayer(GlobalPlayer targetPlayer)
	{
		BaseParameter parameter = targetPlayer.GetParameter(TargetPlayerParameterMapping);
		if (parameter == null)
		{
			return;
		}
		object value = parameter.GetValue(TargetPlayerFieldToCheck);
		if (value is float)
		{
			FloatValue = (float)value;
			ValueTypeCode = TypeCode.Single;
		}
		else if (value is int)
		{
			FloatValue = (int)value;
			ValueTypeCode = TypeCode.Single;
		}
		else if (value is bool)
		{
			BoolValue = (bool)value;
			ValueTypeCode = TypeCode.Boolean;
		}
		else if (value is string)
		{
			StringValue = (string)value;
			ValueTypeCode = TypeCode.String;
		}
	}

	private void SetTargetProvinceIdAsValue(PlayerProvince targetProvince)
	{
		if (targetProvince == null)
		{
			StringValue = string.Empty;
		}
		else
		{
			StringValue = targetProvince.Prov.id;
		}
	}

	private void SetTargetPlayerIdAsValue(GlobalPlayer targetPlayer)
	{
		string id = targetPlayer.Country.id;
		StringValue = id;
	}

	/// <summary>
	/// `GetCopy` reaches this through the virtual call; `source` is cast to `PropertyTaskCondition`
	/// to copy the task settings.
	/// </summary>
	public override void CopyValues<T>(T source)
	{
		base.CopyValues(source);
		CopyValues((PropertyTaskCondition)(object)source);
	}

	private void CopyValues(PropertyTaskCondition source)
	{
		PlayerTypeToCheck = source.PlayerTypeToCheck;
		TargetPlayerFieldToCheck = source.TargetPlayerFieldToCheck;
		TargetPlayerParameterMapping = source.TargetPlayerParameterMapping;
		TargetValue = source.TargetValue;
	}
}
