using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of one national project: name, icon, effects and a background colour by state. Clicking it
/// starts or ends the project.
/// </summary>
public class UiSingleProjectView : UiBasicView
{
	[SerializeField]
	protected Text projectNameLabel;
	[SerializeField]
	protected Image projectIcon;
	[SerializeField]
	private RectTransform mainPanel;
	[SerializeField]
	private Image backgroundImage;
	[SerializeField]
	private Color readyColor;
	[SerializeField]
	private Color disabledColor;
	[SerializeField]
	private Color activeColor;
	[SerializeField]
	private UiEffectIcon effectIconPrefab;
	[SerializeField]
	private RectTransform effectsRoot;
	[SerializeField]
	private GameObject canBeDisabledIcon;

	private List<UiEffectIcon> effectIcons = new List<UiEffectIcon>();
	private bool childViewsVisible = true;

	public virtual event Action<Project> OnProjectClick;

	public Project CurrentProject { get; protected set; }

	public RectTransform MainPanel
	{
		get { return mainPanel; }
	}

	public Image BackgroundImage
	{
		get { return backgroundImage; }
	}

	public Color ReadyColor
	{
		get { return readyColor; }
	}

	public Color DisabledColor
	{
		get { return disabledColor; }
	}

	public Color ActiveColor
	{
		get { return activeColor; }
	}

	public virtual void LoadProject(Project currentProject)
	{
		if (CurrentProject != null)
		{
			CurrentProject.OnStateChange -= SetState;
		}
		CurrentProject = currentProject;
		CurrentProject.OnStateChange += SetState;
		projectNameLabel.text = currentProject.DisplayName;
		projectIcon.sprite = currentProject.IconSprite;
		CreateEffects(currentProject.OwnEffects);
		SetState(currentProject.State);
	}

	public virtual void LoadProject(ProjectDefinition currentProject)
	{
		projectNameLabel.text = currentProject.displayName;
		projectIcon.sprite = currentProject.iconSprite;
		CreateEffects(currentProject.effects, false);
	}

	/// <summary>
	/// The view's button: a ready project that can be started opens its start window, an active
	/// one that can be ended its end window.
	/// </summary>
	public virtual void OnButtonClickAction()
	{
		if (OnProjectClick != null)
		{
			OnProjectClick(CurrentProject);
		}
		if (CurrentProject == null)
		{
			return;
		}
		ProgramManager programs = GlobalManager.Instance.programs;
		if (CurrentProject.IsProjectReadyToActivation && CurrentProject.ProjectIsAvailableToStart(GlobalManager.Instance.Player))
		{
			programs.ShowProjektWindow(GlobalManager.Instance.Player, CurrentProject.Pid);
		}
		else if (CurrentProject.IsProjectActive && CurrentProject.CanBeEnded && CurrentProject.ProjectCanBeDisabled(CurrentProject.Owner))
		{
			programs.ShowProjektEndWindow(GlobalManager.Instance.Player, CurrentProject.Pid);
		}
	}

	public virtual void GUIUpdate()
	{
		if (CurrentProject != null)
		{
			SetState(CurrentProject.State);
		}
	}

	/// <summary>
	/// The view's fold button: shows or hides the views of the project's children.
	/// </summary>
	public virtual void OnToggleButtonClick()
	{
		childViewsVisible = !childViewsVisible;
		ToggleChildViews(childViewsVisible);
	}

	/// <summary>
	/// Shows or hides the views of the project's children, and theirs, in the open category.
	/// </summary>
	public virtual void ToggleChildViews(bool setActiveState)
	{
		UiProjectsWindow window = UnityUiRoot.Instance.ProjectsWindow;
		if (CurrentProject == null || window == null || window.CurrentCategory == null)
		{
			return;
		}
		for (int i = 0; i < CurrentProject.ProjectChilds.Count; i++)
		{
			Project child = GlobalManager.Instance.Player.Programs.GetProject(CurrentProject.ProjectChilds[i]);
			UiProjectPosition position;
			if (child != null && window.CurrentCategory.ViewsDictionary.TryGetValue(child.Name, out position) && position.ProjectView != null)
			{
				position.ProjectView.gameObject.SetActive(setActiveState);
				position.ProjectView.ToggleChildViews(setActiveState);
			}
		}
	}

	protected virtual void SetState(Program.ProgramState state)
	{
		switch (state)
		{
			case Program.ProgramState.Active:
				backgroundImage.color = activeColor;
				break;
			case Program.ProgramState.Ready:
			case Program.ProgramState.Inplementing:
				backgroundImage.color = readyColor;
				break;
			default:
				backgroundImage.color = disabledColor;
				break;
		}
		HandleCanBeDisabledIcon();
	}

	/// <summary>
	/// One effect row per effect; rows left from an earlier project are reused or hidden.
	/// </summary>
	protected void CreateEffects(List<EffectValue> effects, bool isRunningProject = true)
	{
		for (int i = effectIcons.Count; i < effects.Count; i++)
		{
			UiEffectIcon icon = Instantiate(effectIconPrefab);
			icon.transform.SetParent(effectsRoot);
			icon.transform.localScale = Vector3.one;
			effectIcons.Add(icon);
		}
		for (int i = 0; i < effectIcons.Count; i++)
		{
			bool show = i < effects.Count;
			effectIcons[i].gameObject.SetActive(show);
			if (show)
			{
				effectIcons[i].LoadEffect(effects[i], false, null, null, null, isRunningProject ? CurrentProject.Owner : null);
			}
		}
	}

	/// <summary>
	/// The end mark shows on an active project that can be ended now.
	/// </summary>
	protected void HandleCanBeDisabledIcon()
	{
		bool show = CurrentProject != null && CurrentProject.IsProjectActive && CurrentProject.CanBeEnded
			&& CurrentProject.ProjectCanBeDisabled(CurrentProject.Owner);
		canBeDisabledIcon.SetActive(show);
	}
}
