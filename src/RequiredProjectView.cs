/*
 * Shows one project as an icon texture and a localized name; assigning CurrentProject refreshes
 * both widgets at once, and assigning null blanks them.
 */
using UnityEngine;

public class RequiredProjectView : MonoBehaviour
{
  [SerializeField]
  private UITexture projectIcon;
  [SerializeField]
  private UILabel projectName;

  private Project currentProject;

  public UITexture ProjectIcon
  {
    get
    {
      return projectIcon;
    }
    set
    {
      projectIcon = value;
    }
  }

  public UILabel ProjectName
  {
    get
    {
      return projectName;
    }
  }

  public Project CurrentProject
  {
    get
    {
      return currentProject;
    }
    set
    {
      currentProject = value;
      // A null project clears the texture and the text, so a reused view shows nothing left over.
      if (currentProject == null)
      {
        projectIcon.mainTexture = null;
        projectName.text = string.Empty;
        return;
      }

      projectIcon.mainTexture = currentProject.Icon;
      projectName.text =
        LanguageManager.Instance.GetValue(currentProject.DisplayName);
    }
  }
}
