/*
 * A row in the proposable-resolutions list that shows a name and effect icons. It greys itself out
 * when the current player cannot propose or cannot afford this resolution.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiUNAviableResolutionView : UiUNBasicView {

    [SerializeField]
    private Text resolutionName;

    [SerializeField]
    private Transform effectListRoot;
    [SerializeField]
    private UiEffectIcon effectPrafab;

    private List<UiEffectIcon> effects = new List<UiEffectIcon>();
    /// <summary>
    /// Set by UpdateResolution and read by DeactiveColor to choose white or gray.
    /// </summary>
    public bool IsInactive { get; set; }

    protected override void Awake() {
        base.Awake();   
    }

    public void UpdateResolution(ResolutionDefinition resolution) {
        CurrentResolution = resolution;

        resolutionName.text = CurrentResolution.ResolutionName;

        UpdateEffectsIcons(CurrentResolution.EffectsToDisplay, effects, effectPrafab, effectListRoot);

        var mngr = GlobalManager.Instance.resolutionsManager;
        if (mngr.CheckIfCanPropose(CurrentPlayer) && CurrentResolution.CanAffordToPropose(CurrentPlayer))
        {
            IsInactive = false;
        }
        else
        {
            IsInactive = true;
        }

        // The selected row keeps its highlight; only the other rows get their idle color reset.
        if (ParentList.SelectedResolution != this) {
            DeactiveColor();
        }
    }

    /// <summary>
    /// Replaces the base white idle color, so an unavailable row stays gray when it is not
    /// selected.
    /// </summary>
    public override void DeactiveColor() {
        if (!IsInactive)
        {
            background.color = Color.white;
        }
        else
        {
            background.color = Color.gray;
        }
    }
}
