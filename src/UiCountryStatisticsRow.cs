using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One recycled row of the country statistics list: the country's place, name and flag.
/// </summary>
public class UiCountryStatisticsRow : UiScrollingElement<GlobalPlayer>
{
    [SerializeField]
    private Text nameLabel;
    [SerializeField]
    private Image countryFlag;

    public override void LoadElement(GlobalPlayer newElement)
    {
        base.LoadElement(newElement);
        Reload();
    }

    public override void Reload()
    {
        if (CurrElement == null)
        {
            return;
        }

        nameLabel.text = string.Format("{0}. {1}", (Index + 1).ToString(), CurrElement.Country.interialName);
        countryFlag.sprite = CurrElement.Country.flagSprite;
    }
}
