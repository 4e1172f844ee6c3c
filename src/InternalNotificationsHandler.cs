/*
 * Raises and withdraws the human player's daily warnings. Each DailyUpdate first tracks block
 * members who might leave the player's block, then tests a series of economic, political, program
 * and war conditions. Most conditions go through the base class's per-icon dictionary: a side
 * notification is created when its check turns true and marked expired when it turns false. The
 * low stock exchange and near-bankruptcy warnings are held in their own fields instead, and are
 * pushed again whenever the condition holds and the previous one is null or expired. All checks
 * read the references that SetReferences caches in the constructor.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternalNotificationsHandler : NotificationHandlerBase
{
	/// <summary>
	/// Kept so that a new low-income warning is pushed only once the previous one has expired.
	/// </summary>
	private StockExchangeLowIncomNotification stockLowIncomNotification;
	private NearBankruptcyNotification nearBankruptcyNotification;
	/// <summary>
	/// Holds one pending leave warning per block member; an entry stays until its notification
	/// expires or the player has no block.
	/// </summary>
	private Dictionary<GlobalPlayer, LeaveBlockNotification> leaveBlockNotificationsDicitonary =
		new Dictionary<GlobalPlayer, LeaveBlockNotification>();

	public InternalNotificationsHandler()
	{
		// SetReferences reads GlobalManager.Instance.Player.Economy, so this handler must be built
		// only once a player exists.
		SetReferences();
	}

	public override void DailyUpdate()
	{
		ToggleLeaveBlockNotifications();
		ToggleInternalNotifications();
	}

	private void ToggleInternalNotifications()
	{
		// Each internal check runs daily; IsIconEnabledToShow in the base class can also suppress
		// an icon regardless of its condition.
		HandleInternalNotification(IconNotificationType.NEGATIVE_GDP, GDPIsNegative);
		HandleInternalNotification(IconNotificationType.HIGH_UNEMPLOYMENT, UnemploymentIsHigh);
        HandleInternalNotification(IconNotificationType.ELECTION_INCOMING, ElectionsSoon);
        HandleInternalNotification(IconNotificationType.LOAN_INCOMING, LoanIncoming);
        HandleInternalNotification(IconNotificationType.INCREASE_ECONOMY_PROFILE, ShouldIncreaseEconomyProfile);
        HandleInternalNotification(IconNotificationType.MISSING_ECONOMY_PROFILE, MissingStuffForEconomyProfile);
		HandleInternalNotification(IconNotificationType.STOCK_EXCHANGE_SLOT, IsStockExchangeSlotAvailable);
		HandleInternalNotification(IconNotificationType.HIGHEST_UNHAPPY, IsHighestUnhappyAvailable);

		// Uses the same toggle as the internal checks, but files these under the PROGRAM and WAR
		// categories instead of INTERNAL_INFO.
		HandleSingleNotification(GameNotificationCategory.PROGRAM,
			IconNotificationType.BLOCK_INTEGRATOR_IMPLEMENTATION, IsImplementingIntegrator);
		HandleSingleNotification(GameNotificationCategory.PROGRAM,
			IconNotificationType.EMPTY_PROJECT_SLOT, IsProjectSlotAvailable);
		HandleSingleNotification(GameNotificationCategory.WAR,
			IconNotificationType.ENVIROMENT_NUKE_DAMAGE, IsEnviromentDamagedByNukes);

		if (IsStockExchangePercentageLow())
		{
			bool noNotificationExist = stockLowIncomNotification == null;
			bool notificationExpired = noNotificationExist || stockLowIncomNotification.HasExpired;
			if (notificationExpired)
			{
				// The check method itself is handed to the notification, not its current result.
				stockLowIncomNotification = new StockExchangeLowIncomNotification(IsStockExchangePercentageLow);
				CurrentNotificationCenter.PushNotification(stockLowIncomNotification);
			}
		}

		// Pushes its own notification; the returned flag is ignored here.
		CheckBankruptcyIsNear();
	}

	private bool PoliticalSystemWillBeChanged()
	{
		return false;
	}

	private void HandleInternalNotification(IconNotificationType iconType, CheckCondition conditionCheck)
	{
		HandleSingleNotification(GameNotificationCategory.INTERNAL_INFO, iconType, conditionCheck);
	}

	private bool IsHighestUnhappyAvailable()
	{
		PlayerUnhappy totalUnhappy = HumanPlayer.TotalUnhappy;
		// Needs a province to point at and a level of at least 0.01 after clamping to 0..1. For
		// example, 0.005 gives false, 1.7 clamps to 1 and gives true, and a negative level clamps
		// to 0 and gives false.
		return totalUnhappy.ProvinceWithHighestUnhappyLevel != null
			&& Mathf.Clamp01(totalUnhappy.HighestUnhappyLevel) >= 0.01f;
	}

	private bool IsStockExchangeSlotAvailable()
	{
		bool yes = HumanEconomy.StockExchange.IsStockExchangeOpen
			&& HumanEconomy.StockExchange.GetAvailableSlotNumber() > 0;
		return yes;
	}

	private bool CheckBankruptcyIsNear()
	{
		// The allowed debt is the global cap scaled by the political system's deficit modifier.
		// With a cap of 60 and a modifier of 1.0, a debt of 45 gives a ratio of 0.75, which
		// reaches the 0.7 field default of NearBankruptcy.
		float maxDebtGdpPercentage = GlobalManager.Instance.economy.debtMaxPercentOfGdp
			* HumanPlayer.PoliticSystem.possibleDeficitModifier;
        float currentDebtPercentage = HumanEconomy.DebtPercentage;

        bool nearBankruptcy = (currentDebtPercentage / maxDebtGdpPercentage) >= Conditions.NearBankruptcy;
		if (nearBankruptcy)
		{
			if (nearBankruptcyNotification == null || nearBankruptcyNotification.HasExpired)
			{
				nearBankruptcyNotification = new NearBankruptcyNotification(HumanPlayer);
				CurrentNotificationCenter.PushNotification(nearBankruptcyNotification);
			}
		}
		return nearBankruptcy;
	}

	private bool UnemploymentIsHigh()
	{
		// True at or above HighUnemployment, whose field default is 0.1.
		bool unemploymentIsHigh = HumanEconomy.Unemployment.ParameterValue >= Conditions.HighUnemployment;
		return unemploymentIsHigh;
	}

	private bool GDPIsNegative()
	{
		bool isNegative = HumanEconomy.GDP.TotalGdpGrow < 0;
		return isNegative;
	}

	private bool TradeEfficiencyIsLow()
	{
		return HumanEconomy.ExportEffiency < HumanEconomy.EconomicDevelopment.EDLevel.minTradeEffiency;
	}

	private bool ElectionsSoon()
	{
		// Counts the days to the month in which voting happens; with the field default of 7, the
		// warning shows from seven days out.
		int daysToElection = GameTimer.GetDaysToGivenMonth(HumanPlayer.MonthWhenWillBeVoting);

		bool electionsSoon = daysToElection <= Conditions.DaysBeforeElection;
		return electionsSoon;
	}

	private bool LoanIncoming()
	{
		int expenses = HumanEconomy.Money.GetTotalMonthyCost(null);
		int income = HumanEconomy.Money.GetTotalMonthyIncome(null);
		int savings = HumanEconomy.Money.ParameterValue;
		// Projects next month's balance: savings of 100, income of 50 and expenses of 200 give
		// -50, so the loan warning shows.
		int funds = savings + income - expenses;
		return funds < 0;
	}

	private bool IsImplementingIntegrator()
	{
		return GlobalManager.Instance.blocks.CurrentBlockIntegrator != null;
	}

	private bool IsProjectSlotAvailable()
	{
		PlayerPrograms programs = HumanPlayer.Programs;
		return programs.AvailableSlots > 0;
	}

	private bool ShouldIncreaseEconomyProfile()
	{
		WorldEconomy economray = CurrentGlobalManager.economy;
		// A null next level yields false.
		IndustryLevel nextIndustry = economray.GetNextIndustryLevel(HumanEconomy.CurrentIndustryLevel.type, false);
		if (nextIndustry == null)
		{
			return false;
		}

		return HumanEconomy.CheckIfMeetsRequirements(nextIndustry);
	}

	private bool MissingStuffForEconomyProfile()
	{
		// Fires when the player no longer meets the requirements of the level already held.
		return !HumanEconomy.CheckIfMeetsRequirements(HumanEconomy.CurrentIndustryLevel);
	}

	private bool IsStockExchangePercentageLow()
	{
		PlayerStockExchange stockExchange = HumanPlayer.Economy.StockExchange;
		// A closed stock exchange never counts as low, whatever its percentage.
		return stockExchange.IsStockExchangeOpen
			&& stockExchange.GlobalStockExchangeValuePercentage <= Conditions.StockExchangeLowPercentage;
	}

	private bool IsEnviromentDamagedByNukes()
	{
		EnvironmentManager environment = CurrentGlobalManager.CurrentEnvironment;
		return environment.CurrentState.PreviousState != null;
	}

	//Block
	private void ToggleLeaveBlockNotifications()
	{
		Block playerBlock = HumanPlayer.MemberOfBlock;
		// Leaving a block clears all tracked warnings, so members of any later block are assessed
		// afresh.
		if (playerBlock != null)
		{
			HandleBlockMembers(playerBlock);
		}
		else if (leaveBlockNotificationsDicitonary.Count > 0)
		{
			leaveBlockNotificationsDicitonary.Clear();
		}
	}

	private void HandleBlockMembers(Block playerBlock)
	{
		GlobalPlayer blockLeader = playerBlock.Leader;
		for (int i = 0; i < playerBlock.PlayersInBlock.Count; ++i)
		{
			// The human player and the leader are never warned about; every other member not yet
			// tracked is tested.
			if (playerBlock.PlayersInBlock[i] != HumanPlayer && playerBlock.PlayersInBlock[i] != blockLeader
				&& !leaveBlockNotificationsDicitonary.ContainsKey(playerBlock.PlayersInBlock[i]))
			{
				float relation = CurrentRelationsManager.GetPlayerRelation(playerBlock.PlayersInBlock[i], blockLeader);
				float chance = CurrentBlockManager.ChanceToLeaveBlock(playerBlock, relation);
				// Only chances at or above LeaveBlockRelationPercent, which is 0.01 by field
				// default, raise a warning.
				if (chance >= CurrentNotificationCenter.Conditions.LeaveBlockRelationPercent)
				{
					LeaveBlockNotification leaveBlockNotification =
						new LeaveBlockNotification(playerBlock.PlayersInBlock[i], playerBlock);
					leaveBlockNotificationsDicitonary.Add(playerBlock.PlayersInBlock[i], leaveBlockNotification);
					CurrentNotificationCenter.PushNotification(leaveBlockNotification);
				}
			}
			else if (leaveBlockNotificationsDicitonary.ContainsKey(playerBlock.PlayersInBlock[i]))
			{
				LeaveBlockNotification notification = leaveBlockNotificationsDicitonary[playerBlock.PlayersInBlock[i]];
				// Dropping an expired entry lets that member be tested again on the next daily
				// pass.
				if (notification.HasExpired)
				{
					leaveBlockNotificationsDicitonary.Remove(playerBlock.PlayersInBlock[i]);
				}
			}
		}
	}

	/// <summary>
	/// Unlike HandleBlockMembers, this pushes for any nonzero chance. Dictionary.Add throws if the
	/// member is already a key, so callers must check for it first.
	/// </summary>
	private void HandleSingleBlockMember(Block playerBlock, GlobalPlayer blockLeader, GlobalPlayer blockMember)
	{
		float relation = CurrentRelationsManager.GetPlayerRelation(blockMember, blockLeader);
		float chance = CurrentBlockManager.ChanceToLeaveBlock(playerBlock, relation);
		if (chance != 0)
		{
			LeaveBlockNotification leaveBlockNotification = new LeaveBlockNotification(blockMember, playerBlock);
			leaveBlockNotificationsDicitonary.Add(blockMember, leaveBlockNotification);
			CurrentNotificationCenter.PushNotification(leaveBlockNotification);
		}
	}
}
