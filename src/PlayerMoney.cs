using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Money in the treasury, with the monthly income and cost breakdown shown in the upper menu.
/// </summary>
[Serializable]
public class PlayerMoney : IntParameter
{
	[SerializeField]
	private int iterativeAddedMoneyPerMonth;

	private int blockMaintenanceCost;

	public PlayerMoney()
	{
	}

	public PlayerMoney(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
	{
	}

	public PlayerMoney(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	/// <summary>
	/// Effect hook: money added every month.
	/// </summary>
	public int IterativeAddedMoneyPerMonth
	{
		get { return iterativeAddedMoneyPerMonth; }
		set { iterativeAddedMoneyPerMonth = value; }
	}

	/// <summary>
	/// Monthly income: taxes, the own stock exchange's estimated income, the shares from the
	/// exchanges this country is a member of, and the iterative money from effects. With a
	/// tooltip element it also fills that element's lines.
	/// </summary>
	public int GetTotalMonthyIncome(UpperMenuElement tooltip = null)
	{
		GlobalPlayerEconomy economy = Owner.Economy;
		int taxIncome = economy.TaxRate.GetIncome();
		int stockIncome = economy.StockExchange.EstimatedMoneyIncome;
		int membersIncome = GetStockExchangeMembersIncome();
		int iterative = IterativeAddedMoneyPerMonth;

		if(tooltip != null)
		{
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.taxIncome, taxIncome);
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.stockExchangeEstimatedMoneyIncome, stockIncome);
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.stockExchangeParticipationMembersIncome, membersIncome);
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.itereativeMoneyAdd, iterative);
		}

		return taxIncome + stockIncome + membersIncome + iterative;
	}

	/// <summary>
	/// The block upkeep in money, as of the last RecalculateGdpFromBlock.
	/// </summary>
	public int BlockMaintenanceCost
	{
		get { return blockMaintenanceCost; }
	}

	/// <summary>
	/// The shares from the exchanges this country is a member of; those exchanges pay them at the
	/// month's end.
	/// </summary>
	public int GetStockExchangeMembersIncome()
	{
		GlobalPlayerEconomy economy = Owner.Economy;
		int membersIncome = 0;
		for(int i = 0; i < economy.StockExchange.StockExchangeParticipation.Count; i++)
		{
			PlayerStockExchange exchange = economy.StockExchange.StockExchangeParticipation[i].CurrentStockExchange;
			if(exchange != null && exchange != economy.StockExchange)
			{
				membersIncome += exchange.EstimatedMoneyIncomeForMember;
			}
		}
		return membersIncome;
	}

	/// <summary>
	/// Monthly costs: debt interest, block upkeep, project upkeep (scaled by the project cost mods
	/// and the economy control's project cost bonus), army upkeep and warhead maintenance. With a
	/// tooltip element it also fills that element's lines.
	/// </summary>
	public int GetTotalMonthyCost(UpperMenuElement tooltip = null)
	{
		GlobalPlayerEconomy economy = Owner.Economy;
		int debtCost = economy.Debt.GetMonthlyCosts();
		RecalculateGdpFromBlock();
		int blockCost = blockMaintenanceCost;
		float projectMods = Owner.CustomSettings.ProjectMoneyCostMod * Owner.CustomSettings.NgoProjectMoneyCostMod
			* GlobalManager.Instance.voting.GetProjectCostBonus(Owner.EconomyControl.ParameterValueClamped);
		int projectCost = Mathf.CeilToInt(economy.ProjectMoneyCost * projectMods);
		int armyCost = Owner.Army.ArmyCosts.GetArmyUpkeepCost();
		int warheadsCost = Owner.NuclearPotential.WarheadsMaintenanceCost;

		if(tooltip != null)
		{
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.debtCost, debtCost, true);
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.blockCost, blockCost, true);
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.ProjectMoneyTotalCost, projectCost, true);
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.ArmyUpkeepCost, armyCost, true);
			tooltip.AddTooltipLine((int)UpperMenuMoney.IconTypes.warheadsCost, warheadsCost, true);
		}

		return debtCost + blockCost + projectCost + armyCost + warheadsCost;
	}

	/// <summary>
	/// The month's income less its costs.
	/// </summary>
	public int GetMoneyBillanse()
	{
		return GetTotalMonthyIncome() - GetTotalMonthyCost();
	}

	/// <summary>
	/// The block upkeep in money: only the leader pays it, maintenceMoneyPercentGPD of each other
	/// member's GDP (the maintenance the block window shows for a member), e.g. GDP 1000 and 500
	/// at 0.01 give 15.
	/// </summary>
	public void RecalculateGdpFromBlock()
	{
		blockMaintenanceCost = 0;
		Block block = Owner == null ? null : Owner.MemberOfBlock;
		if (block != null && block.Leader == Owner)
		{
			float percent = GlobalManager.Instance.blocks.maintenceMoneyPercentGPD;
			float cost = 0f;
			for (int i = 0; i < block.PlayersInBlock.Count; i++)
			{
				if (block.PlayersInBlock[i] != Owner)
				{
					cost += block.PlayersInBlock[i].Economy.GDP.ParameterValue * percent;
				}
			}
			blockMaintenanceCost = Mathf.RoundToInt(cost);
		}
	}

	public override void LoadValues(GlobalPlayerDefinition playerSource)
	{
		base.LoadValues(playerSource);
		ParameterValue = playerSource.Money.ParameterValue;
	}
}
