/*
 * Filters players by political system: GetAllPlayers keeps, in input order, every target whose
 * PoliticSystem type equals the configured value, and GetPlayers truncates that match list to a
 * limit. The base ResolutionCondition decides which method is called.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class ConditionPoliticalSystem : ResolutionCondition
{
	#region Inspector members

	[SerializeField]
	private PoliticSystem.Type politicalSystem;

	#endregion

	#region Encapsulated members

	public PoliticSystem.Type PoliticalSystem
	{
		get
		{
			return politicalSystem;
		}
		set
		{
			politicalSystem = value;
		}
	}

	#endregion

	#region Public methods

	public ConditionPoliticalSystem()
	{
		conditionType = ConditionType.POLITICAL_SYSTEM;
	}

	#endregion

	#region Protected methods

	protected override List<GlobalPlayer> GetAllPlayers(List<GlobalPlayer> definedTargets)
	{
		List<GlobalPlayer> result = new List<GlobalPlayer>();
		for (int i = 0; i < definedTargets.Count; i++)
		{
			if (definedTargets[i].PoliticSystem.type == PoliticalSystem)
			{
				result.Add(definedTargets[i]);
			}
		}

		return result;
	}
	#endregion

	#region Protected methods

	protected override List<GlobalPlayer> GetPlayers(List<GlobalPlayer> definedTargets, int playersLimit)
	{
		List<GlobalPlayer> result = GetAllPlayers(definedTargets);

		if (result.Count > playersLimit)
		{
			// No sorting happens first, so a limit keeps the earliest matches; for example,
			// matches A, B, C with a limit of 2 return A and B.
			result = result.GetRange(0, playersLimit);
		}

		return result;
	}

	#endregion
}
