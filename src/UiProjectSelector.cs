using System;
using UnityEngine;

/// <summary>
/// Shows a (required) project and lets the player open it.
/// </summary>
public class UiProjectSelector : MonoBehaviour
{
	public void LoadProject(Project project, UiBaseWindow windowToHide, bool isRequired)
	{
		throw new NotImplementedException();
	}
}
