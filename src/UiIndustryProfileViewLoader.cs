using System;
using UnityEngine;

/// <summary>
/// Full-screen page of the projects window that holds the industry profile views.
/// </summary>
public class UiIndustryProfileViewLoader : MonoBehaviour
{
	public void LoadViews(UiProjectsWindow window)
	{
		throw new NotImplementedException();
	}
}
