/*
 * Shows the current player's debt parameter value as text.
 */
using UnityEngine;

public class UiDebt : UiBasicView {
	public override void UpdateMe ()
    {
        Label.text = CurrentPlayer.Economy.Debt.ParameterValue.ToString();
	}
}
