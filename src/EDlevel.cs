using System;

/// <summary>
/// One economic development tier (WorldEconomy.edLeveles, ordered Low, Med, High).
/// </summary>
[Serializable]
public class EDlevel
{
	public enum Type
	{
		Low,
		Med,
		High
	}

	public Type type;
	public string interialName;

	public float minimumGDPpreCapita;
	public float gdpGrowModyfier;
	public float populationGrowModyfier;
	public int hdiBasicLevel;
	public float hightUnemployesLevel;
	public float minimumGdpToUneployesFight;
	public float minTradeEffiency;
}
