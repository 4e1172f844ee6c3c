using System;
using UnityEngine;

/// <summary>
/// When and how a scenario ends: the end date and the texts of the end window.
/// </summary>
[Serializable]
public class EndGameSettings
{
    [SerializeField]
    private int dayWhenGameEnds;
    [SerializeField]
    private int monthWhenGameEnds;
    [SerializeField]
    private int yearWhenGameEnds;
    [SerializeField]
    private string successTitleKey = string.Empty;
    [SerializeField]
    private string successTextKey = string.Empty;
    [SerializeField]
    private string failTitleKey = string.Empty;
    [SerializeField]
    private string failTextKey = string.Empty;
    [SerializeField]
    private string scenarioTitleKey = string.Empty;
    [SerializeField]
    private string scenarioDescriptionKey = string.Empty;
    [SerializeField]
    private Sprite scenarioDefaultIcon;

    public int DayWhenGameEnds { get { return dayWhenGameEnds; } set { dayWhenGameEnds = value; } }
    public int MonthWhenGameEnds { get { return monthWhenGameEnds; } set { monthWhenGameEnds = value; } }
    public int YearWhenGameEnds { get { return yearWhenGameEnds; } set { yearWhenGameEnds = value; } }
    public string SuccessTitleKey { get { return successTitleKey; } set { successTitleKey = value; } }
    public string SuccessTextKey { get { return successTextKey; } set { successTextKey = value; } }
    public string FailTitleKey { get { return failTitleKey; } set { failTitleKey = value; } }
    public string FailTextKey { get { return failTextKey; } set { failTextKey = value; } }
    public Sprite ScenarioDefaultIcon { get { return scenarioDefaultIcon; } }

    /// <summary>Localized title of the default scenario.</summary>
    public string ScenarioTitle { get { return LanguageManager.Instance.GetValue(scenarioTitleKey); } }

    /// <summary>Localized description of the default scenario.</summary>
    public string ScenarioDescription { get { return LanguageManager.Instance.GetValue(scenarioDescriptionKey); } }

    /// <summary>Game day of the end date, set by CalculateEndTime.</summary>
    public int DayWhenEnd { get; private set; }

    /// <summary>
    /// The end date as an absolute game day: today plus the days left to it.
    /// </summary>
    public void CalculateEndTime()
    {
        Timer timer = GlobalManager.Instance.timer;
        DayWhenEnd = timer.GetCurentTime() + timer.GetDaysToDate(yearWhenGameEnds, monthWhenGameEnds, dayWhenGameEnds);
    }

    /// <summary>Localized texts of the end window, set by LoadLocalization.</summary>
    public string SuccessTitle { get; private set; }
    public string SuccessText { get; private set; }
    public string FailTitle { get; private set; }
    public string FailText { get; private set; }

    /// <summary>
    /// Looks up the end window's texts from their keys in the current language.
    /// </summary>
    public void LoadLocalization()
    {
        LanguageManager languageManager = LanguageManager.Instance;
        SuccessTitle = languageManager.GetValue(successTitleKey);
        SuccessText = languageManager.GetValue(successTextKey);
        FailTitle = languageManager.GetValue(failTitleKey);
        FailText = languageManager.GetValue(failTextKey);
    }
}
