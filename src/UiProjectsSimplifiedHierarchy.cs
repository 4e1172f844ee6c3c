/*
 * Lists the projects of one category as a flat, sortable and filterable list in a scrolling view.
 * LoadCategory clears the list and walks each top-level definition depth-first through
 * LoadProjects. A project is kept only if the player's Project supports every effect in
 * effectFilters. The views are then refreshed and the last sort is applied again. The filter
 * dropdown, AddFilter, RemoveFilter and OnEnable all rebuild the list through ReloadCategory.
 * InitEvents must be called to hook the player's project-change event, which reloads the shown
 * element views.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Different type of project view from the base gallery it can be seen when animation level of details is low.
/// </summary>
public class UiProjectsSimplifiedHierarchy : UiScrollingView<UiProjectDefinitionContainer>
{
    /// <summary>
    /// Set before the ValuesList check in LoadCategory, so a category given before the list exists
    /// is still remembered for ReloadCategory.
    /// </summary>
    public NationalProjects CurrentCategory { get; set; }

    [SerializeField]
    private Dropdown filtersTransform;
    /// <summary>
    /// Filled by AddAvailableFilters; OnFilterChange reads the dropdown's option index straight
    /// into this list.
    /// </summary>
    private List<ProjectsFilterSettings> FiltersList { get; set; }

    [SerializeField]
    private List<ParameterProvider.ParameterMappingType> effectFilters;
    [SerializeField]
    private UiProjectsFilter filterPrefab;

    /// <summary>
    /// Max project index
    /// </summary>
    private int projectIndex = 0;
    /// <summary>
    /// List of buttons attached to filtering perpuses
    /// </summary>
    private List<UiProjectsFilter> filtersList = new List<UiProjectsFilter>();

    /// <summary>
    /// We need to keep information about last used sorting to resort it when needed.
    /// </summary>
    private int lastSortColumn = -1;

    /// <summary>
    /// A null category is ignored and the previous one stays current.
    /// </summary>
    public void LoadCategory(NationalProjects categoryToLoad)
    {
        if (categoryToLoad == null)
        {
            return;
        }

        CurrentCategory = categoryToLoad;
        if (ValuesList == null)
        {
            return;
        }

        // Cleared first so a reload does not stack duplicates onto the old entries.
        ValuesList.Clear();
        for (int i = 0; i < CurrentCategory.definitions.Count; i++)
        {
            LoadProjects(CurrentCategory.definitions[i]);
        }
        RefreshViews();
        if (lastSortColumn >= 0)
        {
            SortValues(ValuesList, lastSortColumn, SortAscending);
        }
    }

    /// <summary>
    /// Removing the handler before adding it keeps a repeated call from subscribing twice.
    /// </summary>
    public void InitEvents()
    {
        PlayerPrograms programs = GlobalManager.Instance.Player.Programs;
        programs.OnProjectChange -= OnProjectChange;
        programs.OnProjectChange += OnProjectChange;
    }

    public void ReloadCategory()
    {
        if (CurrentCategory != null)
        {
            LoadCategory(CurrentCategory);
        }
    }

    /// <summary>
    /// Column 0 sorts by ProjectName and column 1 by Position. Any other column leaves the order
    /// unchanged but is still stored as lastSortColumn.
    /// </summary>
    protected override void SortValues(List<UiProjectDefinitionContainer> valuesToSort, int sortColumn, bool ascending)
    {
        SortAscending = ascending;
        lastSortColumn = sortColumn;
        switch (sortColumn)
        {
            case 0:
                {
                    valuesToSort.Sort(SortByName);
                    break;
                }

            case 1:
                {
                    valuesToSort.Sort(SortByStruct);
                    break;
                }
        }
    }

    /// <summary>
    /// The project argument is only checked for null. Every view with a non-negative Index is
    /// reloaded with LoadElement(null), whichever project changed.
    /// </summary>
    private void OnProjectChange(Project project)
    {
        if (project == null || AvailableObjects == null)
        {
            return;
        }

        for (int i = 0; i < AvailableObjects.Count; i++)
        {
            IUiScrollingElement<UiProjectDefinitionContainer> view = AvailableObjects[i];
            if (view == null || view.Index <0)
            {
                continue;
            }
            view.LoadElement(null);
        }
    }

    /// <summary>
    /// Pre-order recursion: a definition is added before its children. Children are still visited
    /// when the parent is filtered out, but not when the player has no Project for the parent.
    /// Example: A fails a filter and its child B passes, so only B is added.
    /// </summary>
    private void LoadProjects(ProjectDefinition projectDefinition)
    {
        if (projectDefinition == null)
        {
            return;
        }

        bool isVisible = true;
        Project project = GlobalManager.Instance.Player.Programs.GetProject(projectDefinition.name);

        if (project == null)
        {
            return;
        }
        for (int i = 0; i < effectFilters.Count; i++)
        {
            if (!project.IsEffectAvailable(effectFilters[i]))
            {
                isVisible = false;
                break;
            }
        }

        if (isVisible)
        {
            AddElement(new UiProjectDefinitionContainer(projectDefinition, projectIndex++));
        }

        for (int i = 0; i < projectDefinition.list.Count; i++)
        {
            LoadProjects(projectDefinition.list[i]);
        }
    }

    /// <summary>
    /// Option labels come from localised FilterTextKey values plus an icon, one option per settings
    /// entry in the same order. An empty list hides the dropdown and registers no listener.
    /// </summary>
    public void AddAvailableFilters(List<ProjectsFilterSettings> filterSettingsList)
    {
        if(filterSettingsList == null|| filtersTransform == null)
        {
            return;
        }

        FiltersList = filterSettingsList;
        LanguageManager languageManager = LanguageManager.Instance;
        List<Dropdown.OptionData> optionList = new List<Dropdown.OptionData>();
        for (int i = 0; i < filterSettingsList.Count; i++)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(languageManager.GetValue(filterSettingsList[i].FilterTextKey), filterSettingsList[i].IconSprite);
            optionList.Add(optionData);
        }

        if (optionList.Count > 0)
        {
            filtersTransform.gameObject.SetActive(true);
            filtersTransform.AddOptions(optionList);
            filtersTransform.onValueChanged.AddListener(OnFilterChange);
        }
        else
        {
            filtersTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reloads even when filterType was not in the list.
    /// </summary>
    public void RemoveFilter(ParameterProvider.ParameterMappingType filterType)
    {
        effectFilters.Remove(filterType);
        ReloadCategory();
    }

    /// <summary>
    /// A filter already present causes no change and no reload.
    /// </summary>
    public void AddFilter(ParameterProvider.ParameterMappingType filterType)
    {
        if (!effectFilters.Contains(filterType))
        {
            effectFilters.Add(filterType);
            ReloadCategory();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        ReloadCategory();
    }

    /// <summary>
    /// The chosen option replaces all filters with its single effect. An INVALID_MAP option leaves
    /// the list empty, which shows every project.
    /// </summary>
    private void OnFilterChange(int filterIndex)
    {
        if (FiltersList == null)
        {
            return;
        }
        effectFilters.Clear();
        ProjectsFilterSettings projectsFilterSettings = FiltersList[filterIndex];
        if (projectsFilterSettings.EffectType != ParameterProvider.ParameterMappingType.INVALID_MAP)
        {
            effectFilters.Add(projectsFilterSettings.EffectType);
        }
        ReloadCategory();
    }

    private int SortByName(UiProjectDefinitionContainer firstDefinition, UiProjectDefinitionContainer secondDefinition)
    {
        string firstText = firstDefinition.ProjectName;
        string secondText = secondDefinition.ProjectName;
        return CompareString(firstText, secondText);
    }

    /// <summary>
    /// Orders by Position through the base CompareInt helper.
    /// </summary>
    private int SortByStruct(UiProjectDefinitionContainer firstDefinition, UiProjectDefinitionContainer secondDefinition)
    {
        int firstData = firstDefinition.Position;
        int secondData = secondDefinition.Position;
        return CompareInt(firstData, secondData);
    }
}
