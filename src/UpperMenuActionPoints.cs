/*
 * Top-bar action points element: the label shows the current points and the income-minus-expenses
 * balance, and the tooltip is filled from the player's income and expense lines.
 */
using System;

public class UpperMenuActionPoints : UpperMenuElement
{
	public override string[] GetEnum()
	{
		return Enum.GetNames(typeof(IconTypes));
	}

	protected override bool SetupTooltip()
	{
		base.SetupTooltip();
		GlobalPlayer player = CurrentPlayer;

		// Both calls receive this element, which exposes AddTooltipLine for setting the iconsKeys
		// values that RefreshTooltips then draws.
		int totalIncome = player.ActionPoints.GetActionPointsIncome(this);
		int expenses = player.ActionPoints.GetActionPointsExpenses(this);

		RefreshTooltips();

		return true;
	}

	public override void UpdateMe()
	{
		GlobalPlayer player = CurrentPlayer;

		int totalIncome = player.ActionPoints.GetActionPointsIncome(null);
		int expenses = player.ActionPoints.GetActionPointsExpenses(null);
		// For example, income 10 and expenses 14 give -4, shown in red under the current value.
		int balance = totalIncome - expenses;

		if (balance >= 0)
		{
			Label.text = string.Format("{0}\n({1})", player.ActionPoints.ParameterValue, balance);
		}
		else
		{
			Label.text = string.Format("{0}\n<color=#ff0000ff>({1})</color>", player.ActionPoints.ParameterValue, balance);
		}
	}

	public enum IconTypes
	{
		provincesAp,
		additionalActionPointsFromIndustry,
		actionPointsFromPopulation,
		projectAp,
		stockExchangeAp,
		blockCost,
		baseAp,
		NGO
	}
}
