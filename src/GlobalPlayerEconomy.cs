using System;
using System.IO;

/// <summary>
/// A country's economy parameters (money, debt, GDP, resources, trade, unemployment, taxes,
/// development, HDI, stock exchange) and its industry level.
/// </summary>
[Serializable]
public class GlobalPlayerEconomy
{
	public PlayerMoney Money { get; set; }
	public PlayerDebt Debt { get; set; }
	public PlayerGDP GDP { get; set; }
	public PlayerResources NaturalResources { get; set; }
	public PlayerTrade ExportEffiency { get; set; }
	public PlayerUnemployment Unemployment { get; set; }
	public PlayerTaxes TaxRate { get; set; }
	public PlayerEconomicDevelopment EconomicDevelopment { get; set; }
	public PlayerHDI HDI { get; set; }
	public PlayerStockExchange StockExchange { get; set; }

	public bool IndustryLevelResourcesMeets { get; set; }
	public bool IndustryLevelHDIMeets { get; set; }

	/// <summary>
	/// Running projects' monthly upkeep, raised and lowered by the projects themselves.
	/// </summary>
	public int ProjectMoneyCost { get; set; }
	public int ProjectAPCost { get; set; }

	/// <summary>
	/// Industry part of the GDP growth.
	/// </summary>
	public float CurIndustryLevelToGDP { get; set; }

	/// <summary>
	/// Debt as a fraction of GDP.
	/// </summary>
	public float DebtPercentage { get; set; }

	public IndustryLevel CurrentIndustryLevel { get; private set; }

	/// <summary>
	/// Switches to the world economy's level of this type; without force only when the country
	/// meets that level's requirements.
	/// </summary>
	public void SetIndustryLevel(IndustryLevel.Type type, bool force = false)
	{
		IndustryLevel level = GlobalManager.Instance.economy.industryLeveles.Find(industryLevel => industryLevel.type == type);
		if(force || CheckIfMeetsRequirements(level))
		{
			CurrentIndustryLevel = level;
		}
	}

	/// <summary>
	/// Enough free natural resources and a high enough HDI for the level.
	/// </summary>
	public bool CheckIfMeetsRequirements(IndustryLevel level)
	{
		return NaturalResources.CheckIndustryLevelResources(level) && HDI.HdiLevel >= level.minimumHDILevel;
	}

	/// <summary>
	/// Refreshes whether the current industry level's requirements are met, the industry part of
	/// the GDP growth and the GDP growth.
	/// </summary>
	public void CalculateGrow()
	{
		IndustryLevelResourcesMeets = NaturalResources.CheckIndustryLevelResources(CurrentIndustryLevel);
		IndustryLevelHDIMeets = HDI.HdiLevel >= CurrentIndustryLevel.minimumHDILevel;
		CurIndustryLevelToGDP = CurrentIndustryLevel.bonusToGdpGrow;
		if(!IndustryLevelResourcesMeets || !IndustryLevelHDIMeets)
		{
			CurIndustryLevelToGDP += CurrentIndustryLevel.loseToGdpGrow;
		}
		GDP.UpdateGdpGrow();
	}

	/// <summary>
	/// Writes nothing: every part of the economy (its parameters, the flags, the costs and the
	/// industry level) is written by the player definition beside it (GlobalPlayerDefinition.
	/// SaveObject), so the pair only keeps its place in the stream.
	/// </summary>
	public void SaveState(BinaryWriter writer)
	{
	}

	public void LoadState(BinaryReader reader)
	{
	}
}
