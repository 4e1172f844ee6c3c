/*
 * Shows the economy control value and its target on two sliders and in optional text fields. The
 * two public methods open the system modifiers window with a simulation at the maximum or minimum
 * parameter value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEconomyControl : UiBasicView
{
    public Slider slider;
    public Slider targetSlider;

    public Text systemValue;
    public Text systemValueTarget;

    public override void UpdateMe()
    {
        // The 1f numerator forces float division. For example, if the maximum were 10, the
        // fraction would be 0.1 and a value of 7 would set a slider to 0.7.
        float fractionInSlider = 1f / GlobalPlayer.MAX_SYSTEM_PARAMETERS;

        int systemControlValue = CurrentPlayer.EconomyControl.ParameterValueClamped;
        int systemControlTarget = CurrentPlayer.EconomyControl.TargetValueClamped;

        slider.value = systemControlValue * fractionInSlider;
        targetSlider.value = systemControlTarget * fractionInSlider;

        if (systemValue != null) 
        {
            systemValue.text = systemControlValue.ToString();
        }

        if (systemValueTarget != null)
        {
            systemValueTarget.text = systemControlTarget.ToString();
        }
    }

    public void ShowEconomyControlSimulationsMax()
    {
        UnityUiRoot.Instance.SystemModificatorsWindow.ShowEconomyControlSimulations(GlobalPlayer.MAX_SYSTEM_PARAMETERS);
    }

    public void ShowEconomyControlSimulationsMin()
    {
        UnityUiRoot.Instance.SystemModificatorsWindow.ShowEconomyControlSimulations(GlobalPlayer.MIN_SYSTEM_PARAMETERS);
    }
}
