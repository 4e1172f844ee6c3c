/*
 * A serializable ScriptableObject that exposes its inspector-set fields through properties. Every
 * property except BaseImplementationSlots also has a setter. The lists start as empty instances,
 * so a fresh asset returns non-null lists. A setter can still store null, though.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scenario's national projects asset: the categories, the fullscreen category views and the
/// industry profile view, and the effect filters.
/// </summary>
[Serializable]
public class ProjectsDataBase : ScriptableObject
{
	[SerializeField]
	private NationalProjectsList nationalProjects = new NationalProjectsList();
	[SerializeField]
	private List<UiProjectCategoryLoader> fullscreenCategoriesToLoad = new List<UiProjectCategoryLoader>();
	[SerializeField]
	private UiIndustryProfileViewLoader industryProfileFullscreenView;
	[SerializeField]
	private string industryProfileCategoryNameKey = string.Empty;
	[SerializeField]
	private Sprite industryProfileCategoryIcon;
	[SerializeField]
	private List<ProjectsFilterSettings> projectsFiltersSettings = new List<ProjectsFilterSettings>();
	/// <summary>
	/// This has no setter, so it can only be set in the inspector, and it is 0 on a new asset.
	/// </summary>
	[SerializeField]
	private int baseImplementationSlots;

	/// <summary>
	/// Project implementation slots every player has before additional and score-rank slots.
	/// </summary>
	public int BaseImplementationSlots
	{
		get { return baseImplementationSlots; }
	}

	public NationalProjectsList NationalProjects
	{
		get { return nationalProjects; }
		set { nationalProjects = value; }
	}

	/// <summary>
	/// The getter hands back the asset's own list object, not a copy, so adding to or removing from
	/// it changes the asset's list.
	/// </summary>
	public List<UiProjectCategoryLoader> FullscreenCategoriesToLoad
	{
		get { return fullscreenCategoriesToLoad; }
		set { fullscreenCategoriesToLoad = value; }
	}

	public UiIndustryProfileViewLoader IndustryProfileFullscreenView
	{
		get { return industryProfileFullscreenView; }
		set { industryProfileFullscreenView = value; }
	}

	/// <summary>
	/// The stored value is a localization key, not display text, and it starts as an empty string.
	/// </summary>
	public string IndustryProfileCategoryNameKey
	{
		get { return industryProfileCategoryNameKey; }
		set { industryProfileCategoryNameKey = value; }
	}

	public Sprite IndustryProfileCategoryIcon
	{
		get { return industryProfileCategoryIcon; }
		set { industryProfileCategoryIcon = value; }
	}

	/// <summary>
	/// As with the other lists, the setter replaces the reference, so earlier callers keep the list
	/// they already fetched.
	/// </summary>
	public List<ProjectsFilterSettings> ProjectsFiltersSettings
	{
		get { return projectsFiltersSettings; }
		set { projectsFiltersSettings = value; }
	}
}
