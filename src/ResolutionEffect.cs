/*
 * Base for resolution effects: the parameterless ActivateEffect and DeactivateEffect forward the
 * stored TargetPlayers list to the subclass overloads, skipping the call while that list is null.
 * Proposer, TargetPlayers and AlreadyActive are plain settable state for callers, and the
 * GlobalManager is fetched lazily.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

[Serializable]
public abstract class ResolutionEffect : ScriptableObject
{
	public enum EffectType
	{
		CASUS_BELLI,
		DEMILITARIZATION,
		ATTACK_TARGET,
		UNHAPPY_CULTURE,
		UNHAPPY_CIVILIZATION,
		TRIGGER_EVENT,
		START_PROJECT,
		START_FUNDING
	}

	#region Protected members

	/// <summary>
	/// Set by each subclass constructor and exposed through CurrentEffectType.
	/// </summary>
	protected EffectType effectType;

	#endregion

	#region Private members

	private GlobalPlayer proposer;
	private List<GlobalPlayer> targetPlayers;
	private GlobalManager globalManager;

	#endregion

	#region Encapsulated members

	public EffectType CurrentEffectType
	{
		get
		{
			return effectType;
		}
	}

	public bool AlreadyActive { get; set; }

	public GlobalPlayer Proposer
	{
		get
		{
			return proposer;
		}
		set
		{
			proposer = value;
		}
	}

	public List<GlobalPlayer> TargetPlayers
	{
		get
		{
			return targetPlayers;
		}
		set
		{
			targetPlayers = value;
		}
	}

	protected GlobalManager CurrentGlobalManager
	{
		get
		{
			// Looks up GlobalManager.Instance on first use and caches it; the lookup repeats only
			// while the cached reference is null.
			if (globalManager == null)
			{
				globalManager = GlobalManager.Instance;
			}
			return globalManager;
		}
	}

	#endregion

	#region Public methods

	public virtual void ActivateEffect()
	{
		if (targetPlayers != null)
		{
			ActivateEffect(targetPlayers);
		}
	}

	public virtual void DeactivateEffect()
	{
		if (targetPlayers != null)
		{
			DeactivateEffect(targetPlayers);
		}
	}

	public abstract void ActivateEffect(List<GlobalPlayer> targetPlayers);

	public abstract void DeactivateEffect(List<GlobalPlayer> targetPlayers);

	#endregion
}
