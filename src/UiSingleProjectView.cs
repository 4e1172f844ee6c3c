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
		throw new NotImplementedException();
	}

	public virtual void LoadProject(ProjectDefinition currentProject)
	{
		throw new NotImplementedException();
	}

	public virtual void OnButtonClickAction()
	{
		throw new NotImplementedException();
	}

	public virtual void GUIUpdate()
	{
		throw new NotImplementedException();
	}

	public virtual void OnToggleButtonClick()
	{
		throw new NotImplementedException();
	}

	public virtual void ToggleChildViews(bool setActiveState)
	{
		throw new NotImplementedException();
	}

	protected virtual void SetState(Program.ProgramState state)
	{
		throw new NotImplementedException();
	}

	protected void CreateEffects(List<EffectValue> effects, bool isRunningProject = true)
	{
		throw new NotImplementedException();
	}

	protected void HandleCanBeDisabledIcon()
	{
		throw new NotImplementedException();
	}
}
