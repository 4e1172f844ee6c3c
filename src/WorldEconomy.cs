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

	/// <summary>
	/// The simulated world economy: world growth by game month (months since the scenario start).
	/// </summary>
	public AnimationCurve worldGrowByMonth = new AnimationCurve();

	[Header("Curves")]
	public AnimationCurve taxesToGdpGrowBonus = new AnimationCurve();
	public AnimationCurve taxesToMoneyIncome = new AnimationCurve();
	public AnimationCurve taxesToUnheappyMod = new AnimationCurve();
	public AnimationCurve unemployedToPopulationGrow = new AnimationCurve();
	public AnimationCurve gdpLeakToUnemployedGrow = new AnimationCurve();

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

	private void Start()
	{
		GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
	}

	/// <summary>
	/// Daily: the world growth of the current month and the ranking by GDP.
	/// </summary>
	public void Tick()
	{
		GetWorldEconomySimulationState();
		UpdateTopEconomyList(false);
	}

	/// <summary>
	/// Reads the world growth for the current game month, so a new or loaded game gets the state
	/// of its date.
	/// </summary>
	public void GetWorldEconomySimulationState()
	{
		WorldGrow = worldGrowByMonth.Evaluate(GlobalManager.Instance.timer.GetCurentTimeInMonths());
	}

	/// <summary>
	/// Rebuilds the list when forced or when the number of countries changed; otherwise only sorts
	/// it again.
	/// </summary>
	public void UpdateTopEconomyList(bool force)
	{
		List<GlobalPlayer> players = GlobalManager.Instance.Countries.Gplayers;
		if (force || playersByEconomy.Count != players.Count)
		{
			playersByEconomy.Clear();
			playersByEconomy.AddRange(players);
		}
		playersByEconomy.Sort(ComparePlayersGdp);
	}

	private int ComparePlayersGdp(GlobalPlayer currentPlayer, GlobalPlayer nextPlayer)
	{
		return nextPlayer.Economy.GDP.ParameterValue.CompareTo(currentPlayer.Economy.GDP.ParameterValue);
	}

	/// <summary>
	/// Null when no industry level has this id.
	/// </summary>
	public IndustryLevel GetIndustryLevelById(string id)
	{
		return industryLeveles.Find(level => level.id == id);
	}

	/// <summary>
	/// The level one step above (or below when lower) in the type order; null at either end.
	/// </summary>
	public IndustryLevel GetNextIndustryLevel(IndustryLevel.Type currentType, bool lower)
	{
		IndustryLevel.Type nextType = currentType + (lower ? -1 : 1);
		return industryLeveles.Find(level => level.type == nextType);
	}

	/// <summary>GDP growth bonus at this tax rate.</summary>
	public float GetBonusFromTaxes(float taxRate)
	{
		return taxesToGdpGrowBonus.Evaluate(taxRate);
	}

	/// <summary>Share of GDP paid as taxes at this tax rate.</summary>
	public float GetMoneyIncomeFromTaxes(float taxRate)
	{
		return taxesToMoneyIncome.Evaluate(taxRate);
	}

	/// <summary>Province unrest at this tax rate.</summary>
	public float GetUnheappyModFromTaxes(float taxRate)
	{
		return taxesToUnheappyMod.Evaluate(taxRate);
	}

	/// <summary>Population growth modifier at this unemployment.</summary>
	public float GetUnemplyedToPopulationGrow(float unemployment)
	{
		return unemployedToPopulationGrow.Evaluate(unemployment);
	}

	/// <summary>Unemployment change for GDP growth above (or below) the development minimum.</summary>
	public float GetUnemplyedGrowFromGdpLeak(float gdpGrowAboveMinimum)
	{
		return gdpLeakToUnemployedGrow.Evaluate(gdpGrowAboveMinimum);
	}
}
