using System;
using UnityEngine;

/// <summary>
/// Layout settings of the interface: the schematic map layout, basic tooltips on mobile and the
/// mobile interface scale.
/// </summary>
public class GameLayout : MonoBehaviour
{
    public static GameLayout Instance { get; private set; }

    public float eventWindowMaxHeight;

    public bool SchematicLayoutSet { get; private set; }

    public float DynamicMobileScaleW
    {
        get { throw new NotImplementedException(); }
    }

    public float DynamicMobileScaleH
    {
        get { throw new NotImplementedException(); }
    }

    public void Switch()
    {
        throw new NotImplementedException();
    }

    public void Switch(bool schematic)
    {
        throw new NotImplementedException();
    }

    public bool GetBasicTooltipVisible()
    {
        throw new NotImplementedException();
    }

    public void SetBasicTooltipVisible(bool visible)
    {
        throw new NotImplementedException();
    }
}
