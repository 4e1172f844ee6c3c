/*
 * Shows the current player's country name and flag; clicking the flag moves the camera to the
 * player's capital and selects it when both the capital and the camera exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCountryFlag : UiBasicView
{
    [SerializeField]
    protected Image flag;

    private Country currCountry;

    public override void UpdateMe()
    {
        // With no player, the label and flag keep their previous contents.
        if (CurrentPlayer != null)
        {
            currCountry = CurrentPlayer.Country;
            Label.text = currCountry.interialName.ToString();
            flag.sprite = currCountry.flagSprite;
        }
    }

    public void ClickOnFlag()
    {
        if (CurrentPlayer.CapialProvince != null && GlobalManager.Instance.camSelector != null)
        {
            GlobalManager.Instance.camSelector.SetTarget(CurrentPlayer.CapialProvince.Pos);
            GlobalManager.Instance.camSelector.SelectProvince(CurrentPlayer.CapialProvince);
        }
    }
}
