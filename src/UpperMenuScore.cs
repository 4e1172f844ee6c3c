/*
 * Top-bar score element: the label shows the score with its growth on a second line, and the
 * tooltip lists the sources of that growth.
 */
using System;

public class UpperMenuScore : UpperMenuElement
{
	public override string[] GetEnum()
	{
		return Enum.GetNames(typeof(IconTypes));
	}

	protected override bool SetupTooltip()
	{
		base.SetupTooltip();

		GlobalPlayer player = CurrentPlayer;
		// Receives this element, which exposes AddTooltipLine for filling the entries that
		// RefreshTooltips draws.
		int scorePointFromProvinces = player.GetCalculatedScoreGrowth(this);

		RefreshTooltips();

		return true;
	}

	public override void UpdateMe()
	{
		GlobalPlayer player = CurrentPlayer;
		Label.text = string.Format("{0}\n({1})", CurrentPlayer.ScorePoints.ParameterValue, player.ScorePointsGrow);
	}

	public enum IconTypes
	{
		provinceGrowth,
		StockExchange,
		blockIntegrationPoints,
		blockMemebersProvincesScorePoints,
		scoreFromPopulationGrowth,
		scoreFromScoreRank,
		NGO
	}
}
