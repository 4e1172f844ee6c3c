using UnityEngine;

/// <summary>
/// A place in a fullscreen project category holding either a project view or an industry profile
/// view.
/// </summary>
public class UiProjectPosition : MonoBehaviour
{
	[SerializeField]
	private UiSingleProjectView projectView;
	[SerializeField]
	private UiIndustryProfileView industryProfileView;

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
