/*
 * Shows the current player's BadBoy parameter value as text.
 */
using UnityEngine;

public class UiBadBoy : UiBasicView
{
    public override void UpdateMe()
    {
        Label.text = CurrentPlayer.BadBoy.ParameterValue.ToString();
    }
}
