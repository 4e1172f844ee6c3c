using UnityEngine;

/// <summary>
/// Older (NGUI) window for creating a theatre; referenced by UnitInTheatre.
/// </summary>
public class CreateWarTheatreWindow : MonoBehaviour
{
}
