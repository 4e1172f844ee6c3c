/*
 * Selects players whose BadBoy.ParameterValue reaches a threshold; when the base
 * ResolutionCondition applies a target limit, GetPlayers ranks the matches from highest to lowest
 * value before truncating, so the highest values are kept.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

[Serializable]
public class ConditionWarmonger : ResolutionCondition
{
	#region Inspector members

	[SerializeField]
	private int warmongerLevel;

	#endregion

	#region Encapsulated members

	public int WarmongerLevel
	{
		get
		{
			return warmongerLevel;
		}
		set
		{
			warmongerLevel = value;
		}
	}

	#endregion

	#region Public methods

	public ConditionWarmonger()
	{
		conditionType = ConditionType.HIGH_WARMONGER;
	}

	#endregion

	#region Protected methods

	protected override List<GlobalPlayer> GetAllPlayers(List<GlobalPlayer> definedTargets)
	{
		List<GlobalPlayer> result = new List<GlobalPlayer>();
		for (int i = 0; i < definedTargets.Count; i++)
		{
			// Inclusive threshold: with WarmongerLevel 5, a player at exactly 5 qualifies.
			if (definedTargets[i].BadBoy.ParameterValue >= WarmongerLevel)
			{
				result.Add(definedTargets[i]);
			}
		}

		return result;
	}

	protected override List<GlobalPlayer> GetPlayers(List<GlobalPlayer> definedTargets, int playersLimit)
	{
		List<GlobalPlayer> result = GetAllPlayers(definedTargets);
		result.Sort(ComparePlayersByWarmonger);

		if (result.Count > playersLimit)
		{
			result = result.GetRange(0, playersLimit);
		}

		return result;
	}

	#endregion

	#region Private methods

	private int ComparePlayersByWarmonger(GlobalPlayer currentPlayer, GlobalPlayer nextPlayer)
	{
		// Negating CompareTo sorts descending: values 2, 7, 5 become 7, 5, 2, and a limit of 2
		// keeps 7 and 5.
		return currentPlayer.BadBoy.ParameterValue.CompareTo(nextPlayer.BadBoy.ParameterValue) * -1;
	}

	#endregion
}
