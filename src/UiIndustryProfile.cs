/*
 * Shows the current industry level together with what it needs and gives: available against
 * required natural resources, current HDI against the level's minimum, and the level's GDP and
 * action point modifiers as percentages. A slider shows progress through the list of industry
 * levels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiIndustryProfile : UiBasicView
{
    [SerializeField]
    private Text naturalResourcesLabel;

    [SerializeField]
    private Text hdiLabel;

    [SerializeField]
    private Text gdpGrowthLabel;

    [SerializeField]
    private Text actionPointsLabel;

    [SerializeField]
    private Slider industryLevelProgressSlider;

    private GlobalPlayerEconomy PlayerEconomy
    {
        get { return CurrentPlayer.Economy; }
    }

    public override void UpdateMe()
    {
        Label.text = CurrentPlayer.Economy.CurrentIndustryLevel.interialName;

        float availableResources = PlayerEconomy.NaturalResources.AvailableResources;

        float requiredResources = PlayerEconomy.CurrentIndustryLevel.GetRequiredResources(CurrentPlayer);

        // Both values use default float formatting, with no fixed number of decimals.
        naturalResourcesLabel.text = string.Format("{0}/{1}", availableResources, requiredResources);

        hdiLabel.text = string.Format("{0}/{1}", PlayerEconomy.HDI.HdiLevel, PlayerEconomy.CurrentIndustryLevel.minimumHDILevel); 

        gdpGrowthLabel.text = GetPercentFormat(PlayerEconomy.CurIndustryLevelToGDP, "F2");
        actionPointsLabel.text = GetPercentFormat(CurrentPlayer.CurIndustryLevelToAP, "F2");

        SetSliderValue();
    }

    private void SetSliderValue()
    {
        int totalIndustryLevelesCount = GlobalManager.Instance.economy.industryLeveles.Count;
        int currPlayerIndustryLevel = (int)PlayerEconomy.CurrentIndustryLevel.type;
        // Example: type value 2 with 5 levels gives 3/5 = 0.6; the +1 makes the first level fill
        // part of the slider and a level whose value is the count minus one fill it completely.
        industryLevelProgressSlider.value = (currPlayerIndustryLevel + 1) / (float)totalIndustryLevelesCount;
    }
}
