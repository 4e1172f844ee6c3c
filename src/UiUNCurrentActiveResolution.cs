/*
 * Detail panel for the selected approved resolution. SelectResolutionView copies the row's
 * proposition into the panel and fills in the name, description, proposer, duration, chosen
 * targets, effect icons and the local player's proposer cooldown. It then decides whether the
 * cancel button shows. CloseResolution asks for confirmation, and HandleConfirm resubmits the
 * proposition with the local player as cancel proposer. The stored row view is then handed back to
 * the active list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiUNCurrentActiveResolution : MonoBehaviour {

    [SerializeField]
    private Text resolutionName;
    [SerializeField]
    private Text desctiptionName;

    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private Text proposerName;
    [SerializeField]
    private UiUNMemberView proposerFlag;

    [SerializeField]
    private Text durationTime;
    [SerializeField]
    private GameObject durationObject;

    [SerializeField]
    private Text cooldownTime;
    [SerializeField]
    private GameObject cooldownObject;

    [SerializeField]
    private GameObject closeResolutionButton;

    [SerializeField]
    private string durationKey = "DURATION";
    [SerializeField]
    private string cooldownKey = "COOLDOWN";
    [SerializeField]
    private List<UiResolutionTargetPlayer> targetsList = new List<UiResolutionTargetPlayer>();
    [SerializeField]
    private GameObject targetsListObject;

    [SerializeField]
    private Transform effectListRoot;
    [SerializeField]
    private UiEffectIcon effectPrafab;

    private string durationText;
    private string cooldownText;

    private ResolutionProposition currentResolution;
    private UiUNBasicView currResolutionView;

    private List<UiEffectIcon> effects = new List<UiEffectIcon>();

    private void Start() {
        durationText = LanguageManager.Instance.GetValue(durationKey);
        cooldownText = LanguageManager.Instance.GetValue(cooldownKey);
    }

    public bool SelectResolutionView(UiUNBasicView resolutionView) {
        // The view is stored before the null check. A row without a proposition therefore still
        // replaces the stored selection, and CloseResolution then does nothing.
        currentResolution = resolutionView.CurrentActiveResolution;
        currResolutionView = resolutionView;
        if (currentResolution == null) {
            return false;
        }

        resolutionName.text = currentResolution.ResolutionName;
        desctiptionName.text = currentResolution.ResolutionText;

        // Without a proposer, the flag and proposer label keep whatever the previous selection put
        // there.
        if (currentResolution.Proposer != null) {
            proposerFlag.UpdateMember(currentResolution.Proposer);

            var lanManager = LanguageManager.Instance;
            string proposerText = lanManager.GetValue("UNITED_NATIONS_PROPOSER");
            proposerName.text = proposerText;
        }

        bool hasDuration = currentResolution.HasDuration;
        durationObject.SetActive(hasDuration);
        durationTime.gameObject.SetActive(hasDuration);
        if (hasDuration) {
            durationTime.text = string.Format("{0} {1}", durationText, currentResolution.TimeDuration.ToString());
        }

        UpdateTargetsList();
        UpdateEffectsIcons();

        // The cooldown belongs to the local player, not to the resolution, and shows only when
        // positive.
        int cooldown = GlobalManager.Instance.resolutionsManager.GetProposerCooldown(GlobalManager.Instance.Player);
        bool showCooldown = cooldown > 0;
        if (showCooldown) {
            cooldownTime.text = string.Format("{0} {1}", cooldownText, cooldown.ToString());
        }

        UpdateCancelButton(showCooldown);
        return true;
    }

    private void UpdateCancelButton(bool showCooldown) {
        ResolutionsManager resManager = GlobalManager.Instance.resolutionsManager;
        GlobalPlayer player = GlobalManager.Instance.Player;

        // The button shows only for a member when the manager allows a cancel. It is white and
        // enabled only if the player can also propose and afford it; otherwise it is gray and
        // disabled. The cooldown row shows only together with the button.
        if (resManager.IsMember(player)) {

            if (resManager.CheckIfCancelCanBeProposed(currentResolution)) {

                if (resManager.CheckIfCanPropose(player) && currentResolution.CanAffordToPropose(player)) {
                    cancelButton.targetGraphic.color = Color.white;
                    cancelButton.enabled = true;
                } else
                {
                    cancelButton.targetGraphic.color = Color.gray;
                    cancelButton.enabled = false;
                }

                cancelButton.gameObject.SetActive(true);
                cooldownObject.SetActive(showCooldown);
            }
            else
            {
                cancelButton.gameObject.SetActive(false);
                cooldownObject.SetActive(false);
            }

        }
        else
        {
            cancelButton.gameObject.SetActive(false);
            cooldownObject.SetActive(false);
        }
    }

    private void UpdateTargetsList() {
        // Targets are listed only for resolutions whose targets a player picked; otherwise the
        // whole list is hidden.
        if(currentResolution == null || !currentResolution.TargetSelectedByPlayer) {
            SetObjectState(targetsListObject, false);
            return;
        }

        SetObjectState(targetsListObject, true);

        var players = currentResolution.DefinedTargetPlayers;
        int playersCount = players.Count;

        // The serialized slot count caps how many targets show. With 4 slots and 6 players only
        // the first 4 appear; with 2 players, slots 2-3 are hidden.
        for(int i = 0; i < targetsList.Count; ++i) {
            var currTarget = targetsList[i];
            
            if(playersCount > 0 && i < playersCount) {
                SetObjectState(currTarget.gameObject, true);

                var currPlayer = players[i];
                currTarget.LoadPlayer(currPlayer);

            } else {
                SetObjectState(currTarget.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Uses the same grow-only pooling as the row views, but writes the name straight into the
    /// icon's effectName text.
    /// </summary>
    private void UpdateEffectsIcons()
    {
        var resEffects = currentResolution.EffectsToDisplay;

        int count = resEffects.Count - effects.Count;

        if (count > 0)
        {
            for (int i = 0; i < count; ++i)
            {
                var ef = GameObject.Instantiate(effectPrafab);
                ef.transform.SetParent(effectListRoot);
                ef.transform.localScale = Vector3.one;

                effects.Add(ef);
            }
        }

        for (int i = 0; i < effects.Count; ++i)
        {
            var currEffect = effects[i];

            if (i < resEffects.Count)
            {
                var res = resEffects[i];

                currEffect.effectIcon.sprite = res.Icon;
                currEffect.effectName.text = res.EffectNameText;

                currEffect.gameObject.SetActive(true);
            }
            else
            {
                currEffect.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Calls SetActive only when the state actually changes.
    /// </summary>
    private void SetObjectState(GameObject gameObject, bool isActive) {
        if (gameObject.activeSelf != isActive) {
            gameObject.SetActive(isActive);
        }
    }

    public void CloseResolution() {
        if(currentResolution == null) {
            return;
        }

        var resManager = GlobalManager.Instance.resolutionsManager;
        var lmanager = LanguageManager.Instance;

        string message = lmanager.GetValue(resManager.Localization.CancelPropositionMessageKey);
        // HandleConfirm runs on yes; no callback is passed for the other answer.
        UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(HandleConfirm, null, currentResolution.ResolutionName, message, UiPopupSetupManager.PopupType.resolutionVoteRemove, true);
    }

    private void HandleConfirm()
    {
        var player = GlobalManager.Instance.Player;
        
        var resManager = GlobalManager.Instance.resolutionsManager;

        // The local player is recorded as cancel proposer, and the existing proposition is
        // resubmitted with true. The new-proposition calls elsewhere omit this argument.
        currentResolution.CancelProposer = player;

        resManager.AddResolutionProposition(currentResolution, true);
        UiUnitedNationWindow nationWindow = UnityUiRoot.Instance.UnityNationsWindow;
        // The active list passes this row on to the voting list only if it is visible, has a
        // proposition and is still the nations window's selected view.
        nationWindow.ActiveList.SelectInActiveList(currResolutionView);
    }
}
