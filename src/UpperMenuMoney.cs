/*
 * Top-bar money element: the label shows the current money and the monthly balance, in red when
 * negative, and the tooltip lists income and cost lines.
 */
using System;

public class UpperMenuMoney : UpperMenuElement
{
	public override string[] GetEnum()
	{
		return Enum.GetNames(typeof(IconTypes));
	}

	protected override bool SetupTooltip()
	{
		base.SetupTooltip();

		GlobalPlayer player = CurrentPlayer;

		// Both calls receive this element, so they have access to its AddTooltipLine for filling
		// the entries that RefreshTooltips draws.
		int taxIncome = player.Economy.Money.GetTotalMonthyIncome(this);
		int totalDebtAndBlockCost = player.Economy.Money.GetTotalMonthyCost(this);

		RefreshTooltips();

		return true;
	}

	public override void UpdateMe()
	{
		GlobalPlayer player = CurrentPlayer;
		int balance = player.Economy.Money.GetMoneyBillanse();

		if (balance >= 0)
		{
			Label.text = string.Format("{0}\n({1})", player.Economy.Money.ParameterValue, balance);
		}
		else
		{
			Label.text = string.Format("{0}\n<color=#ff0000ff>({1})</color>", player.Economy.Money.ParameterValue, balance);
		}
	}

	public enum IconTypes
	{
		taxIncome,
		stockExchangeEstimatedMoneyIncome,
		stockExchangeParticipationMembersIncome,
		itereativeMoneyAdd,
		debtCost,
		blockCost,
		ProjectMoneyTotalCost,
		ArmyUpkeepCost,
		warheadsCost,
		NGO,
	}
}
