/*
 * Shows the current economic development level name, GDP per capita against the next level's
 * minimum, and the level's GDP and population growth modifiers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEDLevel : UiBasicView {

    [SerializeField]
    private Text nextEDLevelLabel;

    [SerializeField]
    private Text EDtoGDPGrowthLabel;

    [SerializeField]
    private Text EDtoPopulationGrowthLabel;

    private string perCapita;
    [SerializeField]
    private string perCapitaKey = "PER_CAPITA";

    [SerializeField]
    private int floatingPoint = 2;

    /// <summary>
    /// With floatingPoint 2 this gives "F2", so 1234.5 prints as "1234.50".
    /// </summary>
    private string FloatFormat
    {
        get
        {
            return "F" + floatingPoint;
        }
    }

    private void Start()
    {
        perCapita = LanguageManager.Instance.GetValue(perCapitaKey);
    }

	public override void UpdateMe ()
    {
        EDlevel currLevel = CurrentPlayer.Economy.EconomicDevelopment.EDLevel;
        Label.text = currLevel.interialName;

        string nextEdValue = PlayerInfo.GetNextEconomicDevelopmentLevel(checkForHumanPlayer).minimumGDPpreCapita.ToString(FloatFormat);
        string currEdValue = PlayerInfo.GetGDPPerCapita(checkForHumanPlayer).ToString(FloatFormat);

        // Example: a per-capita value of 812.4 and a next minimum of 1000 give "812.40/1000.00".
        nextEDLevelLabel.text = string.Format("{0}/{1}", currEdValue, nextEdValue);
        // The GDP modifier uses default formatting with an x suffix, such as "1.2x", while the
        // population modifier becomes a percentage, such as 0.015 shown as "1.50%".
        EDtoGDPGrowthLabel.text = string.Format("{0}x",  currLevel.gdpGrowModyfier.ToString());
        EDtoPopulationGrowthLabel.text = GetPercentFormat(currLevel.populationGrowModyfier, "F2"); 
	}
}
