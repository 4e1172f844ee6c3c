/*
 * One flag icon for a player in a bloc: Refresh stores the player and sets the flag, the tooltip
 * shows the country name, and clicking the flag moves the camera to the player's capital and
 * selects it. Refresh must run before the tooltip is shown, because SetupTooltip reads the stored
 * player without a null check.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiBlockMemeberIcon : UiBasicView
{
    [SerializeField]
    private Image flag;

    /// <summary>
    /// This field hides the inherited CurrentPlayer property, so inside this class the player comes
    /// from Refresh rather than from PlayerInfo.
    /// </summary>
    private GlobalPlayer CurrentPlayer;

    public void Refresh(GlobalPlayer currPlayer)
    {
        CurrentPlayer = currPlayer;
        flag.sprite = CurrentPlayer.Country.flagSprite;
    }

    protected override bool SetupTooltip()
    {
        CurrTooltip.Clear();
        CurrTooltip.SetLine(string.Empty);
        CurrTooltip.AddLine(CurrentPlayer.Country.interialName);
        return true;
    }

    public void ClickOnFlag()
    {
        CameraController cam = GlobalManager.Instance.camSelector;
        if ((cam != null) && (CurrentPlayer != null))
        {
            cam.SetTarget(CurrentPlayer.CapialProvince.Pos);
            cam.SelectProvince(CurrentPlayer.CapialProvince);
        }
    }
}
