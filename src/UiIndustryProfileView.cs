using System;
using UnityEngine;

/// <summary>
/// One industry profile in the projects window; a click asks for its details.
/// </summary>
public class UiIndustryProfileView : UiBasicView
{
	[SerializeField]
	private RectTransform mainPanel;

	public event Action<IndustryLevel> OnIndustryProfileViewClick;

	public RectTransform MainPanel
	{
		get { return mainPanel; }
	}

	public void LoadIndustryLevel(IndustryLevel industryLevel)
	{
		throw new NotImplementedException();
	}

	public void ProgramStateChange(Program program)
	{
		throw new NotImplementedException();
	}

	public override void UpdateMe()
	{
		throw new NotImplementedException();
	}
}
