using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a (required) project and lets the player open it.
/// </summary>
public class UiProjectSelector : MonoBehaviour
{
	[SerializeField]
	private Text projectNameLabel;
	[SerializeField]
	private Image projectIcon;
	[SerializeField]
	private GameObject requiredMark;

	private Project currentProject;
	private UiBaseWindow windowToHide;

	public void LoadProject(Project project, UiBaseWindow windowToHide, bool isRequired)
	{
		currentProject = project;
		this.windowToHide = windowToHide;
		projectNameLabel.text = project.DisplayName;
		projectIcon.sprite = project.IconSprite;
		requiredMark.SetActive(isRequired);
	}

	/// <summary>
	/// The selector's button: hides the window it is in and shows the project in the projects
	/// window.
	/// </summary>
	public void OnClick()
	{
		if (windowToHide != null)
		{
			windowToHide.HideWindow();
		}
		UnityUiRoot.Instance.ProjectsWindow.ShowProject(currentProject.Name);
	}
}
