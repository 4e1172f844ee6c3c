using System;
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

	public void LoadProjectViews(UiProjectsWindow window)
	{
		throw new NotImplementedException();
	}

	public void Refresh()
	{
		throw new NotImplementedException();
	}
}
