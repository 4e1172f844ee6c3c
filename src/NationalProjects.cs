using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One category of national projects: the root definitions of its project trees.
/// </summary>
[Serializable]
public class NationalProjects : ScriptableObject
{
	public string descriptionTextKey = string.Empty;
	public List<ProjectDefinition> definitions = new List<ProjectDefinition>();

	public void LoadToGUIList(ProgramList list)
	{
		throw new NotImplementedException();
	}
}
