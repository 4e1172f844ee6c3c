using UnityEngine;

/// <summary>
/// A place in a fullscreen project category holding either a project view or an industry profile
/// view.
/// </summary>
public class UiProjectPosition : MonoBehaviour
{
	[SerializeField]
	private string projectName = string.Empty;
	[SerializeField]
	private UiSingleProjectView projectView;
	[SerializeField]
	private UiIndustryProfileView industryProfileView;

	/// <summary>
	/// The name of the project shown at this place.
	/// </summary>
	public string ProjectName
	{
		get { return projectName; }
	}

	public UiSingleProjectView ProjectView
	{
		get { return projectView; }
		set { projectView = value; }
	}

	public UiIndustryProfileView IndustryProfileView
	{
		get { return industryProfileView; }
		set { industryProfileView = value; }
	}
}
