/*
 * A country button in the choose-country menu: SetupCountry shows the country's name and flag and
 * tints the flag with the demo button colour when the country isn't available in the demo outside
 * a tutorial. SelectCountry passes the country's id to the parent menu, which moves the camera to
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using DLC;

public class UiCountryToChoose : UiBasicView
{
    public UiChooseCountryMenu ParentMenu { get; set; }
    public Country CurrentCountry { get; private set; }

    [SerializeField]
    private UnityEngine.UI.Image flag;
    
    private bool notAviableInDemo = false;

    public void SetupCountry(Country country, Scenario currentScenario)
    {
        CurrentCountry = country;
        if (CurrentCountry != null)
        {
            Label.text = CurrentCountry.interialName;
            flag.sprite = CurrentCountry.flagSprite;
        }

        DemoOptions demo = GlobalManager.Instance.DemoOptions;

		if(currentScenario.isTutorial == false && demo.IsCountryAvailable(CurrentCountry.id, currentScenario.id) == false)
		{
			notAviableInDemo = true;
			flag.color = GlobalManager.Instance.DemoOptions.ButtonColor;
		}
		else
		{
			notAviableInDemo = false;
			flag.color = Color.white;
		}
    }
    
    public void SelectCountry()
    {
        if (ParentMenu != null && CurrentCountry != null)
        {
            ParentMenu.SelectCountryButton(CurrentCountry.id);
        }
    }
}
