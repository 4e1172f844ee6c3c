/*
 * Runs the fullscreen projects window. OnSpawn builds an optional industry-profile view and one
 * content panel per category under projectsPanel, each with a toggle in categoriesPanel, then
 * hands the filter settings to the simplified hierarchy. Every frame, Update turns the mouse wheel
 * or a two-finger pinch into a target scale and horizontal scroll position. HandleZoomScale and
 * HandleZoom then ease toward those targets. ShowProject finds the category that holds a project,
 * switches the toggles, shows the window if needed and centres the content on the project's view.
 * While the window is shown, the main camera and the first canvas are disabled, and hiding turns
 * them back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// project window functionality
public class UiProjectsWindow : UiBaseWindow
{
    [SerializeField]
    private UiProjectCategoryToggle categoryButtonPrefab;
    [SerializeField]
    private RectTransform categoriesPanel;
    [SerializeField]
    private RectTransform projectsPanel;
    /// <summary>
    /// Automatically toggles category activation when another one is selected. 
    /// </summary>
    [SerializeField]
    private ToggleGroup toggleGroup;
    [SerializeField]
    private RectTransform masterContentView;
    [SerializeField]
    private ScrollRect projectScrollRect;
    [SerializeField]
    private Text categoryTitle;
    [SerializeField]
    private UiProjectsSimplifiedHierarchy projectsHierarchyView;
    [SerializeField]
    private UiProjectSlotsPanel slotsPanel;
    [SerializeField]
    private GameObject hierarchyObject;
    [SerializeField]
    private UiProjectsWindowScrollDetector _scrollDetector;

    /// <summary>
    /// Scrollbar visibility from the previous frame; Update compares it with the current state to
    /// detect when the scrollbar appears or disappears.
    /// </summary>
    private bool IsHorizontalScrollVisible { get; set; }

    [Header("Zoom settings")]
    [SerializeField]
    private float minScale = 0.5f;
    [SerializeField]
    private float maxScale = 1f;
    /// <summary>
    /// zoomStep scales the scroll delta per second into a relative scale change. zoomSpeed is the
    /// largest scale change per second that MoveTowards applies to the panel.
    /// </summary>
    [SerializeField]
    private float zoomStep = 5f;
    [SerializeField]
    private float zoomSpeed = 2.5f;
    /// <summary>
    /// Largest change per second of the normalised horizontal scroll position while easing.
    /// </summary>
    private float scrollSpeed = 5;
    private float scrollMargin = 0.01f;
    /// <summary>
    /// Target scale that HandleZoomScale moves projectsPanel toward.
    /// </summary>
    private Vector3 desiredZoomScale = Vector3.one;
    /// <summary>
    /// Target normalised horizontal scroll position, from 0 to 1.
    /// </summary>
    private float desiredScrollXPosition = 0f;
    /// <summary>
    /// True while HandleZoom is easing the scroll position toward desiredScrollXPosition. A mouse
    /// click or arriving at the target clears it.
    /// </summary>
    private bool lerpSliderPosition;
    /// <summary>
    /// Maps a category id to its toggle, for SelectProject. When ids repeat, the first toggle added
    /// is kept.
    /// </summary>
    private Dictionary<string, UiProjectCategoryToggle> categoriesDictionary = new Dictionary<string, UiProjectCategoryToggle>();

    public UiProjectCategoryLoader CurrentCategory { get; private set; }
    protected UiProjectCategoryToggle IndustryProfileToggle { get; set; }
    /// <summary>
    /// Searched in creation order by SelectProject.
    /// </summary>
    private List<UiProjectCategoryLoader> loadedCategories = new List<UiProjectCategoryLoader>();

    /// <summary>
    /// Top-left corner (0,1), used as anchor and pivot so spawned content grows right and downward
    /// from the panel's top-left.
    /// </summary>
    private Vector2 anchorPosition = new Vector2(0, 1f);
    private Vector2 anchorOffset = Vector2.zero;

    public GlobalManager CurrentGlobalManager { get; private set; }

    /// <summary>
    /// CurrentGlobalManager must be set before LoadPrefabs, because both creation methods read the
    /// scenario's projects asset through it.
    /// </summary>
    public override void OnSpawn()
    {
        HideWindow();
        UnityUiRoot.Instance.ProjectsWindow = this;
        CurrentGlobalManager = GlobalManager.Instance;
        LoadPrefabs();
        projectsHierarchyView.InitEvents();
    }
    /// <summary>
    /// The zoom is reset before the new category loads, so the new content starts at scale 1.
    /// </summary>
    public void SetCategoryToShow(NationalProjects category, UiProjectCategoryLoader categoryLoader = null)
    {
        CurrentCategory = categoryLoader;
        if (category != null)
        {
            SetCategoryDescription(category.descriptionTextKey);
        }
        else
        {
            SetCategoryDescription(string.Empty);
        }
        ResetZoom();
        LoadCategory(category);
    }

    public void SetCategoryDescription(string text)
    {
        string value = LanguageManager.Instance.GetValue(text);
        categoryTitle.text = value;
    }

    /// <summary>
    /// The coroutine is started by name with the project id as its one argument.
    /// </summary>
    public void ShowProject(string projectId)
    {
        StartCoroutine("SelectProject", projectId);
    }

    /// <summary>
    /// Off mobile, the hierarchy object is shown only for a non-null category. A null category
    /// leaves the hierarchy view's list unchanged.
    /// </summary>
    public void LoadCategory(NationalProjects categoryToLoad)
    {
        bool isVisible = categoryToLoad != null;
        if (!GlobalManager.Instance.IsRunningOnMobile() && hierarchyObject != null && hierarchyObject.activeSelf != isVisible)
        {
            hierarchyObject.gameObject.SetActive(isVisible);
        }

        if (projectsHierarchyView != null && isVisible)
        {
            projectsHierarchyView.LoadCategory(categoryToLoad);
        }
    }

    /// <summary>
    /// Reloads the hierarchy list on every show. Scrollbar visibility is recorded here so the first
    /// Update does not treat it as a change.
    /// </summary>
    public override void Show()
    {
        base.Show();
        if (projectsHierarchyView != null)
        {
            projectsHierarchyView.ReloadCategory();
        }
        IsHorizontalScrollVisible = projectScrollRect.horizontalScrollbar.gameObject.activeSelf;
    }

    public virtual void LoadIndustryProfileDetails(IndustryLevel industryLevel)
    {
    }

    public virtual void LoadProjectDetails(Project project)
    {
    }

    /// <summary>
    /// Applies scale 1 to the scroll content at once and stops any scroll easing.
    /// </summary>
    public void ResetZoom()
    {
        desiredZoomScale = Vector3.one;
        desiredScrollXPosition = 0;
        lerpSliderPosition = false;
        projectScrollRect.content.localScale = desiredZoomScale;
    }

    /// <summary>
    /// The first loaded category whose ViewsDictionary holds the id with a project or industry view
    /// wins. The loop stops there even if that category has no toggle. When the window is hidden,
    /// it is shown first and the coroutine waits a frame so layout exists before snapping.
    /// </summary>
    private IEnumerator SelectProject(string projectId)
    {
        for (int i = 0; i < loadedCategories.Count; i++)
        {
            if(loadedCategories[i]== null)
            {
                continue;
            }

            UiProjectPosition projectView;
            loadedCategories[i].ViewsDictionary.TryGetValue(projectId, out projectView);
            if (projectView != null)
            {
                if (projectView.ProjectView != null || projectView.IndustryProfileView != null)
                {
                    UiProjectCategoryToggle categoryToggle;
                    categoriesDictionary.TryGetValue(loadedCategories[i].CategoryId, out categoryToggle);
                    if (categoryToggle != null)
                    {
                        // get view's transform.
                        HandleToggles(categoryToggle);
                        RectTransform viewTransform = projectView.ProjectView != null ? projectView.ProjectView.GetComponent<RectTransform>() : projectView.IndustryProfileView.GetComponent<RectTransform>();
                        if (viewTransform == null)
                        {
                            break;
                        }

                        if (!IsWindowVisible)
                        {
                            Show();
                            yield return new WaitForEndOfFrame();
                        }
                        StartCoroutine(SnapViewToProject(projectView, viewTransform));
                    }
                    break;
                }
            }
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        UnityUiRoot.Instance.MoveWindowToFullscreenCanvas(gameObject);
    }

    /// <summary>
    /// Stretches the window to fill its parent. projectsPanel takes the current category's size so
    /// the scroll area matches its content. The camera and first canvas are disabled here and
    /// re-enabled in OnBeforeHideWindow.
    /// </summary>
    protected override void OnBeforeShowWindow()
    {
        base.OnBeforeShowWindow();
        RectTransform myRect = GetComponent<RectTransform>();
        if (myRect != null)
        {
            myRect.anchorMax = Vector2.one;
            myRect.anchorMin = Vector2.zero;
            myRect.sizeDelta = Vector2.zero;
        }
        if (CurrentCategory != null)
        {
            RectTransform categoryRect = CurrentCategory.GetComponent<RectTransform>();
            projectsPanel.sizeDelta = categoryRect.sizeDelta;
        }
        
        ResetZoom();
        GlobalManager.Instance.camSelector.Cam.enabled = false;
        UnityUiRoot.Instance.FirstCanvas.GetComponent<Canvas>().enabled = false;
    }

    protected override void OnBeforeHideWindow()
    {
        GlobalManager.Instance.camSelector.Cam.enabled = true;
        UnityUiRoot.Instance.FirstCanvas.GetComponent<Canvas>().enabled = true;
    }


    /// <summary>
    /// When the scrollbar has just appeared or disappeared, or is hidden, the scroll is forced to
    /// desiredScrollXPosition and the mouse is not used to pick a new target this frame. The
    /// ScrollRect is disabled while two or more fingers touch, so a pinch zooms instead of
    /// dragging.
    /// </summary>
    protected virtual void Update()
    {
        bool isVisible = projectScrollRect.horizontalScrollbar.gameObject.activeSelf;
        bool calculateDesiredScrollPosition = true;
        if (IsHorizontalScrollVisible != isVisible || !isVisible)
        {
            calculateDesiredScrollPosition = false;
            projectScrollRect.horizontalNormalizedPosition = desiredScrollXPosition;
        }
        IsHorizontalScrollVisible = isVisible;

        projectScrollRect.enabled = Input.touchCount < 2;
        HandleZoom(calculateDesiredScrollPosition);
    }

    /// <summary>
    /// Does nothing when a detector is assigned and the pointer is not over it. A left click during
    /// easing hands control of the scroll back to the user.
    /// </summary>
    private void HandleZoom(bool calculateDesiredScrollPosition)
    {
        if(_scrollDetector!= null && !_scrollDetector.IsMouseOver)
        {
            return;
        }
        CalculateZoomScale(GetScrollDelta(), calculateDesiredScrollPosition);
        HandleZoomScale();
        if (lerpSliderPosition)
        {
            if (Input.GetMouseButtonDown(0))
            {
                lerpSliderPosition = false;
            }
            else
            {
                projectScrollRect.horizontalNormalizedPosition = Mathf.MoveTowards(projectScrollRect.horizontalNormalizedPosition, desiredScrollXPosition, scrollSpeed * Time.deltaTime);
                lerpSliderPosition = projectScrollRect.horizontalNormalizedPosition != desiredScrollXPosition;
            }
        }
    }

    /// <summary>
    /// With exactly two touches, the delta is half the change in finger distance this frame.
    /// Example: fingers 200 px apart last frame and 260 px now give 30. Otherwise the mouse wheel's
    /// y delta is used.
    /// </summary>
    private float GetScrollDelta()
    {
        float scrollDelta = 0;
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);
            float dxy = 1.0f / (0.5f * (Screen.width + Screen.height));
            Vector2 touchZeroPrev = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrev = touchOne.position - touchOne.deltaPosition;
            float prevTouchDeltaMag = (touchZeroPrev - touchOnePrev).magnitude;

            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
            scrollDelta = (touchDeltaMag - prevTouchDeltaMag) * 0.5f;
        }
        else
        {
            scrollDelta = Input.mouseScrollDelta.y;
        }
        return scrollDelta;
    }

    /// <summary>
    /// The change is relative to the current panel scale, which is then clamped. Example: scale
    /// 0.8, delta 1, deltaTime 0.02 and zoomStep 5 give zoomValue 0.1 and a target of 0.88. Zooming
    /// happens only while the pointer, converted to viewport-local space, is inside the viewport
    /// rect.
    /// </summary>
    private void CalculateZoomScale(float scrollDelta, bool calculateDesiredScrollPosition)
    {
        float currentScale = projectsPanel.localScale.x;
        float zoomValue = scrollDelta * Time.deltaTime * zoomStep;
        RectTransform currentContent = projectScrollRect.content;
        Rect viewportRect = masterContentView.rect;
        // test mouse position to see if zooming should be done.
        Vector3 mousePos = Input.mousePosition;
        Vector3 inViewportPosition = masterContentView.transform.InverseTransformPoint(mousePos);
        if (scrollDelta != 0 && viewportRect.Contains(inViewportPosition))
        {
            if (calculateDesiredScrollPosition)
            {
                // calculate mouse position on content area on scroll axis
                desiredScrollXPosition = inViewportPosition.x / viewportRect.width;
            }
            currentScale += currentScale * zoomValue;
            float actualScale = Mathf.Clamp(currentScale, minScale, maxScale);
            Vector3 newScale = new Vector3(actualScale, actualScale, actualScale);
            desiredZoomScale = newScale;
        }
    }

    /// <summary>
    /// Steps the panel scale toward the target and steps the horizontal scroll toward
    /// desiredScrollXPosition, keeping the vertical scroll fixed. When zooming out, both scroll
    /// positions are restored. When zooming in, a moved horizontal position above 0 is restored; at
    /// 0, easing is handed to HandleZoom through lerpSliderPosition.
    /// </summary>
    private void HandleZoomScale()
    {
        if (projectsPanel.localScale != desiredZoomScale)
        {
            float lastZoomScaleMagnitude = projectsPanel.localScale.magnitude;
            float lastHScrollPos = projectScrollRect.horizontalNormalizedPosition;
            float lastVScrollPos = projectScrollRect.verticalNormalizedPosition;
            projectsPanel.localScale = Vector3.MoveTowards(projectsPanel.localScale, desiredZoomScale, zoomSpeed * Time.deltaTime);
            projectScrollRect.horizontalNormalizedPosition = Mathf.MoveTowards(projectScrollRect.horizontalNormalizedPosition, desiredScrollXPosition, scrollSpeed * Time.deltaTime);
            projectScrollRect.verticalNormalizedPosition = lastVScrollPos;
            // do not use sliders while zooming out (it causes following content to go off scroll axis)
            if (desiredZoomScale.magnitude < lastZoomScaleMagnitude)
            {
                projectScrollRect.horizontalNormalizedPosition = lastHScrollPos;
                projectScrollRect.verticalNormalizedPosition = lastVScrollPos;
            }
            else
            {
                // if sliders are used, lerping should be used instead of zooming.
                if (projectScrollRect.horizontalNormalizedPosition > 0)
                {
                    projectScrollRect.horizontalNormalizedPosition = lastHScrollPos;
                }
                else
                {
                    lerpSliderPosition = true;
                }
                projectScrollRect.verticalNormalizedPosition = lastVScrollPos;
            }
        }
    }

    /// <summary>
    /// Turns off the current category's toggle and resets the zoom when switching to a different
    /// category. The industry toggle is turned off unless it is the target, and then the target is
    /// turned on. StateChanged is called along with each isOn change so each toggle's content
    /// follows.
    /// </summary>
    private void HandleToggles(UiProjectCategoryToggle categoryToggle)
    {
        // change toggles
        if (CurrentCategory != null && CurrentCategory.CategoryToggle != null)
        {
            if (CurrentCategory.CategoryToggle != categoryToggle)
            {
                // reset categories zoom scale when categories are changed
                ResetZoom();
            }
            CurrentCategory.CategoryToggle.CurrentToggle.isOn = false;
            CurrentCategory.CategoryToggle.StateChanged(false);
        }
        // disable always deactivated industry toggle if it's not required
        if (IndustryProfileToggle != null && categoryToggle != IndustryProfileToggle)
        {
            if (IndustryProfileToggle.CurrentToggle.isOn)
            {
                IndustryProfileToggle.CurrentToggle.isOn = false;
                IndustryProfileToggle.StateChanged(false);
            }
        }

        categoryToggle.CurrentToggle.isOn = true;
        categoryToggle.StateChanged(true);
    }

    /// <summary>
    /// Waits a frame after resetting the zoom so the layout is at scale 1. It then takes the view's
    /// centre in panel space, negating y because content hangs down from a top anchor. The content
    /// is shifted so that point lands at the viewport's centre. Example: a view centred at x 900
    /// with a viewport top-right corner at x 400 gives a content x of -500.
    /// </summary>
    private IEnumerator SnapViewToProject(UiProjectPosition projectView, RectTransform viewTransform)
    {
        //bad to reset on projectview, but if the view is not showing, we can't reliably get the right values later.
        ResetZoom();
        yield return new WaitForEndOfFrame();
        Vector2 projectViewSize = projectView.ProjectView != null ? projectView.ProjectView.MainPanel.sizeDelta : projectView.IndustryProfileView.MainPanel.sizeDelta;
        float viewX = viewTransform.anchoredPosition.x + projectViewSize.x / 2;
        float viewY = -viewTransform.anchoredPosition.y + projectViewSize.y / 2;
        float masterWidth = projectsPanel.sizeDelta.x;
        float masterHeight = projectsPanel.sizeDelta.y;
        float xPercent = 0;
        float yPercent = 0;
        if(masterWidth != 0)
        {
            xPercent = viewX / masterWidth;
        }
        if (masterHeight != 0)
        {
            yPercent = 1 - viewY / masterHeight;
        }
        Vector3[] viewportCorners = new Vector3[4];
        masterContentView.GetLocalCorners(viewportCorners);
        float viewportWidth = viewportCorners[2].x;
        float viewportHeight = viewportCorners[0].y;
        viewX = -viewX + viewportWidth / 2;
        viewY = viewY + viewportHeight / 2;
        yield return new WaitForEndOfFrame();
        projectScrollRect.content.localPosition = new Vector3(viewX, viewY, 0);
    }

    /// <summary>
    /// The industry view is created first so CreateProjectCategories can see whether
    /// IndustryProfileToggle exists.
    /// </summary>
    protected virtual void LoadPrefabs()
    {
        CreateIndustryProfileViews();
        CreateProjectCategories();
    }

    /// <summary>
    /// View that allows user to see current industry profile level.
    /// </summary>
    private void CreateIndustryProfileViews()
    {
        ProjectsDataBase projectsProvider = CurrentGlobalManager.Scenario.projectsAsset;
        if (projectsProvider == null || projectsProvider.IndustryProfileFullscreenView == null)
        {
            return;
        }
        // initialize toggle
        UiProjectCategoryToggle toggleIndustry = GetNewToggle();
        string value = LanguageManager.Instance.GetValue(projectsProvider.IndustryProfileCategoryNameKey);
        toggleIndustry.LoadContent(value, projectsProvider.IndustryProfileCategoryIcon);
        // spawn industry profile view
        UiIndustryProfileViewLoader industryProfile = Instantiate(projectsProvider.IndustryProfileFullscreenView);
        RectTransform rectTransform = SetAnchors(industryProfile.gameObject);
        industryProfile.LoadViews(this);
        // cross reference toggle and view.
        toggleIndustry.CategoryContent = rectTransform;
        toggleIndustry.IndustryProfileLoader = industryProfile;
        toggleIndustry.GameObjectToToggle = industryProfile.gameObject;
        // initialize toggle state
        toggleIndustry.CurrentToggle.isOn = true;
        toggleIndustry.StateChanged(true);
        IndustryProfileToggle = toggleIndustry;
    }

    /// <summary>
    /// Create categories/ project containers.
    /// </summary>
    private void CreateProjectCategories()
    {
        ProjectsDataBase projectsProvider = CurrentGlobalManager.Scenario.projectsAsset;
        if (projectsProvider == null)
        {
            return;
        }

        // only load first category if industry profile is not present.
        bool setCategoryState = IndustryProfileToggle == null;
        categoriesDictionary.Clear();
        // initialize all project categories
        for (int i = 0; i < projectsProvider.FullscreenCategoriesToLoad.Count; i++)
        {
            if (projectsProvider.FullscreenCategoriesToLoad[i] == null)
            {
                continue;
            }
            NationalProjects nationalCategory = projectsProvider.NationalProjects.ProjetCategories.Find(nationalProjects => nationalProjects.name == projectsProvider.FullscreenCategoriesToLoad[i].CategoryId);
            if (nationalCategory == null)
            {
                continue;
            }
            // get buttons
            UiProjectCategoryToggle toggleCategory = GetNewToggle();

            // spawn category containers
            UiProjectCategoryLoader projectCategory = Instantiate(projectsProvider.FullscreenCategoriesToLoad[i]);
            projectCategory.CategoryToggle = toggleCategory;
            // initialize references            
            SetAnchors(projectCategory.gameObject);
            toggleCategory.CategoryContent = projectCategory.GetComponent<RectTransform>();
            projectCategory.LoadProjectViews(this);
            toggleCategory.CategoryLoader = projectCategory;
            toggleCategory.LoadCategory(nationalCategory, projectCategory.gameObject);
            // set categories toggles
            toggleCategory.CurrentToggle.isOn = setCategoryState;
            toggleCategory.StateChanged(setCategoryState);
            loadedCategories.Add(projectCategory);
            if (!categoriesDictionary.ContainsKey(projectsProvider.FullscreenCategoriesToLoad[i].CategoryId))
            {
                categoriesDictionary.Add(projectCategory.CategoryId, toggleCategory);
            }
            // enable first category
            if (setCategoryState)
            {
                CurrentCategory = projectCategory;
                setCategoryState = false;
            }
        }

        if (projectsHierarchyView != null)
        {
            projectsHierarchyView.AddAvailableFilters(projectsProvider.ProjectsFiltersSettings);
        }
    }

    /// <summary>
    /// Returns null for a null object. Otherwise the object is parented under projectsPanel and
    /// pinned at the panel's top-left.
    /// </summary>
    private RectTransform SetAnchors(GameObject currentObject)
    {
        if (currentObject == null)
        {
            return null;
        }
        currentObject.transform.SetParent(projectsPanel);
        RectTransform currentRectTransform = currentObject.GetComponent<RectTransform>();
        if (currentRectTransform != null)
        {
            currentRectTransform.anchorMax = anchorPosition;
            currentRectTransform.anchorMin = anchorPosition;
            currentRectTransform.anchoredPosition = Vector2.zero;
            currentRectTransform.pivot = anchorPosition;
        }
        return currentRectTransform;
    }

    /// <summary>
    /// Each new toggle joins toggleGroup, so turning one on turns the others off.
    /// </summary>
    private UiProjectCategoryToggle GetNewToggle()
    {
        UiProjectCategoryToggle result = Instantiate(categoryButtonPrefab);
        result.MasterContent = projectsPanel;
        result.transform.SetParent(categoriesPanel);
        result.CurrentToggle.group = toggleGroup;
        toggleGroup.RegisterToggle(result.CurrentToggle);
        return result;
    }

    protected override void OnGuiUpdate()
    {
        slotsPanel.RefreshPanel();
    }
}
