using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One category list of the legacy projects menu.
/// </summary>
public class ProgramList : MonoBehaviour
{
	/// <summary>
	/// Height of the title row and of each project row.
	/// </summary>
	public float rowHeight = 30f;

	private List<ProjectDefinition> definitions = new List<ProjectDefinition>();

	public ProjectsMenu ProgramMenu { get; set; }

	/// <summary>
	/// The projects listed, in tree order.
	/// </summary>
	public List<ProjectDefinition> Definitions
	{
		get { return definitions; }
	}

	public void OnStart()
	{
		definitions.Clear();
	}

	/// <summary>
	/// The title row and one row per project.
	/// </summary>
	public float GetHeight()
	{
		return (definitions.Count + 1) * rowHeight;
	}
}
