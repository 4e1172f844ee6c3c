using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Content of one fullscreen project category; its project views are keyed by project name.
/// </summary>
public class UiProjectCategoryLoader : MonoBehaviour
{
	[SerializeField]
	private string categoryId = string.Empty;

	private Dictionary<string, UiProjectPosition> viewsDictionary = new Dictionary<string, UiProjectPosition>();

	public string CategoryId
	{
		get { return categoryId; }
		set { categoryId = value; }
	}

	public UiProjectCategoryToggle CategoryToggle { get; set; }

	public Dictionary<string, UiProjectPosition> ViewsDictionary
	{
		get { return viewsDictionary; }
	}

	/// <summary>
	/// Each project place of the category shows the player's project of its name; a view's click
	/// opens the project's details in the window.
	/// </summary>
	public void LoadProjectViews(UiProjectsWindow window)
	{
		viewsDictionary.Clear();
		PlayerPrograms programs = GlobalManager.Instance.Player.Programs;
		UiProjectPosition[] positions = GetComponentsInChildren<UiProjectPosition>(true);
		for (int i = 0; i < positions.Length; i++)
		{
			string projectName = positions[i].ProjectName;
			Project project = programs.GetProject(projectName);
			if (project != null && positions[i].ProjectView != null)
			{
				positions[i].ProjectView.LoadProject(project);
				positions[i].ProjectView.OnProjectClick -= window.LoadProjectDetails;
				positions[i].ProjectView.OnProjectClick += window.LoadProjectDetails;
			}
			if (!viewsDictionary.ContainsKey(projectName))
			{
				viewsDictionary.Add(projectName, positions[i]);
			}
		}
	}

	public void Refresh()
	{
		foreach (UiProjectPosition position in viewsDictionary.Values)
		{
			if (position.ProjectView != null)
			{
				position.ProjectView.GUIUpdate();
			}
		}
	}
}
