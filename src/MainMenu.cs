using UnityEngine;

/// <summary>
/// Holder of the older NGUI interface: the circular menus and the windows that register on spawn.
/// </summary>
public class MainMenu : MonoBehaviour
{
    public static MainMenu Instance { get; private set; }

    public CircularMenu CircularMenu { get; set; }

    public CircularMenu HumanPlayercircularMenu { get; set; }

    public StatisticsWindow StatisticsWindow { get; set; }

    public UnitedNationsWindow UnitedNationsWindow { get; set; }
}
