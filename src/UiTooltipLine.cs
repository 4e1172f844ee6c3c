using UnityEngine;

/// <summary>
/// One line of the tooltip.
/// </summary>
public class UiTooltipLine : MonoBehaviour
{
}
