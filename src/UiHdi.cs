/*
 * Shows the current player's HDI level as text.
 */
using UnityEngine;

public class UiHdi : UiBasicView 
{
	public override void UpdateMe ()
    {
        Label.text = CurrentPlayer.Economy.HDI.HdiLevel.ToString();
	}
}
