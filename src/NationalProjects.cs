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

	/// <summary>
	/// Lists the category's project trees, each project after its parent.
	/// </summary>
	public void LoadToGUIList(ProgramList list)
	{
		for (int i = 0; i < definitions.Count; i++)
		{
			AddTree(definitions[i], list);
		}
	}

	private void AddTree(ProjectDefinition definition, ProgramList list)
	{
		list.Definitions.Add(definition);
		for (int i = 0; i < definition.list.Count; i++)
		{
			AddTree(definition.list[i], list);
		}
	}
}
