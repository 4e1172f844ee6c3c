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

	public void SetIndustryLevel(IndustryLevel.Type type, bool force = false)
	{
		throw new NotImplementedException();
	}

	public bool CheckIfMeetsRequirements(IndustryLevel level)
	{
		throw new NotImplementedException();
	}

	public void CalculateGrow()
	{
		throw new NotImplementedException();
	}

	public void SaveState(BinaryWriter writer)
	{
		throw new NotImplementedException();
	}

	public void LoadState(BinaryReader reader)
	{
		throw new NotImplementedException();
	}
}
