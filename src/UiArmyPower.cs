/*
 * Shows army power against its limit as "current / limit", for example "120 / 100". The text uses
 * excessColor once the limit is exceeded and normalColor while at or under it.
 */
using UnityEngine;

public class UiArmyPower : UiBasicView
{
    [SerializeField]
    private Color normalColor = Color.white;

    [SerializeField]
    private Color excessColor = Color.red;

    public override void UpdateMe()
    {
        PlayerArmyPower currentArmyPower = CurrentPlayer.Army.ArmyPower;

        int currPower = currentArmyPower.ParameterValue;
        int maxPower = currentArmyPower.TotalPowerLimit;
        Color textColor = currPower <= maxPower ? normalColor : excessColor;

        Label.text = string.Format("{0} / {1}", currPower.ToString(), maxPower.ToString());
        // The colour is written only when it changes, so an unchanged value is not reassigned on
        // every update.
        if (Label.color != textColor)
        {
            Label.color = textColor;
        }
    }
}
