using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Full-screen page of the projects window that holds the industry profile views.
/// </summary>
public class UiIndustryProfileViewLoader : MonoBehaviour
{
	/// <summary>
	/// Gives the page's views the world economy's industry levels in order; a view's click opens
	/// the level's details in the window, and the player's program changes refresh the views.
	/// </summary>
	public void LoadViews(UiProjectsWindow window)
	{
		UiIndustryProfileView[] views = GetComponentsInChildren<UiIndustryProfileView>(true);
		PlayerPrograms programs = GlobalManager.Instance.Player.Programs;
		List<IndustryLevel> levels = GlobalManager.Instance.economy.industryLeveles;
		for (int i = 0; i < views.Length && i < levels.Count; i++)
		{
			UiIndustryProfileView view = views[i];
			view.LoadIndustryLevel(levels[i]);
			view.OnIndustryProfileViewClick -= window.LoadIndustryProfileDetails;
			view.OnIndustryProfileViewClick += window.LoadIndustryProfileDetails;
			programs.OnProgramChange -= view.ProgramStateChange;
			programs.OnProgramChange += view.ProgramStateChange;
		}
	}
}
