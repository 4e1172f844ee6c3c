/*
 * Filters players by exact economic-development level: GetAllPlayers keeps, in input order, each
 * target whose level type equals the configured one, and GetPlayers then truncates that result;
 * the base ResolutionCondition chooses which of the two runs.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class ConditionEconomicDevelopment : ResolutionCondition
{
	#region Inspector members

	[SerializeField]
	private EDlevel.Type economicDevelopment;

	#endregion

	#region Encapsulated members

	public EDlevel.Type EconomicDevelopment
	{
		get
		{
			return economicDevelopment;
		}
		set
		{
			economicDevelopment = value;
		}
	}

	#endregion

	#region Public methods

	public ConditionEconomicDevelopment()
	{
		conditionType = ConditionType.ECONOMIC_DEVELOPMENT;
	}

	#endregion

	#region Protected methods

	protected override List<GlobalPlayer> GetAllPlayers(List<GlobalPlayer> definedTargets)
	{
		List<GlobalPlayer> result = new List<GlobalPlayer>();
		for (int i = 0; i < definedTargets.Count; i++)
		{
			if (definedTargets[i].Economy.EconomicDevelopment.EDLevel.type == EconomicDevelopment)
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
			// With 5 matches and a limit of 3, input entries 0 to 2 survive; a limit of 0 yields
			// an empty list.
			result = result.GetRange(0, playersLimit);
		}

		return result;
	}

	#endregion
}
