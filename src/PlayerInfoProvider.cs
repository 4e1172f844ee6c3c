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
		get { throw new NotImplementedException(); }
	}

	public GlobalPlayer SelectedPlayer
	{
		get { throw new NotImplementedException(); }
	}

	public bool IsInitialized()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The human player when human is true, otherwise the selected player.
	/// </summary>
	public GlobalPlayer GetPlayer(bool human)
	{
		throw new NotImplementedException();
	}

	public int GetPlayerMoney(bool human)
	{
		throw new NotImplementedException();
	}

	public int GetPlayerDebt(bool human)
	{
		throw new NotImplementedException();
	}

	public int GetPlayerDebtMaintence(bool human)
	{
		throw new NotImplementedException();
	}

	public int GetPlayerBlockMaintence(bool human)
	{
		throw new NotImplementedException();
	}

	public float GetGDPPerCapita(bool human)
	{
		throw new NotImplementedException();
	}

	public EDlevel GetNextEconomicDevelopmentLevel(bool human)
	{
		throw new NotImplementedException();
	}

	public List<Culture> GetCountryCultureList(bool human)
	{
		throw new NotImplementedException();
	}

	public int GetArmyCost(bool human)
	{
		throw new NotImplementedException();
	}

	public List<Army.BuildUnitTask> GetArmyTasks(bool human)
	{
		throw new NotImplementedException();
	}

	public List<MilitaryUnit> GetAvailableMilitaryUnits()
	{
		throw new NotImplementedException();
	}

	public Dictionary<MilitaryUnit, ArmyUnit> GetUnitsList(bool human)
	{
		throw new NotImplementedException();
	}

	public int GetUnitAvailableAmountInArmy(bool human, MilitaryUnit unit)
	{
		throw new NotImplementedException();
	}

	public int GetUnitAmountInBlock(bool human, MilitaryUnit unit, bool first, bool second)
	{
		throw new NotImplementedException();
	}

	public int GetUnitAmountInBlock(GlobalPlayer player, MilitaryUnit unit, bool first, bool second)
	{
		throw new NotImplementedException();
	}

	public int GetUnitAmountInBlock(GlobalPlayer player, MilitaryUnit unit, bool first, bool second, bool third)
	{
		throw new NotImplementedException();
	}
}
