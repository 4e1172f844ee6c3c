/*
 * Shows the checked player's debt maintenance negated, so a cost of 12 reads -12.
 */
using UnityEngine;

public class UiDebtCost : UiBasicView
{
    public override void UpdateMe()
    {
        Label.text = (-PlayerInfo.GetPlayerDebtMaintence(checkForHumanPlayer)).ToString();
    }
}
