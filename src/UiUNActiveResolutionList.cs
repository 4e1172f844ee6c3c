/*
 * Keeps the list of approved resolutions in step with the resolutions manager, reusing slot views
 * from refresh to refresh. A selection can be deferred until the next refresh finds the matching
 * slot. SelectInActiveList passes the currently selected active slot to the nations window's
 * voting list, so that list can select it.
 */
using UnityEngine;

public class UiUNActiveResolutionList : UiUnBasicList {

    [SerializeField]
    private UiUNCurrentActiveResolution currentResolutionView;

    private ResolutionProposition resToNextSelect;

    public override bool SelectCurrentResolutionView(UiUNBasicView resolutionView) {
        return currentResolutionView.SelectResolutionView(resolutionView);
    }

    public override void UpdateMe() {
        var approvedResolutions = GlobalManager.Instance.resolutionsManager.ApprovedResolutions;

        // Slots beyond the number of resolutions are kept and hidden in the loop below.
        int count = approvedResolutions.Count - resolutionsSlots.Count;
        AddResolutionsViews(count);

        for (int i = 0; i < resolutionsSlots.Count; i++) {
            var currSlot = resolutionsSlots[i];
            var realSlot = (UiUNActiveResolutionView)currSlot;

            if (i < approvedResolutions.Count) {
                var currResolution = approvedResolutions[i];

                realSlot.UpdateResolution(currResolution);
                currSlot.gameObject.SetActive(true);

                CheckForSelect(realSlot);

            } else {
                currSlot.gameObject.SetActive(false);
            }
        }
    }

    public void SelectSpecificResolution (ResolutionProposition proposition) {
        // Only stores the target. The actual selection happens in CheckForSelect during a later
        // UpdateMe, matched by ResolutionId.
        resToNextSelect = proposition;
    }

    private void CheckForSelect (UiUNActiveResolutionView currRes) {
        if(resToNextSelect != null && currRes.CurrentActiveResolution.ResolutionId == resToNextSelect.ResolutionId) {
            SelectResolutionView(currRes);
            // Cleared after the first match, so a pending selection fires once.
            resToNextSelect = null;
        }
    }

    public void SelectInActiveList(UiUNBasicView slot) {
        var nationsWindow = UnityUiRoot.Instance.UnityNationsWindow;

        // Forwards only when the slot is visible, holds an active resolution and is the view
        // currently selected in the nations window.
        if(slot.gameObject.activeSelf && slot.CurrentActiveResolution != null && slot == nationsWindow.SelectedResolutionView) {
            nationsWindow.VotingList.SelectSpecificResolution(slot.CurrentActiveResolution);
        }
    }
}
