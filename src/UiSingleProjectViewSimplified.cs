/*
 * Simplified single-project view that overrides the base view. It loads either a project or a bare
 * definition, tints its background by state, and shows a mark while the project is implementing.
 * It keeps one OnStateChange subscription on the current project and moves it when another project
 * is loaded. Each such state change also refreshes the projects window's current category. A click
 * raises OnProjectClick with the current project, while GUI updates and toggle calls do nothing.
 */
using System;
using System.Linq;
using UnityEngine;

public class UiSingleProjectViewSimplified : UiSingleProjectView
{
	[SerializeField]
	private GameObject isImplementingMark;

	public override event Action<Project> OnProjectClick;

	public override void LoadProject(Project currentProject)
	{
		if (currentProject == null)
		{
			// A null project leaves the previously loaded project and its subscription untouched.
			return;
		}

		//remove delegate from previous project
		if (CurrentProject != null)
		{
			CurrentProject.OnStateChange -= HandleImplementingIcon;
		}

		CurrentProject = currentProject;

		//Subscribing
		CurrentProject.OnStateChange += HandleImplementingIcon;

		projectNameLabel.text = currentProject.DisplayName;
		if (CurrentProject.IconSprite != null)
		{
			projectIcon.sprite = CurrentProject.IconSprite;
		}
		CreateEffects(CurrentProject.OwnEffects);

		// The disable icon and the implementing mark are set from the current state right away,
		// without waiting for a state change.
		HandleCanBeDisabledIcon();
		//Loading state
		HandleImplementingIcon(CurrentProject.State);
	}

	public override void LoadProject(ProjectDefinition currentProject)
	{
		if (currentProject == null)
		{
			return;
		}
		// The definition overload shows the definition's name, icon and effects without changing
		// CurrentProject or any subscription.
		projectNameLabel.text = currentProject.name;
		projectIcon.sprite = currentProject.iconSprite;
		CreateEffects(currentProject.effects,false);
	}

	public override void OnButtonClickAction()
	{
		if (OnProjectClick != null)
		{
			// The event passes CurrentProject, which stays null until LoadProject has been called
			// with a Project.
			OnProjectClick(CurrentProject);
		}
	}

	protected override void SetState(Program.ProgramState state)
	{
		if (CurrentProject == null)
		{
			return;
		}

		switch (state)
		{
			case Program.ProgramState.Ready:
				{
					BackgroundImage.color = ReadyColor;					
					break;
				}
			case Program.ProgramState.Disable:
				{
					BackgroundImage.color = DisabledColor;					
					break;
				}
			case Program.ProgramState.Cooldown:
				{
					BackgroundImage.color = DisabledColor;					
					break;
				}

			case Program.ProgramState.Inplementing:
				{
					BackgroundImage.color = ReadyColor;					
					break;
				}
			case Program.ProgramState.Active:
				{
					BackgroundImage.color = ActiveColor;
					break;
				}			
		}

		// CheckPosiblesOfEnding and HandleCanBeDisabledIcon run after every tint, whatever the
		// state.
		CurrentProject.CheckPosiblesOfEnding();

		HandleCanBeDisabledIcon();
	}

	protected void HandleImplementingIcon(Program.ProgramState state)
	{
		if (isImplementingMark == null || CurrentProject == null)
		{
			return;
		}

		// The mark follows CurrentProject.State rather than the state argument.
		var isImplementing = CurrentProject.State == Program.ProgramState.Inplementing;
		if (isImplementing != isImplementingMark.activeSelf)
		{
			isImplementingMark.SetActive(isImplementing);
		}

		#region Refresh project category loader

		// Every state change of the loaded project refreshes the projects window's current
		// category, when a window and category exist.
		if (UnityUiRoot.Instance.ProjectsWindow != null)
		{
			var category = UnityUiRoot.Instance.ProjectsWindow.CurrentCategory;
			if (category != null)
			{
				category.Refresh();
			}
		}

		#endregion
	}

	public override void GUIUpdate()
	{
		//do nothing
	}

	public override void OnToggleButtonClick()
	{
	}

	public override void ToggleChildViews(bool setActiveState)
	{
		
	}
}
