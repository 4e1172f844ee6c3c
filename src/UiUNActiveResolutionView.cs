/*
 * One row in the approved-resolutions list. It shows the resolution's name, its duration when it
 * has one, and its effect icons. Its close button appears only when the resolutions manager allows
 * a cancel to be proposed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiUNActiveResolutionView : UiUNBasicView
{
    [SerializeField]
    private Text resolutionName;
    [SerializeField]
    private Text durationTime;
    [SerializeField]
    private GameObject durationObject;
    [SerializeField]
    private GameObject closeResolutionButton;

    [SerializeField]
    private Transform effectListRoot;
    [SerializeField]
    private UiEffectIcon effectPrafab;

    [SerializeField]
    private string durationKey = "DURATION";
    private string durationText;

    private List<UiEffectIcon> effects = new List<UiEffectIcon>();

    private void Start()
    {
        // The localized label is read once in Start, so a row updated before Start runs formats
        // its duration with an empty prefix.
        durationText = LanguageManager.Instance.GetValue(durationKey);
    }

    public void UpdateResolution(ResolutionProposition resolution)
    {
        // Stored first because every later step reads from CurrentActiveResolution.
        CurrentActiveResolution = resolution;

        resolutionName.text = CurrentActiveResolution.ResolutionName;

        var hasDuration = CurrentActiveResolution.HasDuration;
        durationObject.SetActive(hasDuration);

        if (hasDuration) {
            // A label "Duration" with TimeDuration 12 gives "Duration 12".
            durationTime.text = string.Format("{0} {1}", durationText, CurrentActiveResolution.TimeDuration.ToString());
        }

        UpdateEffectsIcons(CurrentActiveResolution.EffectsToDisplay, effects, effectPrafab, effectListRoot);

        UpdateCancelButton();
    }

    private void UpdateCancelButton()
    {
        var resManager = GlobalManager.Instance.resolutionsManager;
        if (resManager.CheckIfCancelCanBeProposed(CurrentActiveResolution))
        {
            closeResolutionButton.gameObject.SetActive(true);
        }
        else
        {
            closeResolutionButton.gameObject.SetActive(false);
        }
    }
}
