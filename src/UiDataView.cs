/*
 * Shows the current game date and mirrors GameLayout state into optional controls: the layout tab
 * button and the switch toggle follow the schematic layout flag, and the tooltips toggle follows
 * basic tooltip visibility. The three public handlers pass user changes back to GameLayout and do
 * nothing when no GameLayout instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDataView : UiBasicView
{ 
	public override void UpdateMe ()
	{
        if (Label != null)
        {
            Label.text = GlobalManager.Instance.timer.CurrentDateString;
        }
        if (layoutToggle != null)
        {
            layoutToggle.Active = GameLayout.Instance.SchematicLayoutSet;
        }
        if (switchToggle != null)
        {
            // Assigning isOn from code raises the Toggle's onValueChanged when the value differs.
            switchToggle.isOn = GameLayout.Instance.SchematicLayoutSet;
        }
        if (tooltipsToggle != null)
        {
            tooltipsToggle.isOn = GameLayout.Instance.GetBasicTooltipVisible();
        }
	}

    [SerializeField]
    private UITabButton layoutToggle;

    [SerializeField]
    private Toggle tooltipsToggle;

    [SerializeField]
    private Toggle switchToggle;

    public void SwitchLayout()
    {
        if (GameLayout.Instance != null)
        {
            GameLayout.Instance.Switch();
        }
    }

    public void SwitchToggle(bool state)
    {
        if (GameLayout.Instance != null)
        {
            GameLayout.Instance.Switch(state);
        }
    }

    public void SwitchTooltips(bool state)
    {
        if (GameLayout.Instance != null)
        {
            GameLayout.Instance.SetBasicTooltipVisible(state);
        }
    }
}
