/*
 * Top-bar human development element: the label shows the HDI level, and the tooltip lists its
 * education, modifier and block integration parts.
 */
using System;

public class UpperMenuHdi : UpperMenuElement
{
	public override string[] GetEnum()
	{
		return Enum.GetNames(typeof(IconTypes));
	}

	protected override bool SetupTooltip()
	{
		base.SetupTooltip();
		GlobalPlayer player = CurrentPlayer;

		int hdiFromEd = player.Economy.EconomicDevelopment.EDLevel.hdiBasicLevel;
		// Types 0, 1 and 2 follow the positions of hdiFromEd, hdiFromProject and hdiFromBlock in
		// IconTypes.
		AddTooltipLine(0, hdiFromEd, false);

		int hdiFromMod = player.Economy.HDI.HdiLevelMod;
		AddTooltipLine(1, hdiFromMod, false);

		Block playerBlock = player.MemberOfBlock;
		int hdiFromBlockIntegration = player.Economy.HDI.HdiValueFromBlockIntegration;
		AddTooltipLine(2, hdiFromBlockIntegration, false);

		RefreshTooltips();

		return true;
	}

	public override void UpdateMe()
	{ 
		Label.text = CurrentPlayer.Economy.HDI.HdiLevel.ToString();
	}

	public enum IconTypes
	{
		hdiFromEd,
		hdiFromProject,
		hdiFromBlock,
		NGO
	}
}
