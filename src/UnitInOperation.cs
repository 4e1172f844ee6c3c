/*
 * Holds one unit's icon and count in an operation display and forwards NGUI hover events to its
 * OperationIndicator. On hover, it shows tooltips for munit from the side set by isAttacker, and
 * on leave it hides them. Without an operation, hovering does nothing.
 */
using UnityEngine;

public class UnitInOperation : MonoBehaviour {

    public UITexture unitIcon;
    public UILabel unitNumber;

    [HideInInspector]
    public OperationIndicator operation;
    [HideInInspector]
    public MilitaryUnit munit;
    [HideInInspector]
    public bool isAttacker;

    void OnTooltip(bool onIt)
    {
        if (operation)
        {
            if (onIt)
            {
                operation.ShowTooltips(munit, isAttacker);
            }
            else
            {
                operation.TooltipsHide();
            }
        }
    }
}
