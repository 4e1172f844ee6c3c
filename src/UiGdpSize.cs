/*
 * Shows the current player's GDP parameter value as text.
 */
using UnityEngine;

public class UiGdpSize : UiBasicView {
	public override void UpdateMe ()
    {
        Label.text = CurrentPlayer.Economy.GDP.ParameterValue.ToString();
	}
}
