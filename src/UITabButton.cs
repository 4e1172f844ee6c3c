using UnityEngine;

/// <summary>
/// A two-state tab button of the interface; the active marker shows while it is active.
/// </summary>
public class UITabButton : MonoBehaviour
{
    [SerializeField]
    private GameObject activeMarker;

    private bool active;

    public bool Active
    {
        get { return active; }
        set
        {
            active = value;
            activeMarker.SetActive(value);
        }
    }
}
