/*
 * Top-bar GDP growth element: the label shows total growth as a percentage, red when negative, and
 * the tooltip breaks down growth sources.
 */
using System;
using UnityEngine;

public class UpperMenuGdpGrow : UpperMenuElement
{
	public override string[] GetEnum()
	{
		return Enum.GetNames(typeof(IconTypes));
	}

	protected override bool SetupTooltip()
	{
		base.SetupTooltip();
		GlobalPlayer player = CurrentPlayer;

		float gdpGrow = CurrentPlayer.Economy.GDP.GetGdpGrow(this);
		float gdpModifier = CurrentPlayer.Economy.GDP.GDPGrowMod;

		// Type 7 is projectGrowth in IconTypes; the modifier is shown as a percent with two
		// decimals.
		AddTooltipLineFloat(7, gdpModifier, false, true, "F2");
		RefreshTooltips();
		return true;
	}

	public override void UpdateMe()
	{
		float growth = CurrentPlayer.Economy.GDP.TotalGdpGrow;

		// For example, growth -0.0123 shows as -1.23% in red.
		if (growth <= -0.00005f)
		{
			Label.color = Color.red;
		}
		else
		{
			Label.color = Color.white;
		}

		Label.text = string.Format("{0}%", (growth * 100).ToString("F2"));
	}

	public enum IconTypes
	{
		defaultGrowth,
		taxesGrowth,
		worldConjunctureGrowth,
		ecoControlGrowth,
		GdpGrowBlockIntegrationBonus,
		bonusFromEdLevel,
		industrialProfileBonus,
		projectGrowth,
		NGO
	}
}
