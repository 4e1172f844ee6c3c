using UnityEngine;

/// <summary>
/// Older (NGUI) indicator of an operation; shows unit tooltips on hover.
/// </summary>
public class OperationIndicator : MonoBehaviour
{
    /// <summary>
    /// The unit's name and description in the tooltip at the indicator.
    /// </summary>
    public void ShowTooltips(MilitaryUnit unit, bool isAttacker)
    {
        UiTooltip tooltip = UiTooltip.Instance;
        tooltip.Clear();
        tooltip.SetLine(unit.interialName, null);
        tooltip.AddLine(unit.description, null, false);
        tooltip.Show(transform.position);
    }

    public void TooltipsHide()
    {
        UiTooltip.Instance.Hide();
    }
}
