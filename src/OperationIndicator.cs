using System;
using UnityEngine;

/// <summary>
/// Older (NGUI) indicator of an operation; shows unit tooltips on hover.
/// </summary>
public class OperationIndicator : MonoBehaviour
{
    public void ShowTooltips(MilitaryUnit unit, bool isAttacker)
    {
        throw new NotImplementedException();
    }

    public void TooltipsHide()
    {
        throw new NotImplementedException();
    }
}
