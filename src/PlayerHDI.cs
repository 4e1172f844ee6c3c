using System;
using System.Runtime.Serialization;

/// <summary>
/// Human development index: a basic level from the economic development tier, a modifier from
/// effects and a part from block integration.
/// </summary>
[Serializable]
public class PlayerHDI : IntParameter
{
	private int hdiLevelBasic;
	private int hdiLevelMod;
	private int hdiValueFromBlockIntegration;

	public PlayerHDI()
	{
	}

	public PlayerHDI(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
	{
	}

	public PlayerHDI(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	/// <summary>
	/// Set from the economic development tier.
	/// </summary>
	public int HdiLevelBasic
	{
		get { return hdiLevelBasic; }
		set { hdiLevelBasic = value; }
	}

	public int HdiLevelMod
	{
		get { return hdiLevelMod; }
		set { hdiLevelMod = value; }
	}

	public int HdiValueFromBlockIntegration
	{
		get { return hdiValueFromBlockIntegration; }
	}

	/// <summary>
	/// Basic level plus the effects' modifier plus the block part.
	/// </summary>
	public int HdiLevel
	{
		get { return hdiLevelBasic + hdiLevelMod + hdiValueFromBlockIntegration; }
	}

	public void RecalculateHdiFromBlock()
	{
		throw new NotImplementedException();
	}

	public override void LoadValues(GlobalPlayerDefinition playerSource)
	{
		base.LoadValues(playerSource);
		ParameterValue = playerSource.HDI.ParameterValue;
	}
}
