using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Decides which effects are skipped when a save is loaded, because applying them a second time
/// would repeat a one-off action.
/// </summary>
public class ForbiddenEffectsOnLoad
{

	private static Dictionary<string, int> op;

	public ForbiddenEffectsOnLoad()
	{
	}

	/// <summary>
	/// Checks the selected option and relying on the parameter mapping type defines the effect category
	/// Effect category specifies the dictionary with forbidden effects
	/// </summary>
	/// <returns><c>true</c>, if effect is blocked, <c>false</c> otherwise.</returns>
	/// <param name="effect">Effect.</param>
	public static bool IsDoubleEffectForbidden(EffectValue effect)
	{
		ParameterProvider.ParameterMappingType effectCategory = effect.ParameterMapping;
		string effectParameter = effect.ParameterToModify;
		// Only custom-settings and stock-exchange effects can be forbidden; every other category
		// returns false.
		switch (effectCategory)
		{
			case ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS:
			return IsCustomSettingsDoubleEffectForbidden(effectParameter);

			case ParameterProvider.ParameterMappingType.PLAYER_STOCK_EXCHANGE:
			return IsStockExchangeDoubleEffectForbidden(effectParameter);

			default:
			return false;
		}
	}

	private static bool IsStockExchangeDoubleEffectForbidden(string field)
	{
        // Matching is exact and case-sensitive on the parameter name.
        switch (field)
		{
			case "SpyDisableStock":
			return true;
		}
        return false;
	}

	private static bool IsCustomSettingsDoubleEffectForbidden(string field){
		switch (field)
		{
			// Each listed name is blocked on load; a name not listed here is re-applied.
			case "TriggerEvent":
			case "ForceEventCheck":
			case "TriggerRandomEvent":
			case "StartFunding":
			case "StartFundingAndShowWindow":
			case "AddRandomProvinceFromNeighborhood":
			case "SpySupportRiot":
			case "TakeRandomAdjacentProvinceFromPlayer":
			case "TakeAllProvincesFromPlayer":
			case "TakeProvinceFromPlayer ":
			case "StartTerrorism":
			case "StartTerrorismIgnoreTransport":
			case "LiberateAllProvincesWithUnacceptableCulture":
			case "SetRandomFlag":
			return true;
		}
		return false;
	}

}
