using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the views show about a player: the human player, or the one selected on the map.
/// </summary>
public class PlayerInfoProvider : MonoBehaviour
{
	public GlobalPlayer HumanPlayer
	{
		get { return GlobalManager.Instance.Player; }
	}

	/// <summary>
	/// The owner of the province selected on the map.
	/// </summary>
	public GlobalPlayer SelectedPlayer
	{
		get { return GlobalManager.Instance.camSelector.SelectedPlayer; }
	}

	/// <summary>
	/// Whether the player data exists (a human player has been set).
	/// </summary>
	public bool IsInitialized()
	{
		return GlobalManager.Instance != null && GlobalManager.Instance.Player != null;
	}

	/// <summary>
	/// The human player when human is true, otherwise the selected player.
	/// </summary>
	public GlobalPlayer GetPlayer(bool human)
	{
		return human ? HumanPlayer : SelectedPlayer;
	}

	public int GetPlayerMoney(bool human)
	{
		return GetPlayer(human).Economy.Money.ParameterValue;
	}

	public int GetPlayerDebt(bool human)
	{
		return GetPlayer(human).Economy.Debt.ParameterValue;
	}

	/// <summary>
	/// The monthly interest of the debt.
	/// </summary>
	public int GetPlayerDebtMaintence(bool human)
	{
		return GetPlayer(human).Economy.Debt.GetMonthlyCosts();
	}

	/// <summary>
	/// The monthly block upkeep in money; only a block leader pays one.
	/// </summary>
	public int GetPlayerBlockMaintence(bool human)
	{
		PlayerMoney money = GetPlayer(human).Economy.Money;
		money.RecalculateGdpFromBlock();
		return money.BlockMaintenanceCost;
	}

	public float GetGDPPerCapita(bool human)
	{
		return GetPlayer(human).Economy.GDP.PerCapita;
	}

	/// <summary>
	/// The development level above the player's; the highest level has none above it and gives
	/// itself.
	/// </summary>
	public EDlevel GetNextEconomicDevelopmentLevel(bool human)
	{
		List<EDlevel> levels = GlobalManager.Instance.economy.edLeveles;
		int next = GetPlayer(human).Economy.EconomicDevelopment.GetEDLevelValue() + 1;
		return levels[Mathf.Min(next, levels.Count - 1)];
	}

	public List<Culture> GetCountryCultureList(bool human)
	{
		return GetPlayer(human).Country.CurrentCultures;
	}

	/// <summary>
	/// The army's upkeep, with its theatres and cost modifiers.
	/// </summary>
	public int GetArmyCost(bool human)
	{
		return GetPlayer(human).Army.ArmyCosts.GetArmyUpkeepCost();
	}

	/// <summary>
	/// The army's recruitment queue.
	/// </summary>
	public List<Army.BuildUnitTask> GetArmyTasks(bool human)
	{
		return GetPlayer(human).Army.BuildTasks;
	}

	/// <summary>
	/// Every unit type defined in the game data.
	/// </summary>
	public List<MilitaryUnit> GetAvailableMilitaryUnits()
	{
		return GlobalManager.Instance.Data.units;
	}

	public Dictionary<MilitaryUnit, ArmyUnit> GetUnitsList(bool human)
	{
		return GetPlayer(human).Army.Units;
	}

	/// <summary>
	/// Units of this type at home.
	/// </summary>
	public int GetUnitAvailableAmountInArmy(bool human, MilitaryUnit unit)
	{
		return GetPlayer(human).Army.GetAvailableUnitsNumber(unit);
	}

	public int GetUnitAmountInBlock(bool human, MilitaryUnit unit, bool ignorePlayerArmy, bool totalNumber)
	{
		return GetUnitAmountInBlock(GetPlayer(human), unit, ignorePlayerArmy, totalNumber);
	}

	public int GetUnitAmountInBlock(GlobalPlayer player, MilitaryUnit unit, bool ignorePlayerArmy, bool totalNumber)
	{
		return GetUnitAmountInBlock(player, unit, ignorePlayerArmy, totalNumber, false);
	}

	/// <summary>
	/// Units of this type in the player's block (Block.GetUnitAmountInBlock), or in the player's
	/// own army when it is in none; ignorePlayerArmy leaves the player's own units out.
	/// </summary>
	public int GetUnitAmountInBlock(GlobalPlayer player, MilitaryUnit unit, bool ignorePlayerArmy, bool totalNumber, bool inWar)
	{
		if(player.MemberOfBlock != null)
		{
			return player.MemberOfBlock.GetUnitAmountInBlock(unit, ignorePlayerArmy, player, totalNumber, inWar);
		}
		if(ignorePlayerArmy)
		{
			return 0;
		}
		if(inWar)
		{
			return player.Army.GetUnitNumber(unit) - player.Army.GetAvailableUnitsNumber(unit);
		}
		return totalNumber ? player.Army.GetUnitNumber(unit) : player.Army.GetAvailableUnitsNumber(unit);
	}
}
