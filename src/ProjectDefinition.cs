/*
 * ScriptableObject asset holding a project's authored data: names and localization keys, costs
 * with their scaling flags and factors, dependency names and effects, plus parent and child links
 * for building the project tree. LoadLocalization fills the display texts from the language
 * manager, and Project reads the public fields directly or through SetupTool overrides.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class ProjectDefinition : ScriptableObject
{
	#region Privates
	[SerializeField]
	protected bool showInEditor;
	[SerializeField]
	protected ProjectDefinition parent;
	/// <summary>
	/// Private and not marked SerializeField, so Unity does not save these two; they hold only what
	/// is assigned at runtime.
	/// </summary>
	private int depthInTree;
	private int pid;
	#endregion

	/// <summary>
	/// Orders by displayPriority ascending and can be used as a Comparison for List.Sort.
	/// </summary>
	public static int ProjectDefinitionCompare(ProjectDefinition groupA, ProjectDefinition groupB)
	{
		return groupA.displayPriority.CompareTo(groupB.displayPriority);
	}

	#region Fields
	/// <summary>
	/// The new modifier hides UnityEngine.Object.name, so this field is separate from the asset
	/// object's own name.
	/// </summary>
	public new string name = string.Empty;
	public string displayName = string.Empty;
	public string displayNameLocKey = string.Empty;
	public string description = string.Empty;
	public string descriptionKey = string.Empty;
	public string shortDescription = string.Empty;
	public string shortDescriptionKey = string.Empty;
	public string noEffectsDescriptionKey = string.Empty;
	public string noEffectsDescription = string.Empty;
	public bool updateCostAfterProvinceAction = false;
	public int displayPriority = 0;
	public Texture icon;
	public Sprite iconSprite;
	public int inplementationTime;
	public int cooldownTime;
	public int inplementationMoney;
	public bool scaleImplementationToGdp;
	public float implementationScalePerGdp = 0;
	public bool scaleImplementationToPopulation;
	public float implementationScalePerPopulation = 0;
	public bool scaleImplementationToProvinceNumber;
	public float implementationScalePerProvince = 0;

	public int inplementationAP;
	public int maintanceMoney;
	public int maintanceAP;
	public bool scaleCostToProvinceNr;
	public float costPerProvince = 0;
	public bool scaleCostToPopulation;
	public float costPerPopulationPopulationMember = 0;
	public bool scaleCountryGdp;
	public float costPerGdp = 0;
	public int requiredHDILevel;
	public float resourcesCostPerProvince = 0;
	public float resourcesCostPerPopulation = 0;
	public float resourcesCostPerGdp = 0;
	public float resourcesCost = 0;
	public bool isHidden;
	public bool isUnique;
	public bool isCancelDisabled;
	public List<string> requiredProjects = new List<string>();
	public List<string> forbiddenProjects = new List<string>();
	public List<EffectValue> effects = new List<EffectValue>();
	/// <summary>
	/// Used to build project tree. This propertie can only be set buildin ui.
	/// </summary>
	public bool ShowInEditor
	{
		get { return showInEditor; }
		set { showInEditor = value; }
	}
	/// <summary>
	/// Parent of project. It is selected by user. 
	/// </summary>
	public ProjectDefinition Parent
	{
		get { return parent; }
		set { parent = value; }
	}
	/// <summary>
	/// Project depth from root project
	/// </summary>
	public int DepthInTree
	{
		get { return depthInTree; }
		set { depthInTree = value; }
	}
	/// <summary>
	/// If projectOn tree root, and other childs
	/// </summary>
	public bool HaveChild
	{
		get { return list.Count > 0; }
	}
	/// <summary>
	/// Child definitions; HaveChild is true when the list has any entry.
	/// </summary>
	public List<ProjectDefinition> list = new List<ProjectDefinition>();
	/// <summary>
	/// Identify project
	/// </summary>
	public int Pid
	{
		get
		{
			return pid;
		}
		set
		{
			pid = value;
		}
	}

	/// <summary>
	/// An auto-property, so Unity does not serialize it; Project reads its copy flags in each
	/// overridable getter.
	/// </summary>
	public ProjectDefinitionSetupTool SetupTool { get; set; }
	
	#endregion


	#region Locale manadgment
	/// <summary>
	/// Without a display-name key the name becomes a single space, while a missing description or
	/// no-effects key keeps the current text.
	/// </summary>
	public void LoadLocalization()
	{
		LanguageManager lm = LanguageManager.Instance;

		if (!string.IsNullOrEmpty(displayNameLocKey))
		{
			displayName = lm.GetValue(displayNameLocKey);
		}
		else
		{
			displayName = " ";
		}

		if (!string.IsNullOrEmpty(descriptionKey))
		{
			description = lm.GetValue(descriptionKey);
		}

		if (!string.IsNullOrEmpty(noEffectsDescriptionKey))
		{
			noEffectsDescription = lm.GetValue(noEffectsDescriptionKey);
		}
	}
	#endregion

	#region Data manadgment

	public Type GetTypeOfThis()
	{
		return this.GetType();
	}
	/// <summary>
	/// Only the direct parent is included, e.g. "Roads &gt; Highways" even if Roads has a parent of
	/// its own.
	/// </summary>
	public string ReturnTreePath()
	{
		if (Parent != null)
		{
			return Parent.name + " > " + name;
		}
		else
		{
			return name;
		}
	}
	#endregion
}
