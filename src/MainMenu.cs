using System.Collections.Generic;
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

    [SerializeField]
    private List<BaseGuiSpawnElement> elementsToSpawn = new List<BaseGuiSpawnElement>();

    /// <summary>
    /// Spawns the elements under itself; each registers in OnSpawn.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        for (int i = 0; i < elementsToSpawn.Count; i++)
        {
            BaseGuiSpawnElement element = Instantiate(elementsToSpawn[i]);
            element.transform.SetParent(transform);
            element.OnSpawn(this);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
