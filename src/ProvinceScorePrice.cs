using System;

/// <summary>
/// Prices a province in score points for peace negotiations.
/// </summary>
[Serializable]
public class ProvinceScorePrice
{
	public float CalculateScore(PlayerProvince province, GlobalPlayer player)
	{
		throw new NotImplementedException();
	}
}
