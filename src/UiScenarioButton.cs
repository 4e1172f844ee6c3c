/*
 * A scenario button in the choose-country menu: SetupScenario fills in the localized name and
 * graphic. It shows the start year in brackets except for tutorials, where the date is hidden, and
 * marks fake scenarios. SelectScenario hands the scenario to the parent menu, and SetToggleState
 * colours the button as the menu marks the current scenario.
 */
using UnityEngine;
using UnityEngine.UI;
using DLC;

public class UiScenarioButton : UiBasicView 
{
	[SerializeField]
	private UnityEngine.UI.Image scenarioGraphic;

	[SerializeField]
    private Image image;
	
	[SerializeField]
	private Sprite activeSprite;

	[SerializeField]
	private Sprite inactiveSprite;

	[SerializeField]
	private Text dateOfBegining;

    public UiChooseCountryMenu ParentMenu { get; set; }

	public Scenario CurrentScenario { get; private set; }

	public Toggle Toggle
	{
		get { return toggle; }
	}

	private Toggle toggle;
	private bool notAviableInDemo = false;

	public void SetupScenario(Scenario scenario)
	{
		CurrentScenario = scenario;

        Label.text = LanguageManager.Instance.GetValue(CurrentScenario.scenarioNameKey);
		scenarioGraphic.sprite = scenario.scenarioGraphic;

		if(!scenario.isTutorial)
		{
			dateOfBegining.text = string.Format("({0})", scenario.startYear.ToString());

		}
		else
		{
			dateOfBegining.gameObject.SetActive(false);
		}

		if(scenario.isFakeSceneario)
		{
			notAviableInDemo = true;
		}
		else
		{
			notAviableInDemo = false;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		toggle = GetComponent<Toggle>();
	}

    /// <summary>
    /// Called by event trigger from inspector
    /// </summary>
    public void SelectScenario()
    {
        if (ParentMenu != null && CurrentScenario != null)
        {
            ParentMenu.ChooseScenario(CurrentScenario);
        }
    }

	/// <summary>
	/// Normal scenarios are green when active and white otherwise. Fake scenarios use the demo
	/// colours, where the active colour is green multiplied channel by channel by
	/// ActiveSelectionColor.
	/// </summary>
	public void SetToggleState(bool active)
	{
		if(notAviableInDemo == false)
		{
			if(active)
			{
				image.color = Color.green;
			}
			else
			{
				image.color = Color.white;
			}
		}
		else
		{
			DemoOptions demo = GlobalManager.Instance.DemoOptions;

			if(active)
			{
				image.color =  Color.green * demo.ActiveSelectionColor;
			}
			else
			{
				image.color = demo.ButtonColor;
			}	
		}
	}
}
