/*
 * Represents one option in the scenario settings list, either the default end-game goal or a
 * country task manager. Each load method sets the icon and tooltip text, marks the option
 * unavailable in demo mode where needed and colors the toggle to match. Only LoadTaskManager
 * stores the task manager, country and owning panel that UiScenarioSettings reads back and that
 * OnValueChange needs to forward toggle changes.
 */
using UnityEngine;
using UnityEngine.UI;


public class UiScenarioOptionToggle : UiBasicView
{
    [SerializeField]
    private Toggle currentToggle;

    [SerializeField]
    private Image optionImage;

    private bool notAviableInDemo;

    public CountryTaskManager CurrentTasksManager { get; private set; }
    public Country CurrentCountry { get; private set; }
    public UiScenarioSettings CurrentScenarioSettings { get; private set; }
    public Toggle CurrentToggle { get { return currentToggle; } }
    public string TextToShow { get; private set; }
    public bool NotAviable { get { return notAviableInDemo; } }


    public void LoadEndGameSettings(EndGameSettings settings, Scenario currentScenario)
    {
        optionImage.sprite = settings.ScenarioDefaultIcon;
        TextToShow = settings.ScenarioTitle;
        DemoOptions demoOptions = GlobalManager.Instance.DemoOptions;

        // In demo mode every non-tutorial scenario makes the default option unavailable, and the
        // demo colors replace white and green.
        if (!currentScenario.isTutorial && demoOptions.IsDemoMode)
        {
            notAviableInDemo = true;
            currentToggle.image.color = demoOptions.ButtonColor;
            currentToggle.graphic.color = demoOptions.ActiveSelectionColor;
        }
        else
        {
            notAviableInDemo = false;
            currentToggle.image.color = Color.white;
            currentToggle.graphic.color = Color.green;
        }
    }

    public void LoadTaskManager(CountryTaskManager taskManager, Country currentCountry, UiScenarioSettings currentScenarioSettings, Scenario currentScenario)
    {
        CurrentTasksManager = taskManager;
        CurrentCountry = currentCountry;
        CurrentScenarioSettings = currentScenarioSettings;

        optionImage.sprite = CurrentTasksManager.ManagerIcon;
        TextToShow = LanguageManager.Instance.GetValue(CurrentTasksManager.ManagerTitleKey);

        DemoOptions demoOptions = GlobalManager.Instance.DemoOptions;
        // Availability is checked per manager, country and scenario; tutorials never mark a task
        // manager unavailable.
        if (!currentScenario.isTutorial && !demoOptions.IsCountryTasksManagerAvailable(CurrentTasksManager.ManagerId, CurrentCountry.id, currentScenario.id))
        {
            notAviableInDemo = true;
            currentToggle.image.color = demoOptions.ButtonColor;
            currentToggle.graphic.color = demoOptions.ActiveSelectionColor;
        }
        else
        {
            notAviableInDemo = false;
            currentToggle.image.color = Color.white;
            currentToggle.graphic.color = Color.green;
        }
    }

    /// <summary>
    /// Default-option toggles have no settings panel, so their changes are not forwarded from here.
    /// </summary>
    public void OnValueChange()
    {
        if (CurrentScenarioSettings != null)
            CurrentScenarioSettings.OnOptionValueChange();
    }

    protected override bool SetupTooltip()
    {
        CurrTooltip.Clear();
        CurrTooltip.SetLine(string.Empty);
        CurrTooltip.AddLine(TextToShow);
        return true;
    }
}
