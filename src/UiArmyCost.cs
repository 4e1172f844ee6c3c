/*
 * Shows the checked player's army cost, negated by default so the value reads as an expense;
 * turning withMinus off shows the raw cost.
 */
using UnityEngine;

public class UiArmyCost : UiBasicView
{
    [SerializeField]
    private bool withMinus = true;

    public override void UpdateMe()
    {
        int cost = PlayerInfo.GetArmyCost(checkForHumanPlayer);
        if (withMinus == true)
        {
            cost *= -1;
        }
        Label.text = cost.ToString();
    }
}
