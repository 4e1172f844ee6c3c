/*
 * Adds detail panels to the projects window, one for a single project and one for an industry
 * level; opening either closes the other. On mobile it switches between a category root and a
 * sorting root with one button. When no industry toggle was created, it wires up industry-profile
 * views already in its hierarchy. It also sets a tutorial before each show.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiProjectsWindowDetails : UiProjectsWindow
{
    [SerializeField]
    private UiSingleProjectView detailsView;
    [SerializeField]
    private UiIndustryProfileView industryDetailsView;

	[Space]
    // Objects that require additional temp setup for mobile.
    // to be further handled and reworked with player embedded menus.
	// START Here
    [SerializeField]
    private GameObject projectsCategoryRoot;
    [SerializeField]
    private string mobileSwitchCategoryKey;

    [SerializeField]
    private GameObject projectsSortingRoot;
    [SerializeField]
    private string mobileSwitchSortingyKey;

    [SerializeField]
    private Text mobileSwitchButtonName;

    /// <summary>
    /// Starts false and flips on each MobileSwitchView call.
    /// </summary>
    private bool mobileCategorySelect;
    // END
    private UiIndustryProfileView[] viewsList;
    [SerializeField]
    private string tutorialToShow = "PROJECTS_TUT";

    /// <summary>
    /// base.OnSpawn runs first, which also runs LoadPrefabs. The project details panel starts
    /// hidden. On mobile the category root is shown, the sorting root hidden, and the button
    /// labelled with the sorting key.
    /// </summary>
    public override void OnSpawn()
    {
        base.OnSpawn();
        SetObjectActive(detailsView.gameObject, false);
        UnityUiRoot.Instance.ProjectFullscreenWindow = this;
        if (GlobalManager.Instance != null && GlobalManager.Instance.Player != null)
        {
            PlayerPrograms programs = GlobalManager.Instance.Player.Programs;
            programs.OnProgramChange -= industryDetailsView.ProgramStateChange;
            programs.OnProgramChange += industryDetailsView.ProgramStateChange;
        }

        if (GlobalManager.Instance.IsRunningOnMobile())
        {
            if(projectsCategoryRoot!= null)
            {
                projectsCategoryRoot.SetActive(true);
            }
            if (projectsSortingRoot != null)
            {
                projectsSortingRoot.SetActive(false);
            }

            if(mobileSwitchButtonName!= null)
            {
                mobileSwitchButtonName.text = LanguageManager.Instance.GetValue(mobileSwitchSortingyKey);
            }
        }
    }

    protected override void OnGuiUpdate()
    {
        base.OnGuiUpdate();
        if (viewsList == null)
        {
            return;
        }
        for (int i = 0; i < viewsList.Length; i++)
        {
            viewsList[i].UpdateMe();
        }
    }

	#region details handling
    /// <summary>
    /// A non-null level first closes the project details, so only one panel is open. The two
    /// methods call each other only with null, so the recursion stops after one step.
    /// </summary>
    public override void LoadIndustryProfileDetails(IndustryLevel industryLevel)
    {
        if (industryLevel != null)
        {
            LoadProjectDetails(null);
        }
        if (industryLevel == null)
        {
            SetObjectActive(industryDetailsView.gameObject, false);
            return;
        }
        SetObjectActive(industryDetailsView.gameObject, true);
        industryDetailsView.LoadIndustryLevel(industryLevel);
        industryDetailsView.UpdateMe();
    }

    /// <summary>
    /// Mirrors LoadIndustryProfileDetails: a project closes the industry panel, and null only hides
    /// the project panel.
    /// </summary>
    public override void LoadProjectDetails(Project project)
    {
        if (project != null)
        {
            LoadIndustryProfileDetails(null);
        }

        if (project == null)
        {
            SetObjectActive(detailsView.gameObject, false);
            return;
        }
        SetObjectActive(detailsView.gameObject, true);
        detailsView.LoadProject(project);
        detailsView.UpdateMe();
    }

    public void CloseDetails()
    {
        LoadProjectDetails(null);
        LoadIndustryProfileDetails(null);
    }
	#endregion
	
    #region initialize views

    protected override void LoadPrefabs()
    {
        base.LoadPrefabs();
        if (IndustryProfileToggle == null)
        {
            FindAndLoadIndustryProfileViews();
        }
    }

    /// <summary>
    /// Passing true includes inactive children. Each handler is removed before being added, so a
    /// repeated call does not subscribe twice.
    /// </summary>
    private void FindAndLoadIndustryProfileViews()
    {
        // available views where already spawned
        // find and load them.
        viewsList = GetComponentsInChildren<UiIndustryProfileView>(true);
        PlayerPrograms programs = GlobalManager.Instance.Player.Programs;
        for (int i = 0; i < viewsList.Length; i++)
        {
            UiIndustryProfileView currentView = viewsList[i];
            currentView.OnIndustryProfileViewClick -= LoadIndustryProfileDetails;
            currentView.OnIndustryProfileViewClick += LoadIndustryProfileDetails;
            programs.OnProgramChange -= currentView.ProgramStateChange;
            programs.OnProgramChange += currentView.ProgramStateChange;
            currentView.UpdateMe();
        }
    }

    #endregion

    #region base behaviour
    protected override void OnBeforeShowWindow()
    {
        base.OnBeforeShowWindow();
        TutorialManager tutorial = GlobalManager.Instance.tutorials;
        if (tutorial != null && !string.IsNullOrEmpty(tutorialToShow))
        {
            tutorial.SetCurrentTutorial(tutorialToShow);
        }
    }

    /// <summary>
    /// Hiding closes the project details panel but not the industry panel.
    /// </summary>
    protected override void OnBeforeHideWindow()
    {
        base.OnBeforeHideWindow();
        LoadProjectDetails(null);
    }
    #endregion

    /// <summary>
    /// Calls SetActive only when the state actually changes.
    /// </summary>
    private void SetObjectActive(GameObject currentObject, bool isActive)
    {
        if (currentObject.activeSelf != isActive)
        {
            currentObject.SetActive(isActive);
        }
    }

	// START Here
    public void MobileSwitchView()
    {
        if (projectsCategoryRoot != null)
        {
            projectsCategoryRoot.SetActive(mobileCategorySelect);
        }
        if (projectsSortingRoot != null)
        {
            projectsSortingRoot.SetActive(!mobileCategorySelect);
        }
        if (mobileSwitchButtonName != null)
        {
            if (mobileCategorySelect)
            {
                mobileSwitchButtonName.text = LanguageManager.Instance.GetValue(mobileSwitchSortingyKey);
            }
            else
            {
                mobileSwitchButtonName.text = LanguageManager.Instance.GetValue(mobileSwitchCategoryKey);
            }
        }
        mobileCategorySelect = !mobileCategorySelect;
    }
    // END
}
