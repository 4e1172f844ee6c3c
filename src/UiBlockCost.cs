/// <summary>
/// Shows the checked player's bloc maintenance negated, so a cost of 5 reads -5.
/// </summary>
public class UiBlockCost : UiBasicView {
	public override void UpdateMe()
    {
        Label.text = (-PlayerInfo.GetPlayerBlockMaintence(checkForHumanPlayer)).ToString();
    }
}
