using System;
using UnityEngine;

/// <summary>
/// Scenario-wide start settings (GameData.others): action points, province multipliers, unrest
/// smoothing and weather intervals.
/// </summary>
[Serializable]
public class GameStartData
{
	public float actionPointsMultiplier = 1f;
	public int basicActionPointsBonus;
	public int actionPointsLimit;
	public AnimationCurve populationToActionPointsModifier;
	public float populationMultiplierForPopulationActionPointsModifier = 1f;

	public float provincePopulationMultiplayer = 1f;
	public float provinceGdpMultiplayer = 1f;

	public int unhappyChangeLimitTimePeroid;
	public float unhappyChangeOverPeroid;

	public int daysBetweenWeaterChangesMin;
	public int daysBetweenWeaterChangesMax;
}
