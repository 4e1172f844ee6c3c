/*
 * Defines value-with-target holders for floats and ints, each with its own Type handle and a
 * shared empty instance; subclasses add a secondary id string. The file also declares three marker
 * attributes that have no members.
 */
using System;

[Serializable]
public class FloatPropertyWithTarget : PropertyWithTarget
{
	/// <summary>
	/// The subclasses declare members with these same names, so which Type or EmptyInstance is read
	/// depends on the class named in the access.
	/// </summary>
	public static readonly Type Type = typeof(FloatPropertyWithTarget);

	/// <summary>
	/// A single object shared by every reader of this field, so a Value written through it is seen
	/// by all of them.
	/// </summary>
	public static readonly FloatPropertyWithTarget EmptyInstance = new FloatPropertyWithTarget();

	[UnityEngine.SerializeField]
	private float currentValue;

	public float Value
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
		}
	}
}
public class FloatPropertyWithDoubleTarget : FloatPropertyWithTarget
{
	public static readonly Type Type = typeof(FloatPropertyWithDoubleTarget);

	public static readonly FloatPropertyWithDoubleTarget EmptyInstance = new FloatPropertyWithDoubleTarget();

	[UnityEngine.SerializeField]
	private string secondaryId;

	public string SecondaryId
	{
		get
		{
			return secondaryId;
		}
		set
		{
			secondaryId = value;
		}
	}
}
[Serializable]
public class IntPropertyWithTarget : PropertyWithTarget
{
	public static readonly Type Type = typeof(IntPropertyWithTarget);

	public static readonly IntPropertyWithTarget EmptyInstance = new IntPropertyWithTarget();

	[UnityEngine.SerializeField]
	private int currentValue;

	public int Value
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
		}
	}
}
public class IntPropertyWithDoubleTarget : IntPropertyWithTarget
{
	public static readonly Type Type = typeof(IntPropertyWithDoubleTarget);

	public static readonly IntPropertyWithDoubleTarget EmptyInstance = new IntPropertyWithDoubleTarget();

	[UnityEngine.SerializeField]
	private string secondaryId;

	public string SecondaryId
	{
		get
		{
			return secondaryId;
		}
		set
		{
			secondaryId = value;
		}
	}
}
/// <summary>
/// These marker attributes carry no data; code can only test whether one is present on a target.
/// </summary>
public class EffectForProvince : Attribute
{
}
[AttributeUsage(AttributeTargets.All)]
public class NeutralizeParameter : Attribute
{
}
public class BoolWithDoubleTargetAttribute : Attribute
{
}
