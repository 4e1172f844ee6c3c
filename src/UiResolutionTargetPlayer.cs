/*
 * Shows one target country as a flag with a tooltip naming it. A click moves the camera to that
 * country's capital province and selects it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiResolutionTargetPlayer : UiBasicView {

    [SerializeField]
    private Image playerFlagImage;

    private GlobalPlayer currPlayer;

    public GlobalPlayer CurrentPlayer { get; private set; }

    /// <summary>
    /// A null player is ignored, so the previous CurrentPlayer and flag stay in place.
    /// </summary>
    public void LoadPlayer(GlobalPlayer player) {
        if(player == null) {
            return;
        }

        CurrentPlayer = player;
        playerFlagImage.sprite = player.Country.flagSprite;
    }

    protected override bool SetupTooltip() {
        // With no player loaded, or a player marked NoneExist, the view hides itself and shows no
        // tooltip.
        if (CurrentPlayer == null || CurrentPlayer.NoneExist) {
            gameObject.SetActive(false);
            return false;
        }

        CurrTooltip.Clear();
        CurrTooltip.SetLine(string.Empty);
        CurrTooltip.AddLine(CurrentPlayer.Country.interialName);
        
        return true;
    }

    public void OnClickAction() {
        if(CurrentPlayer != null && CurrentPlayer.CapialProvince != null && GlobalManager.Instance.camSelector != null) {
            GlobalManager.Instance.camSelector.SetTarget(CurrentPlayer.CapialProvince.Pos);
            GlobalManager.Instance.camSelector.SelectProvince(CurrentPlayer.CapialProvince);
        }
    }

}
