/*
 * Serializable pair of a target id and an ending flag, with shared static empty instance and type.
 * `TargetId` returns the stored id with surrounding whitespace trimmed.
 */
using System;
using UnityEngine;

[Serializable]
public class PropertyWithTarget
{
	public static readonly PropertyWithTarget EmptyInstance = new PropertyWithTarget();

	public static readonly Type Type = typeof(PropertyWithTarget);

	[SerializeField]
	private string targetId;

	[SerializeField]
	private bool isEnding;

	public string TargetId
	{
		get
		{
			return targetId.Trim();
		}
		set
		{
			targetId = value;
		}
	}

	public bool IsEnding
	{
		get
		{
			return isEnding;
		}
		set
		{
			isEnding = value;
		}
	}
}
