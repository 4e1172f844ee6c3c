using System;
using UnityEngine;

[System.Serializable]
public class ParameterDefinition
{
}

/// <summary>
/// Holds only an id; the id is read and written as is, with no lookup behind it.
/// </summary>
public class ParameterMidificatorDefinition
{
	/// <summary>
	/// Saving a link to a definition by an id?
	/// It could be a problem when applying the changes, because then things could get mixed up.
	/// </summary>
	[SerializeField]
	private string id;	

	public string Id
	{
		get { return id; }
		set { id = value; }
	}

}
