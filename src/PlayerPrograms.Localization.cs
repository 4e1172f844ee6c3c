/*
 * Resolves the localized strings for the unique-project popup once, from the scenario's national
 * projects list, and keeps the language manager for later lookups.
 */
using UnityEngine;

public partial class PlayerPrograms
{
    public LanguageManager Localizer { get; private set; }

    private string UniqueProjectPopupTitle { get; set; }

    private string UniqueProjectSomeoneElseKey { get; set; }

    private string UniqueProjectSuccessKey { get; set; }

    private void LoadLocalization()
    {
        Localizer = LanguageManager.Instance;
        NationalProjectsList projectsList = GlobalManager.Instance.Scenario.projectsAsset.NationalProjects;
        // The stored values are already localized text; UniqueProjectSomeoneElseKey is later used
        // as a format string.
        UniqueProjectPopupTitle = Localizer.GetValue(projectsList.UniqueProjectPopupTitle);
        UniqueProjectSomeoneElseKey = Localizer.GetValue(projectsList.UniqueProjectImplementedByOther);
        UniqueProjectSuccessKey = Localizer.GetValue(projectsList.UniqueProjectImplementedSuccess);
    }
}
