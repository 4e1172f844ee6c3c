using System;

/// <summary>
/// How attractive one stock exchange is to a player.
/// </summary>
[Serializable]
public class StockExchangeAttractionContainer
{
	public float AttractionFactorValue { get; set; }
}
