using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World economy settings of a scenario (development tiers, industry levels, debt, unemployment
/// and trade constants) and the ranking of players by economy.
/// </summary>
public class WorldEconomy : MonoBehaviour, ITick
{
	public static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;

	public List<EDlevel> edLeveles = new List<EDlevel>();
	public List<IndustryLevel> industryLeveles = new List<IndustryLevel>();

	public float gdpDefaultGrow;
	public float debtMonthIntres;
	public float debtMaxPercentOfGdp;
	public float maximumUnemployedChanges;
	public float hightUneployesUnheappyMod;

	public float provinceMinGDPValue;
	public float provinceMinPopulationValue;
	public float resourcesInProvinceMultiplayer = 1f;

	public float tradeDistanceMin;
	public float tradeDistanceMax;
	public float tradeDistanceModyfier;
	public float tradeImportExportModifier;
	public float tradeInBlockBonus;

	private List<GlobalPlayer> playersByEconomy = new List<GlobalPlayer>();

	/// <summary>
	/// Current world economy growth, set by GetWorldEconomySimulationState.
	/// </summary>
	public float WorldGrow { get; private set; }

	/// <summary>
	/// Players ordered by GDP, highest first; refreshed by UpdateTopEconomyList.
	/// </summary>
	public List<GlobalPlayer> PlayersByEconomy
	{
		get { return playersByEconomy; }
	}

	public void Tick()
	{
		throw new NotImplementedException();
	}

	public void GetWorldEconomySimulationState()
	{
		throw new NotImplementedException();
	}

	public void UpdateTopEconomyList(bool force)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Null when no industry level has this id.
	/// </summary>
	public IndustryLevel GetIndustryLevelById(string id)
	{
		return industryLeveles.Find(level => level.id == id);
	}

	public IndustryLevel GetNextIndustryLevel(IndustryLevel.Type currentType, bool lower)
	{
		throw new NotImplementedException();
	}

	public float GetBonusFromTaxes(float taxRate)
	{
		throw new NotImplementedException();
	}

	public float GetMoneyIncomeFromTaxes(float taxRate)
	{
		throw new NotImplementedException();
	}

	public float GetUnheappyModFromTaxes(float taxRate)
	{
		throw new NotImplementedException();
	}

	public float GetUnemplyedToPopulationGrow(float unemployment)
	{
		throw new NotImplementedException();
	}

	public float GetUnemplyedGrowFromGdpLeak(float gdpGrowAboveMinimum)
	{
		throw new NotImplementedException();
	}
}
