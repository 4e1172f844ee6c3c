/*
 * A ScriptableObject asset that only holds data, with no methods. Its fields come in pairs: a copy
 * flag, then the value that flag governs. Strings start empty rather than null. Whether a value is
 * used depends on its flag, and the asset itself never checks it.
 */
using System;
using UnityEngine;

/// <summary>
/// Overrides for project definition values: each copy flag makes Project read the matching value
/// from here instead of from its ProjectDefinition.
/// </summary>
[Serializable]
public class ProjectDefinitionSetupTool : ScriptableObject
{
	public bool copyName;
	/// <summary>
	/// The new modifier hides UnityEngine.Object.name, so this is a separate serialized string,
	/// independent of the asset's own object name.
	/// </summary>
	public new string name = string.Empty;
	public bool copyDisplayName;
	public string displayName = string.Empty;
	public bool copyDescription;
	public string description = string.Empty;
	public bool copyShortDescription;
	public string shortDescription = string.Empty;
	public bool copyIcon;
	/// <summary>
	/// The Texture icon and the Sprite icon have separate flags, so either one can be overridden
	/// without the other.
	/// </summary>
	public Texture icon;
	public bool copyIconSprite;
	public Sprite iconSprite;
	public bool copyInplementationTime;
	public int inplementationTime;
	public bool copyCooldownTime;
	public int cooldownTime;
	public bool copyInplementationMoney;
	public int inplementationMoney;
	public bool copyInplementationAP;
	public int inplementationAP;
	public bool copyMaintanceMoney;
	public int maintanceMoney;
	public bool copyMaintanceAp;
	public int maintanceAP;
	public bool copyScaleCostToProvinceNr;
	/// <summary>
	/// In the scaling pairs both fields are bools: the copy flag decides whether to override, and
	/// this flag is the overriding value itself.
	/// </summary>
	public bool scaleCostToProvinceNr;
	public bool copyCostPerProvince;
	public float costPerProvince;
	public bool copyScaleCostToPopulation;
	public bool scaleCostToPopulation;
	public bool copyCostPerPopulationPopulationMember;
	public float costPerPopulationPopulationMember;
	public bool copyScaleCountryGdp;
	public bool scaleCountryGdp;
	public bool copyCostPerGdp;
	public float costPerGdp;
	public bool copyScaleImplementationToGdp;
	public bool scaleImplementationToGdp;
	public bool copyImplementationScalePerGdp;
	public float implementationScalePerGdp;
	public bool copyScaleImplementationToPopulation;
	public bool scaleImplementationToPopulation;
	public bool copyImplementationScalePerPopulation;
	public float implementationScalePerPopulation;
	public bool copyScaleImplementationToProvinceNumber;
	public bool scaleImplementationToProvinceNumber;
	public bool copyImplementationScalePerProvince;
	public float implementationScalePerProvince;
}
