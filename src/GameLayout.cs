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

    [SerializeField]
    private bool basicTooltipVisible = true;

    public bool SchematicLayoutSet { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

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
        Switch(!SchematicLayoutSet);
    }

    /// <summary>
    /// Sets the schematic map layout; the map objects read SchematicLayoutSet.
    /// </summary>
    public void Switch(bool schematic)
    {
        SchematicLayoutSet = schematic;
    }

    /// <summary>
    /// Whether basic tooltips show on mobile.
    /// </summary>
    public bool GetBasicTooltipVisible()
    {
        return basicTooltipVisible;
    }

    public void SetBasicTooltipVisible(bool visible)
    {
        basicTooltipVisible = visible;
    }
}
