using System;
using System.Runtime.Serialization;
using UnityEngine;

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
	private float hdiFromBlockIntegrationModifier;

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

	/// <summary>
	/// Effect hook of the block integrators (as GdpFromBlockIntegrationModifier on the GDP): the
	/// share of the other members' HDI that the block leader gets.
	/// </summary>
	public float HdiFromBlockIntegrationModifier
	{
		get { return hdiFromBlockIntegrationModifier; }
		set
		{
			hdiFromBlockIntegrationModifier = value;
			RecalculateHdiFromBlock();
		}
	}

	public void RecalculateHdiFromBlock()
	{
		hdiValueFromBlockIntegration = RecalculateBlock(hdiFromBlockIntegrationModifier);
	}

	/// <summary>
	/// Only the block leader gets a part: each other member's HDI (without its own block part)
	/// times the modifier, rounded per member. Example: members at 40 and 25 with 0.1 give 4 + 3 = 7.
	/// </summary>
	public int RecalculateBlock(float modifier)
	{
		if (Owner == null)
		{
			return 0;
		}
		Block block = Owner.MemberOfBlock;
		int result = 0;
		if (block != null && block.Leader == Owner)
		{
			for (int i = 0; i < block.PlayersInBlock.Count; i++)
			{
				GlobalPlayer member = block.PlayersInBlock[i];
				if (member == null || member == Owner)
				{
					continue;
				}
				PlayerHDI memberHdi = member.Economy.HDI;
				result += Mathf.RoundToInt((memberHdi.HdiLevelBasic + memberHdi.HdiLevelMod) * modifier);
			}
		}
		return result;
	}

	public override void LoadValues(GlobalPlayerDefinition playerSource)
	{
		base.LoadValues(playerSource);
		ParameterValue = playerSource.HDI.ParameterValue;
	}
}
