/// <summary>
/// The province value a building changes.
/// </summary>
public enum ProvinceBuildingEffectType
{
	BASE_GDP,
	POPULATION,
	RESOURCES,
	SCORE_POINTS
}
