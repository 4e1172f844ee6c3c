/*
 * Lets the player choose, for the country selected through the camera controller, between the
 * scenario's default goal and the country's additional task managers. Update polls the selected
 * player and shows the panel when one is selected, limited to available countries in a
 * non-tutorial demo. It calls LoadPlayer when the selection changes or CountryTaskChanged is set.
 * LoadPlayer hides the pooled task toggles, refills them from reused or new instances, shows the
 * default toggle only when there is a choice, and selects a starting option. OnOptionValueChange
 * then copies the chosen manager's id into the country's AdditionalTasksId, or clears it for the
 * default, and updates the title and description.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiScenarioSettings : MonoBehaviour
{
    [SerializeField]
    private GameObject mainPanel;

    [SerializeField]
    private Transform optionsPanel;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private ToggleGroup toggleGroup;

    [SerializeField]
    private UiScenarioOptionToggle togglePrefab;

    [SerializeField]
    private Scrollbar slider;

    /// <summary>
    /// When true, the next Update reloads the options even if the selected player is unchanged;
    /// LoadPlayer clears it.
    /// </summary>
    public static bool CountryTaskChanged = false;

    /// <summary>
    /// Pool of task-manager toggles; the default toggle is kept out of it so reuse never takes it.
    /// </summary>
    private List<UiScenarioOptionToggle> togglesList = new List<UiScenarioOptionToggle>();
    private UiScenarioOptionToggle DefaultToggle { get; set; }

    private CameraController CamSelector { get; set; }
    private GlobalPlayer CurrentPlayer { get; set; }
    private CountryTaskManager CurrentTaskManager { get; set; }

    /// <summary>
    /// The first active toggle that is on decides. The default toggle is not in the list, so
    /// choosing it leads to the branch that clears AdditionalTasksId and shows the default text.
    /// </summary>
    public void OnOptionValueChange()
    {
        if (CurrentPlayer == null)
            return;

        Country CurrCountry = null;
        CountryTaskManager TaskManager = null;
        for (int i = 0; i < togglesList.Count; i++)
        {
            var toggle = togglesList[i];
            if (toggle != null && toggle.gameObject.activeSelf && toggle.CurrentToggle.isOn)
            {
                CurrCountry = toggle.CurrentCountry;
                TaskManager = toggle.CurrentTasksManager;
                break;
            }
        }

        Country currentcountry = CurrentPlayer.Country;
        if (TaskManager != null)
        {
            LanguageManager lm = LanguageManager.Instance;
            titleText.text = lm.GetValue(TaskManager.ManagerTitleKey);
            descriptionText.text = lm.GetValue(TaskManager.ManagerDescriptionKey);

            currentcountry.AdditionalTasksId = TaskManager.ManagerId;
            CurrentTaskManager = TaskManager;
        }
        else
        {
            currentcountry.AdditionalTasksId = string.Empty;

            LoadDefaultScenarioText();
            CurrentTaskManager = null;
        }
    }

    void Start()
    {
        GlobalManager gm = GlobalManager.Instance;
        CamSelector = gm.camSelector;

        // In demo mode no default toggle is created, so DefaultToggle stays null.
        bool isInDempMode = GlobalManager.Instance.DemoOptions.IsDemoMode;
        if (!isInDempMode)
        {
            DefaultToggle = GetNewOptionToggle(false);
            DefaultToggle.LoadEndGameSettings(gm.Scenario.GameEndSettings, GlobalManager.Instance.Scenario);
        }
    }

    /// <summary>
    /// Turns on the first pooled toggle and applies the choice at once.
    /// </summary>
    public void ClickAdditionalFirstToggle()
    {
        if (togglesList.Count > 0)
        {
            UiScenarioOptionToggle toggle = togglesList[0];
            toggle.CurrentToggle.isOn = true;
            OnOptionValueChange();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (CamSelector != null)
        {
            GlobalPlayer selectedPlayer = CamSelector.SelectedPlayer;
            bool availableCountry = selectedPlayer != null;
            bool isInDempMode = GlobalManager.Instance.DemoOptions.IsDemoMode;

            // Outside demo mode or in a tutorial the panel follows whether a player is selected;
            // in a demo it opens only for countries the demo allows.
            if (!isInDempMode || GlobalManager.Instance.Scenario.isTutorial)
            {
                SetObjectActive(mainPanel, availableCountry);
            }
            else if (availableCountry)
            {
                SetObjectActive(mainPanel, GlobalManager.Instance.DemoOptions.IsCountryAvailable(selectedPlayer.Country.id, GlobalManager.Instance.Scenario.id));
            }

            // Reloads only on a new selection or a pending CountryTaskChanged, not every frame.
            if (availableCountry)
                if (selectedPlayer != CurrentPlayer || CountryTaskChanged)
                {
                    CurrentPlayer = selectedPlayer;
                    LoadPlayer();
                }
        }
    }

    private void LoadPlayer()
    {
        if (CurrentPlayer == null)
            return;

        CountryTaskChanged = false;
        Country currentCountry = CurrentPlayer.Country;
        // The country starts on the default goal until a task option is chosen.
        currentCountry.AdditionalTasksId = string.Empty;

        SetAllTogglesActive(false);

        Scenario.AdditionalCountriesToChoose curractionalCountry = GlobalManager.Instance.Scenario.GetCurrAdditionalCountriesSettings();

        var AdditionalTask = currentCountry.AdditionalTasks;
        for (int i = 0; i < AdditionalTask.Count; i++)
        {
            CountryTaskManager manager = AdditionalTask[i];
            if (manager != null)
            {
                // A manager is listed when no additional-countries setting exists, when its
                // TargetScenarioFold matches that setting's id, or when it names no fold.
                if (curractionalCountry == null || manager.TargetScenarioFold == curractionalCountry.id || string.IsNullOrEmpty(manager.TargetScenarioFold))
                {
                    UiScenarioOptionToggle toggle = GetEmptyToggle();
                    toggle.LoadTaskManager(manager, currentCountry, this, GlobalManager.Instance.Scenario);
                }
            }
        }


        bool tutorial = GlobalManager.Instance.Scenario.isTutorial;
        bool demoMode = GlobalManager.Instance.DemoOptions.IsDemoMode;
        // Counts every non-null manager, including those skipped by the fold filter above.
        bool additional = AdditionalTask.FindAll(obj => obj != null).Count > 0;

        // The default toggle appears only when there is an alternative to choose.
        if (DefaultToggle != null)
            SetObjectActive(DefaultToggle.gameObject, additional);

        if (!tutorial)
        {
            // non tutorial scenario
            LoadDefaultScenarioText();
            if (additional)
            {
                // In demo mode the first pooled toggle not marked unavailable is selected instead
                // of the default, and the choice is applied at once. NotifyToggleOn makes the
                // group turn the other toggles off.
                var Toggle = DefaultToggle;

                var FindToggle = togglesList.Find(obj => !obj.NotAviable);
                if (FindToggle != null && demoMode && FindToggle.CurrentToggle != null)
                {
                    Toggle = FindToggle;
                }

                if (Toggle != null && Toggle.CurrentToggle != null)
                {
                    Toggle select = Toggle.CurrentToggle;
                    select.isOn = true;
                    select.group.NotifyToggleOn(select);
                }

                if (demoMode)
                {
                    OnOptionValueChange();
                }
            }
        }
        else
        {
            if (additional)
            {
                // Tutorials drop the default option and force the first active task toggle on,
                // applying it immediately.
                if (DefaultToggle != null)
                    SetObjectActive(DefaultToggle.gameObject, false);

                var Toggle = togglesList.Find(obj => obj.gameObject.activeSelf);
                if (Toggle != null)
                {
                    Toggle select = Toggle.CurrentToggle;
                    select.isOn = true;
                    select.group.NotifyToggleOn(select);

                    OnOptionValueChange();
                }
            }
        }

        // Resets the options scrollbar to value 1 after the list is rebuilt.
        if (slider != null)
            slider.value = 1;
    }

    /// <summary>
    /// Uses the scenario's end-game texts as given, or, for countries with a custom description,
    /// looks up their keys through the language manager; needs CurrentPlayer set.
    /// </summary>
    private void LoadDefaultScenarioText()
    {
        EndGameSettings gameSettings = GlobalManager.Instance.Scenario.GameEndSettings;
        Country currentCountry = CurrentPlayer.Country;
        if (!currentCountry.UseCustomScenarioDescription)
        {
            descriptionText.text = gameSettings.ScenarioDescription;
            titleText.text = gameSettings.ScenarioTitle;
        }
        else
        {
            LanguageManager lm = LanguageManager.Instance;
            descriptionText.text = lm.GetValue(currentCountry.CustomDescriptionDefaultScenario);
            titleText.text = lm.GetValue(currentCountry.CustomTitleDefaultScenario);
        }
    }

    /// <summary>
    /// Reuses a hidden pooled toggle when there is one, otherwise instantiates a new one and adds
    /// it to the pool.
    /// </summary>
    private UiScenarioOptionToggle GetEmptyToggle()
    {
        var Toggle = togglesList.Find(obj => !obj.gameObject.activeSelf);
        if (Toggle != null)
        {
            SetObjectActive(Toggle.gameObject, true);
            return Toggle;
        }

        Toggle = GetNewOptionToggle(true);
        return Toggle;
    }


    /// <summary>
    /// Places the clone under optionsPanel at unit scale and registers it in the toggle group so
    /// turning one option on can switch the others off; addToList is false only for the default
    /// toggle.
    /// </summary>
    private UiScenarioOptionToggle GetNewOptionToggle(bool addToList)
    {
        UiScenarioOptionToggle currentToggle = Instantiate(togglePrefab);
        currentToggle.transform.SetParent(optionsPanel);
        currentToggle.transform.localScale = Vector3.one;
        if (addToList)
            togglesList.Add(currentToggle);

        Toggle toggle = currentToggle.CurrentToggle;
        toggle.group = toggleGroup;
        toggleGroup.RegisterToggle(toggle);
        return currentToggle;
    }

    private void SetAllTogglesActive(bool isActive)
    {
        for (int i = 0; i < togglesList.Count; i++)
        {
            UiScenarioOptionToggle currentToggle = togglesList[i];
            if (currentToggle != null)
            {
                SetObjectActive(currentToggle.gameObject, isActive);
            }
        }
    }

    /// <summary>
    /// Ignores null objects and changes the state only when it differs.
    /// </summary>
    private void SetObjectActive(GameObject currentObject, bool isActive)
    {
        if (currentObject != null && currentObject.activeSelf != isActive)
        {
            currentObject.SetActive(isActive);
        }
    }
}
