/*
 * Detail panel for a resolution the player may propose. SelectResolutionView fills in text,
 * duration, cooldown, required support, money and action-point costs against what the player
 * holds, and effect icons. It enables the propose button only when proposing is allowed and
 * affordable. ProposeResolution opens the confirm popup, and its confirm either submits a
 * proposition targeting every country or, for player-chosen targets, opens the country selector.
 * The selector's answer comes back to ProposeResolutionWithTarget.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiUNCurrentAviableResolution : MonoBehaviour {

    [SerializeField]
    private Text resolutionName;
    [SerializeField]
    private Text desctiptionName;

    [SerializeField]
    private Text duration;
    [SerializeField]
    private GameObject durationObject;

    [SerializeField]
    private Text money;
    [SerializeField]
    private Text ap;

    [SerializeField]
    private Text cooldownLabel;
    [SerializeField]
    private GameObject cooldownObject;
    
    [SerializeField]
    private Slider requireSupportValue;
    [SerializeField]
    private Text requireSupport;

    [SerializeField]
    private Button proposeButton;

    [SerializeField]
    private string durationLocalizationKey = "DAYS_LEFT";

    [SerializeField]
    private Transform effectListRoot;
    [SerializeField]
    private UiEffectIcon effectPrafab;

    private ResolutionDefinition currentResolution;
    private string durationText;

    private List<UiEffectIcon> effects = new List<UiEffectIcon>();

    public ResolutionDefinition CurrentResolution {
        get {
            return currentResolution;
        }
        set {
            currentResolution = value;
        }
    }

    /// <summary>
    /// Reads GlobalManager on each access, so it always gives the player current at that moment.
    /// </summary>
    private GlobalPlayer CurrentPlayer {
        get { return GlobalManager.Instance.Player; }
    }

    private void Start() {
        durationText = LanguageManager.Instance.GetValue(durationLocalizationKey);
    }

    public bool SelectResolutionView(UiUNBasicView resolutionView) {
        currentResolution = resolutionView.CurrentResolution;
        if (currentResolution == null) {
            return false;
        }

        resolutionName.text = currentResolution.ResolutionName;
        desctiptionName.text = currentResolution.ResolutionText;
        UpdateDuration(currentResolution);
        UpdateCooldown();

        // RequiredSupport is treated as a percentage: 60 sets the slider to 0.6 and the label to
        // "60%".
        requireSupportValue.value = currentResolution.RequiredSupport * 0.01f;
        requireSupport.text = string.Format("{0}%", currentResolution.RequiredSupport.ToString());

        // Each cost is compared with the player's current amount of that resource.
        SetLabelValue(currentResolution.PropositionCost, CurrentPlayer.Economy.Money.ParameterValue, money);
        SetLabelValue(currentResolution.ActionPointsPropositionCost, CurrentPlayer.ActionPoints.ParameterValue, ap);

        UpdateEffectsIcons();

        ResolutionsManager resManager = GlobalManager.Instance.resolutionsManager;
        if (resManager.CheckIfCanPropose(CurrentPlayer) && currentResolution.CanAffordToPropose(CurrentPlayer)) {
            proposeButton.targetGraphic.color = Color.white;
            proposeButton.enabled = true;
        }
        else {
            proposeButton.targetGraphic.color = Color.gray;
            proposeButton.enabled = false;
        }
        return true;
    }

    private void UpdateDuration(ResolutionDefinition currResolution) {
        bool hasDuration = currResolution.HasDuration;
        durationObject.SetActive(hasDuration);
        if (hasDuration) {
            // Here the number comes before the localized label, the reverse of the active panel.
            duration.text = string.Format("{0} {1}", currResolution.TimeDuration.ToString(), durationText);
        }
    }

    private void UpdateCooldown() {
        int cooldown = GlobalManager.Instance.resolutionsManager.GetProposerCooldown(GlobalManager.Instance.Player);
        bool showCooldown = cooldown > 0;
        // Toggles only on a change; while hidden, the label keeps its old text.
        if (cooldownObject.activeSelf != showCooldown) {
            cooldownObject.SetActive(showCooldown);
        }
        if (showCooldown) {
            cooldownLabel.text = cooldown.ToString();
        }
    }

    private void UpdateEffectsIcons() {
        var resEffects = currentResolution.EffectsToDisplay;

        int count = resEffects.Count - effects.Count;

        if (count > 0) {
            for (int i = 0; i < count; ++i) {
                var ef = GameObject.Instantiate(effectPrafab);
                ef.transform.SetParent(effectListRoot);
                ef.transform.localScale = Vector3.one;

                effects.Add(ef);
            }
        }

        for (int i = 0; i < effects.Count; ++i) {
            var currEffect = effects[i];

            if (i < resEffects.Count) {
                var res = resEffects[i];

                currEffect.effectIcon.sprite = res.Icon;
                currEffect.effectName.text = res.EffectNameText;

                currEffect.gameObject.SetActive(true);
            }
            else {
                currEffect.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows have/need with "have" capped at the need. A cost of 50 with 80 owned gives white
    /// "50/50"; with 30 owned it gives red "30/50".
    /// </summary>
    private void SetLabelValue(int value, int haveValue, Text label) {
        int have = Mathf.Min(haveValue, value);

        if (haveValue >= value) {
            label.color = Color.white;
        }
        else {
            label.color = Color.red;
        }

        label.text = string.Format("{0}/{1}", have.ToString(), value.ToString());
    }

    public void ProposeResolution() {
        if (currentResolution != null) {
            // No cancel callback is passed, so cancelling only hides the popup.
            UnityUiRoot.Instance.ResolutionConfirmPopup.ShowConfirmPopup(currentResolution, HandleConfirm, null);
        }
    }

    private void HandleConfirm()
    {
        if (currentResolution == null)
            return;

        var glob = GlobalManager.Instance;
        var resManager = GlobalManager.Instance.resolutionsManager;

        ResolutionProposition proposition = currentResolution.GetResolutionProposition();
        proposition.Proposer = glob.Player;

        // With player-chosen targets, the proposition built here is never submitted.
        // ProposeResolutionWithTarget builds another one from currentResolution once the countries
        // are picked.
        if (proposition.TargetSelectedByPlayer) {
            UiUnitedNationWindow resolutionsWindow = UnityUiRoot.Instance.UnityNationsWindow;
            resolutionsWindow.HideWindow();

            UiCountriesSelectorWindow countriesSelector = UnityUiRoot.Instance.CountriesSelector;

            var countriesInRange = resManager.GetPlayersAffectedBy(CurrentPlayer, proposition.ResolutionId);
            if (proposition.ProposerCanBeSelected == false)
                countriesInRange.Add(CurrentPlayer);

            // A limit of 0 is passed when the resolution has no target limit.
            int limit = 0;
            if (proposition.HasTargetLimit)
            {
                limit = proposition.TargetLimit;
            }

            countriesSelector.EnableSelectorMode(countriesInRange, ProposeResolutionWithTarget, limit, resolutionsWindow);
            
        } else {
            // Otherwise every country in glob.Countries.Gplayers becomes a target, copied into a
            // new list.
            proposition.DefinedTargetPlayers = new List<GlobalPlayer>(glob.Countries.Gplayers);
            resManager.AddResolutionProposition(proposition);
        }

        UiUnitedNationWindow resolutionWindow = UnityUiRoot.Instance.UnityNationsWindow;
        // Runs in both branches, so in the targeted case it runs before any targets have been
        // chosen.
        resolutionWindow.VotingList.SelectSpecificResolution(currentResolution);
    }

    /// <summary>
    /// Called with the chosen players, who are copied into a new list for the proposition. Nothing
    /// is submitted if the panel no longer holds a resolution.
    /// </summary>
    public void ProposeResolutionWithTarget(List<GlobalPlayer> selectedPlayers) {
        if (currentResolution == null)
            return;

        var resManager = GlobalManager.Instance.resolutionsManager;

        ResolutionProposition proposition = currentResolution.GetResolutionProposition();
        proposition.Proposer = GlobalManager.Instance.Player;
        proposition.DefinedTargetPlayers = new List<GlobalPlayer>(selectedPlayers);

        resManager.AddResolutionProposition(proposition);
    }
}
