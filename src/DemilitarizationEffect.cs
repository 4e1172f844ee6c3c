/*
 * Applies a demilitarization army modifier to each non-null target when activated and reverts it
 * on deactivation, passing the same ArmyLimitModifier to both calls.
 */
#region Using Directives

using System.Collections.Generic;
using UnityEngine;

#endregion

public class DemilitarizationEffect : ResolutionEffect
{
	#region Inspector members

	[SerializeField]
	private float armyLimitModifier = 0.2f;

	#endregion

	#region Encapsulated members

	public float ArmyLimitModifier
	{
		get
		{
			return armyLimitModifier;
		}
		set
		{
			armyLimitModifier = value;
		}
	}

	#endregion

	#region Public methods

	public DemilitarizationEffect()
	{
		effectType = EffectType.DEMILITARIZATION;
	}

	public override void ActivateEffect(List<GlobalPlayer> targetPlayers)
	{
		// Needs a non-null list; the base parameterless ActivateEffect checks this before calling.
		for (int i = 0; i < targetPlayers.Count; i++)
		{
			if (targetPlayers[i] != null)
			{
				targetPlayers[i].Army.DemilitarisationArmyAdd(ArmyLimitModifier, false);
			}
		}
	}

	public override void DeactivateEffect(List<GlobalPlayer> targetPlayers)
	{
		for (int i = 0; i < targetPlayers.Count; i++)
		{
			if (targetPlayers[i] != null)
			{
				targetPlayers[i].Army.DemilitarisationArmyRevert(ArmyLimitModifier);
			}
		}
	}

	#endregion
}
