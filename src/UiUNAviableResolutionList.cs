/*
 * Builds the list of resolutions the current player may propose, plus a banner saying why
 * proposing is blocked. UpdateMe first checks membership. A member sees a notice with a day count
 * when voting time has reached the next election time, after proposing, or while on proposer
 * cooldown; a non-member sees a separate element. It then refreshes the slots from
 * GetAvailableResolutions, hides any already active or proposed, and applies a pending selection
 * stored by SelectSpecificResolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiUNAviableResolutionList : UiUnBasicList {

    [SerializeField]
    private UiUNCurrentAviableResolution currentResolutionView;

    [SerializeField]
    private GameObject noneMemeberElement;

    [SerializeField]
    private GameObject alreadyVotingElement;
    [SerializeField]
    private Text alreadyVotingText;

    private ResolutionDefinition resToNextSelect;

    [SerializeField]
    string cadenceIsEndingSoonKey = "UNPROPOSITION_CADENCE_IS_ENDING_SOON";
    [SerializeField]
    string inCooldownKey = "UNPROPOSITION_IN_COOLDOWN";

    string cadenceIsEndingSoon = string.Empty;
    string inCooldownText = string.Empty;
    

    void Start()
    {
        // Both texts are format strings that receive the day count as {0}. They are loaded before
        // the first UpdateMe so the banner has text from the start.
        cadenceIsEndingSoon = LanguageManager.Instance.GetValue(cadenceIsEndingSoonKey);
        inCooldownText = LanguageManager.Instance.GetValue(inCooldownKey);
        UpdateMe();
    }

    public override bool SelectCurrentResolutionView(UiUNBasicView resolutionView) {
        return currentResolutionView.SelectResolutionView(resolutionView);
    }

    public void SelectSpecificResolution(ResolutionDefinition proposition) {
        resToNextSelect = proposition;
    }

    private void CheckForSelect(UiUNAviableResolutionView currRes) {
        if (resToNextSelect != null && currRes.CurrentResolution.ResolutionId == resToNextSelect.ResolutionId) {
            SelectResolutionView(currRes);
            resToNextSelect = null;
        }
    }

    public override void UpdateMe() {
        ResolutionsManager resManager = GlobalManager.Instance.resolutionsManager;
        bool isMember = resManager.IsMember(CurrentPlayer);

        if (isMember)
        {
            int votingTime = resManager.GetVotingTime();
            bool isCadenceEnding = votingTime >= resManager.NextElectionTime;
            bool alreadyProposed = resManager.AlreadyProposed(CurrentPlayer);

            int cooldown = resManager.GetProposerCooldown(CurrentPlayer);
            bool isInCooldown = cooldown > 0;

            bool showAlreadyVotingElement = alreadyProposed || isCadenceEnding || isInCooldown;
            alreadyVotingElement.gameObject.SetActive(showAlreadyVotingElement);
            noneMemeberElement.SetActive(false);


            // The cadence branch takes priority over the cooldown branch. It shows
            // NextElectionTime as the day count and ignores the cooldown.
            if (isCadenceEnding) {

                int days = resManager.NextElectionTime;
                alreadyVotingText.text = string.Format(cadenceIsEndingSoon, days.ToString());

            } else if (alreadyProposed || isInCooldown) {

                // The day count adds three parts: the remaining cooldown, the voting time of the
                // player's pending proposition if one exists, and, after proposing,
                // CooldownTimeAfterProposition. Cooldown 0, voting time 5 and 10 gives 15.
                int days = cooldown;
                ResolutionProposition prop = resManager.GetPropositionFromPlayer(CurrentPlayer);
                if (prop != null)
                {
                    days += prop.VotingTime;
                }

                if (alreadyProposed)
                {
                    days += resManager.CooldownTimeAfterProposition;
                }

                alreadyVotingText.text = string.Format(inCooldownText, days.ToString());
            }
        }
        else
        {
            alreadyVotingElement.gameObject.SetActive(false);
            noneMemeberElement.SetActive(true);
        }

        UpdateList(resManager);
    }

    private void UpdateList(ResolutionsManager resolutionsManager)
    {
        var availableResolutions = GlobalManager.Instance.resolutionsManager.GetAvailableResolutions();

        // Slots beyond the number of available resolutions are hidden in the loop below.
        int count = availableResolutions.Count - resolutionsSlots.Count;
        AddResolutionsViews(count);

        for (int i = 0; i < resolutionsSlots.Count; ++i) {
            var currSlot = resolutionsSlots[i];
            var realSlot = (UiUNAviableResolutionView)currSlot;

            if (i < availableResolutions.Count) {
                var currResolution = availableResolutions[i];

                //Do not show if resolution is already active or already proposed
                if (!resolutionsManager.ResoutionIsActive(currResolution) && !resolutionsManager.CheckIfResolutionProposed(currResolution))
                {
                    realSlot.UpdateResolution(currResolution);
                    currSlot.gameObject.SetActive(true);
                    // A pending selection is matched only against visible slots, so a resolution
                    // that is already active or proposed is never selected here.
                    CheckForSelect(realSlot);
                }
                else
                {
                    currSlot.gameObject.SetActive(false);
                }
                
            } else {
                currSlot.gameObject.SetActive(false);
            }
        }
    }
}
