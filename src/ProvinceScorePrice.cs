using System;
using UnityEngine;

/// <summary>
/// Prices a province in score points for peace negotiations.
/// </summary>
[Serializable]
public class ProvinceScorePrice
{
	/// <summary>
	/// War score asked per score point the province brings.
	/// </summary>
	[SerializeField]
	private float scorePerProvincePoint = 5f;

	/// <summary>
	/// Multiplies the price of a province in the taking country's core.
	/// </summary>
	[SerializeField]
	private float coreProvinceModifier = 0.5f;

	/// <summary>
	/// The war score the player must give for the province.
	/// </summary>
	public float CalculateScore(PlayerProvince province, GlobalPlayer player)
	{
		float score = province.Prov.scorePoints * scorePerProvincePoint;
		if (player.Country.ProvinceInCountryCore(province.Prov.id))
		{
			score *= coreProvinceModifier;
		}
		return score;
	}
}
