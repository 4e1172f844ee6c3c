/*
 * A list entry for one province's separatism. SetProvince stores the separatism, writes the
 * province and culture names, and calls UpdateProvince. UpdateProvince refreshes the level color,
 * calm-down cost, conversion costs, time and progress, and the button states. The calm-down
 * handler acts at once. The conversion handler opens a popup that either starts a culture
 * conversion, when the process is ready, or refuses the current one. Clicking the view moves the
 * camera to the province and selects it.
 */
using Realpolitiks.Separatism;
using UnityEngine;
using UnityEngine.UI;

public class UiSeparatismProvinceView : UiBasicView 
{
    [SerializeField]
    private Text provinceName;

    [SerializeField]
    private Text cultureName;

    [SerializeField]
    private Image levelColor;

    [SerializeField]
	private Button calmDownButton;

	[SerializeField]
	private Text cashForCalmDown;

	[Space]

	[SerializeField]
	private Button conversionButton;

    [SerializeField]
    private Text conversionMoneyCost;

    [SerializeField]
    private Text conversionApCost;

    [SerializeField]
    private Text conversionTime;

    [SerializeField]
    private Image conversionProgress;

	[SerializeField]
	private GameObject costRoot;

	[SerializeField]
	private GameObject differentCivilizationIcon;

	#region Propertier

	private ProvinceSeparatism currSeparatism;
    public ProvinceSeparatism CurrSeparatism
    {
        get
        {
            return this.currSeparatism;
        }
    }

    #endregion
	
	/// <summary>
	/// Sets the province into UI
	/// </summary>
	/// <param name="separatism"></param>
    public void SetProvince(ProvinceSeparatism separatism)
    {
        // A null argument clears the stored separatism but leaves the previous texts and colors on
        // screen.
        this.currSeparatism = separatism;

        if(currSeparatism != null)
        {
            var provData = this.currSeparatism.CurrentProvince;
            this.provinceName.text = provData.Prov.interialName;
            this.cultureName.text = provData.Prov.CurrentCulture.interialName;


            UpdateProvince();            
		}
    }

    public void OnViewClick()
    {
        if(CurrSeparatism != null && this.CurrSeparatism.CurrentProvince != null)
        {
			CameraController camSelector = GlobalManager.Instance.camSelector;

			// The camera target is set before the province is selected.
			camSelector.SetTarget(CurrSeparatism.CurrentProvince.InstanceOnMap.Pos);
			camSelector.SelectProvince(CurrSeparatism.CurrentProvince.InstanceOnMap);
		}
    }

	/// <summary>
	/// called when province is modified in manager
	/// </summary>
	public void UpdateProvince()
    {
        if(CurrSeparatism != null)
        {
            levelColor.color = currSeparatism.CurrentSeparatismLevel.MapColor;

            #region Calm

            cashForCalmDown.text = currSeparatism.GetMoneyCostTotal().ToString();

            // Calming down is disabled at the first level, the same level at which the map marker
            // hides.
            bool interactable = !currSeparatism.CurrentSeparatismLevel.IsFirst;
            calmDownButton.interactable = interactable;

            #endregion

            #region Converter

            bool isReady = CurrSeparatism.ConversionProcess.IsReady;
            // Money and action point costs are rewritten only while the conversion is ready;
            // otherwise their block is hidden and keeps its older values.
            costRoot.SetActive(isReady);
            if (isReady)
            {
                conversionMoneyCost.text = CurrSeparatism.GetConversionMoneyCost().ToString();
                conversionApCost.text = CurrSeparatism.GetConversionApCost().ToString();
            }

            // Time and progress are written in every stage. Image.fillAmount clamps to 0..1, so a
            // value outside that range shows as empty or full.
            conversionTime.text = CurrSeparatism.GetConversionTime().ToString();
            conversionProgress.fillAmount = CurrSeparatism.GetConversionProgress();

            conversionButton.interactable = CurrSeparatism.CanChangeCultureConversionProcess();

			differentCivilizationIcon.SetActive(CurrSeparatism.HaveDifferentCivilization);
			#endregion

			#region refusal
			// The yellow button tint marks the Implement stage; every other stage resets it to
			// white.
			if(CurrSeparatism.ConversionProcess.ProcessStage == SeparatismConversion.ConversionStage.Implement)
			{
				conversionButton.targetGraphic.color = Color.yellow;
            }
			else
			{
				conversionButton.targetGraphic.color = Color.white;
			}

			#endregion
		}
	}

    public void CalmDownClick()
    {
        if (CurrSeparatism !=null)
        {
            // Here the calm-down happens directly, without the confirmation popup used by the map
            // marker.
            CurrSeparatism.CalmDownSeparatismTotal();
        }
    }

    public void ConvertCultureClick()
    {
        if (CurrSeparatism != null)
        {
            // The same button starts or refuses a conversion, depending on IsReady at the moment
            // of the click.
            if (CurrSeparatism.ConversionProcess.IsReady)
            {
                PopupHandle(ConvertProvince,true);
            }
            else
            {
                PopupHandle(RefuseConvertion, false);
            }
        }
    }

    private void PopupHandle(System.Action action,bool costs)
    {
        string headerKey = null;
        string text = null;

        if (costs)
        {
            LanguageManager language = LanguageManager.Instance;

            headerKey = GlobalManager.Instance.Separatism.StartConversionPopupKey;

			// For example, with a different civilization, a money cost of 50 and an action point
			// cost of 3, the text is the localized warning, a blank line, then "<money label> : 50
			// " and "<action points label> : 3" on separate lines.
			text = string.Empty;

			if (CurrSeparatism.HaveDifferentCivilization)
			{
				text += string.Format("{0}\n\n", language.GetValue(GlobalManager.Instance.Separatism.StartConversionDifferentCulturePopupKey));
			}

			text += string.Format("{0} : {1} \n", language.GetValue("MONEY"), CurrSeparatism.GetConversionMoneyCost());
            text += string.Format("{0} : {1}", language.GetValue("ACTION_POINTS"), CurrSeparatism.GetConversionApCost());
            
        }
        else
        {
            headerKey = GlobalManager.Instance.Separatism.RefuseConversionPopupKey;
            // text is still null here, and concatenating a string onto null yields that string, so
            // the popup body is just the province name.
            text += CurrSeparatism.CurrentProvince.Prov.interialName;
        }

        UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(action, null, LanguageManager.Instance.GetValue(headerKey), text, UiPopupSetupManager.PopupType.empty);
    }

    private void ConvertProvince()
    {
        if (CurrSeparatism!=null)
        {
            CurrSeparatism.StartConversionProcess();
        }
    }

    private void RefuseConvertion()
    {
        if (CurrSeparatism != null)
        {
            CurrSeparatism.RefuseConversionProcess();
        }
    }
}
