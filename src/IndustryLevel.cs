using UnityEngine;
using System;


/// <summary>
/// Configuration for one industry tier and its resource requirement.
/// </summary>
[Serializable]
public class IndustryLevel 
{
	public enum Type
	{
		Agriculture = 0,
		Mining_Production,
		HT_Services
	}

	public string id;
	public Type type;
	public string interialName;
    public string localzationKey;
	public Sprite icon;
	public string descriptionKey;

	/// <summary>
	/// How many resources is required for each unemployed person
	/// </summary>
	public float populationToRequiredResources;
	/// <summary>
	/// How many resources is required for each mld of GDP
	/// </summary>
	public float gdpToRequiredResources;
	/// <summary>
	/// a bass value for required resources
	/// </summary>
	public float baseResources;

	/// <summary>
	/// HDI level to enable this industry
	/// </summary>
	public float minimumHDILevel;

	public float bonusToGdpGrow = 1f;
	public float loseToGdpGrow = 0.5f;
	public float bonusToActionPoint = 1f;
	public float loseToActionPoints = -0.1f;

    public void LoadLocalization()
    {
        var lang = LanguageManager.Instance;
        var locale = lang.GetValue(localzationKey);
        // The name is replaced only when a translation exists, so an empty lookup keeps the name
        // from the inspector.
        if (locale != string.Empty)
        {
            this.interialName = locale;
        }
    }

	/// <summary>
	/// baseResources is added to the per-person and per-GDP terms.
	/// Example: population 100, rate 0.1, GDP 50, rate 0.2, base 2 gives 2 + 100·0.1 + 50·0.2 = 22.
	/// </summary>
	public float GetRequiredResources(GlobalPlayer player)
	{
		float ubemployedRvsource = player.Population.ParameterValue * populationToRequiredResources;
		float gdpResource = player.Economy.GDP.ParameterValue * gdpToRequiredResources;
		float requiredResources = baseResources + ubemployedRvsource + gdpResource;
		return requiredResources;
	}
}
