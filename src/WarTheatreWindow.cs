using UnityEngine;

/// <summary>
/// Older (NGUI) window of a running theatre; referenced by UnitInTheatre.
/// </summary>
public class WarTheatreWindow : MonoBehaviour
{
}
