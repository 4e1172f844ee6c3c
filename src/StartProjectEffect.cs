/*
 * Unlocks the configured project for every non-null target on activation and ends that project's
 * tree for the same targets on deactivation, both keyed by ProjectId.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

#region StartProjectEffect

[Serializable]
public class StartProjectEffect : ResolutionEffect
{
	#region Inspector members

	[SerializeField]
	private string projectId;

	#endregion

	#region Encapsulated members

	public string ProjectId
	{
		get
		{
			return projectId;
		}
		set
		{
			projectId = value;
		}
	}

	#endregion

	#region Public methods

	public StartProjectEffect()
	{
		effectType = EffectType.START_PROJECT;
	}

	public override void ActivateEffect(List<GlobalPlayer> targetPlayers)
	{
		// Walks the list from last to first and needs it non-null; the base parameterless overload
		// only calls this with a non-null list.
		for (int i = targetPlayers.Count - 1; i >= 0; i--)
		{
			GlobalPlayer player = targetPlayers[i];
			if (player != null)
			{
				player.Programs.UnlockProjectOnStart(ProjectId, false);                
			}
		}
	}

	public override void DeactivateEffect(List<GlobalPlayer> targetPlayers)
	{
		for (int i = targetPlayers.Count - 1; i >= 0; i--)
		{
			GlobalPlayer player = targetPlayers[i];
			if (player != null)
			{
				player.Programs.EndProjectTree(ProjectId);
			}
		}
	}

	#endregion
}
#endregion
