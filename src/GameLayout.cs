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

    [SerializeField]
    private float mobileReferenceHeight = 720f;

    public bool SchematicLayoutSet { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The mobile interface's reference resolution: a fixed height, and a width that follows the
    /// screen's proportions.
    /// </summary>
    public float DynamicMobileScaleW
    {
        get { return mobileReferenceHeight * Screen.width / Screen.height; }
    }

    public float DynamicMobileScaleH
    {
        get { return mobileReferenceHeight; }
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
