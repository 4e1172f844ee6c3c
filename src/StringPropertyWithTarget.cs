/*
 * Adds a string value to `PropertyWithTarget`, returned trimmed. Its static `Type` and
 * `EmptyInstance` hide the base class's fields of the same names.
 */
using System;
using UnityEngine;

[Serializable]
public class StringPropertyWithTarget : PropertyWithTarget
{
	public static readonly Type Type = typeof(StringPropertyWithTarget);

	public static readonly StringPropertyWithTarget EmptyInstance = new StringPropertyWithTarget();

	[SerializeField]
	private string currentValue;

	public string Value
	{
		get
		{
			// A null value is returned as null without trimming.
			return currentValue == null ? null : currentValue.Trim();
		}
		set
		{
			currentValue = value;
		}
	}
}
