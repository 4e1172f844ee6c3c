/*
 * Shows total GDP growth as a percentage with two decimals, so 0.035 reads "3.50%".
 */
using UnityEngine;

public class UiGdpGrowth : UiBasicView {
	public override void UpdateMe ()
    {
        Label.text = GetPercentFormat(CurrentPlayer.Economy.GDP.TotalGdpGrow, "F2");
	}
}
