using System;

/// <summary>
/// Marks a parameter method as a condition (or, with IsEffect, an effect) that the editors can
/// list, and says which inputs its description shows.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class ConditionDescription : Attribute
{
	public ConditionDescription(bool negatedDesc, bool showRelationDrop, bool showValueDrop, bool showBoolDrop)
	{
		NegatedDesc = negatedDesc;
		ShowRelationDrop = showRelationDrop;
		ShowValueDrop = showValueDrop;
		ShowBoolDrop = showBoolDrop;
	}

	public bool NegatedDesc { get; private set; }

	public bool ShowRelationDrop { get; private set; }

	public bool ShowValueDrop { get; private set; }

	public bool ShowBoolDrop { get; private set; }

	public bool IsEffect { get; set; }
}
