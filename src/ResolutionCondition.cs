/*
 * Chooses a resolution's target players: GetTargetsList takes the proposition's defined targets,
 * drops the proposer unless ProposerCanBeSelected, then calls the subclass's limited GetPlayers
 * only when the proposition has a target limit and IgnoreLimits is off, otherwise the unlimited
 * GetAllPlayers. GetPlayersWhoMeetConditions uses the unlimited filter.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

[Serializable]
public abstract class ResolutionCondition : ScriptableObject
{
	#region Inspector members

	[SerializeField]
	private bool ignoreLimits;

	#endregion

	public enum ConditionType
	{
		HIGH_WARMONGER,
		POLITICAL_SYSTEM,
		ECONOMIC_DEVELOPMENT
	}

	#region Protected members

	protected ConditionType conditionType;

	#endregion

	#region Encapsulated members

	public ConditionType CurrentConditionType
	{
		get
		{
			return conditionType;
		}
	}

	public bool IgnoreLimits
	{
		get
		{
			return ignoreLimits;
		}
		set
		{
			ignoreLimits = value;
		}
	}

	#endregion

	#region Public methods

	public List<GlobalPlayer> GetTargetsList(ResolutionProposition resolutionProposition)
	{
		List<GlobalPlayer> definedTargetPlayers = resolutionProposition.DefinedTargetPlayers;
		if (!resolutionProposition.ProposerCanBeSelected)
		{
			// Removes the proposer from the list the DefinedTargetPlayers property returns, before
			// any filtering, so a limit counts only other players.
			definedTargetPlayers.Remove(resolutionProposition.Proposer);
		}

		if (resolutionProposition.HasTargetLimit && !IgnoreLimits)
		{
			return GetPlayers(definedTargetPlayers, resolutionProposition.TargetLimit);
		}
		else
		{
			return GetAllPlayers(definedTargetPlayers);
		}
	}

	public List<GlobalPlayer> GetPlayersWhoMeetConditions(List<GlobalPlayer> playersToCheck)
	{
		return GetAllPlayers(playersToCheck);
	}

	#endregion

	#region Protected methods

	protected abstract List<GlobalPlayer> GetAllPlayers(List<GlobalPlayer> definedTargets);

	protected abstract List<GlobalPlayer> GetPlayers(List<GlobalPlayer> definedTargets, int playersLimit);

	#endregion
}
