/*
 * Compact scrolling entry for one project definition. It looks up the player's Project with the
 * same name and tints its background by that project's state and by whether the player currently
 * meets its start conditions. It also shows the localized name and icon. The entry subscribes to
 * the project's OnStateChange so the tint follows state changes, moves that subscription when
 * another definition is loaded, and removes it on destroy. Clicking hides an optional window and
 * opens the projects window at this project.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiSimplifiedProjectView : UiScrollingElement<UiProjectDefinitionContainer> 
{
	[SerializeField]
	private Text projectNameLabel;

	[SerializeField]
	private Image projectImageIcon;

	public ProjectDefinition CurrentProjectDefinition { get; private set; }
	public Project CurrentProject { get; private set; }
	public UiBaseWindow WindowToHideOnClick { get; private set; }

	[SerializeField]
	private Color readyColor;
	[SerializeField]
	private Color disabledColor;
	[SerializeField]
	private Color activeColor;

	[SerializeField]
	private Image backgroundImage;

	List<ParameterProvider.ParameterMappingType> availableEffects = new List<ParameterProvider.ParameterMappingType>();

	public void LoadProject(UiProjectDefinitionContainer projectToLoad, UiBaseWindow windowToHide = null)
	{		
		SetupFonts(transform);

		WindowToHideOnClick = windowToHide;		
		CurrentProjectDefinition = projectToLoad.Definition;
		// Unsubscribing from the previous project first stops a reused entry from reacting to the
		// old project's state changes.
		if (CurrentProject != null)
		{
			CurrentProject.OnStateChange -= SetState;
			CurrentProject = null;
		}
		// If the player has no project with this name, CurrentProject stays null, no tint is
		// applied and the background keeps its last color.
		CurrentProject = GlobalManager.Instance.Player.Programs.GetProject(CurrentProjectDefinition.name);

		if (CurrentProject != null)
		{
			CurrentProject.OnStateChange += SetState;
			SetState(CurrentProject.State);
		}
		// displayName is used as the lookup key when displayNameLocKey is null or empty.
		string nameKey = string.IsNullOrEmpty(CurrentProjectDefinition.displayNameLocKey)? CurrentProjectDefinition.displayName : CurrentProjectDefinition.displayNameLocKey;
		projectNameLabel.text = LanguageManager.Instance.GetValue(nameKey);

		projectImageIcon.sprite = CurrentProjectDefinition.iconSprite;
	}

	public void ReloadProject()
	{
		if (CurrentProject != null)
		{
			CurrentProject.OnStateChange -= SetState;
			// Removing before adding keeps exactly one subscription, however often ReloadProject
			// runs.
			CurrentProject.OnStateChange += SetState;
			SetState(CurrentProject.State);
		}

		if (CurrentProjectDefinition != null)
		{
			string nameKey = string.IsNullOrEmpty(CurrentProjectDefinition.displayNameLocKey) ? CurrentProjectDefinition.displayName : CurrentProjectDefinition.displayNameLocKey;
			projectNameLabel.text = LanguageManager.Instance.GetValue(nameKey);

			projectImageIcon.sprite = CurrentProjectDefinition.iconSprite;
		}
	}

	public void OnClick()
	{
		if (WindowToHideOnClick != null)
		{
			WindowToHideOnClick.HideWindow();
		}

		if (CurrentProjectDefinition != null)
		{
			UnityUiRoot.Instance.ProjectsWindow.ShowProject(CurrentProjectDefinition.name);
		}
	}

	public override void LoadElement(UiProjectDefinitionContainer newElement)
	{
		// A null element reloads the project already held instead of replacing it.
		if (newElement != null)
		{
			LoadProject(newElement);
		}
		else
		{
			ReloadProject();
		}
	}

	public override void Reload()
	{
		base.Reload();	
	}

	void OnEnable()
	{
		// Each enable runs Reload, so the entry is refreshed whenever it is shown again.
		Reload();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (CurrentProject != null)
		{
			// Unsubscribing stops a project that outlives this entry from calling back into a
			// destroyed view.
			CurrentProject.OnStateChange -= SetState;
		}
	}

	/// <summary>
	/// True when any effect of the current project maps to the given parameter; false when no
	/// project is loaded.
	/// </summary>
	private bool IsEffectAvailable(ParameterProvider.ParameterMappingType propertyType)
	{
		if (CurrentProject == null)
		{
			return false;
		}

		for (int i = 0; i < CurrentProject.Effects.Count; i++)
		{
			if (CurrentProject.Effects[i].ParameterMapping == propertyType)
			{
				return true;
			}
		}
	
		return false;
	}

	private void SetState(Program.ProgramState state)
	{
		var player = GlobalManager.Instance.Player;
		// Any failed start condition forces the disabled color unless the project is Active, which
		// falls through to the switch and gets activeColor. For example, a Ready project costing 5
		// action points while the player has 3 shows as disabled.
		if (CurrentProject == null ||
			!CurrentProject.Unlock ||
			CurrentProject.GetProjectAPCost(player) > player.ActionPoints.ParameterValue ||
			!CurrentProject.CheckHDILevel(player) ||
			!CurrentProject.CheckRequiredProjects() ||
			CurrentProject.IsProjectForbidden())
		{
			if (state != Program.ProgramState.Active)
			{
				backgroundImage.color = disabledColor;
				return;
			}
		}

		switch (state)
		{
			case Program.ProgramState.Ready:
			{
				backgroundImage.color = readyColor;
				break;
			}
			case Program.ProgramState.Disable:
			{
				backgroundImage.color = disabledColor;
				break;
			}
			case Program.ProgramState.Cooldown:
			{
				backgroundImage.color = disabledColor;
				break;
			}
			// The Inplementing state shares readyColor with Ready.
			case Program.ProgramState.Inplementing:
			{
				backgroundImage.color = readyColor;
				break;
			}
			case Program.ProgramState.Active:
			{
				backgroundImage.color = activeColor;
				break;
			}
		}
	}
}
