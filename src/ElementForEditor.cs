using System;

/// <summary>
/// Base of the data elements set up in the editor and linked to each other by id.
/// </summary>
[Serializable]
public class ElementForEditor
{
	public string id = string.Empty;

	/// <summary>
	/// Resolves the ids this element refers to; elements without links keep this empty hook.
	/// </summary>
	public virtual void Setup(WorldDataProvider dataProvider)
	{
	}

	/// <summary>
	/// Reports a wrongly set up element; the base checks nothing.
	/// </summary>
	public virtual void CheckIfIsSetupCorect()
	{
	}
}
