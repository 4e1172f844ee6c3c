using UnityEngine;

/// <summary>
/// A tab of the older NGUI statistics window; the active marker shows while it is active.
/// </summary>
public class TabButton : MonoBehaviour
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
