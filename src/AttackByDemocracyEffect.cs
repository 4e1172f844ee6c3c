/*
 * Tags itself as an attack-target effect; deactivation empties the passed list in place, which via
 * the base parameterless call is the effect's own TargetPlayers list.
 */
#region Using Directives

using System.Collections.Generic;
using UnityEngine;

#endregion

public class AttackByDemocracyEffect : ResolutionEffect
{
	#region Public methods

	public AttackByDemocracyEffect()
	{
		effectType = EffectType.ATTACK_TARGET;
	}

	public override void ActivateEffect(List<GlobalPlayer> targetPlayers)
	{
	}

	public override void DeactivateEffect(List<GlobalPlayer> targetPlayers)
	{
		if (targetPlayers != null)
		{
			targetPlayers.Clear();
		}
	}

	#endregion
}
