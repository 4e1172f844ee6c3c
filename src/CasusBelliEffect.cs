/*
 * Tags itself as a casus-belli effect; deactivation skips a null list and otherwise clears the
 * given target list in place.
 */
#region Using Directives

using System.Collections.Generic;
using UnityEngine;

#endregion

public class CasusBelliEffect : ResolutionEffect
{
	#region Public methods

	public CasusBelliEffect()
	{
		effectType = EffectType.CASUS_BELLI;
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
