using UnityEngine;

/// <summary>
/// Clickable collider of a map icon.
/// </summary>
public class ClickableCollider : MonoBehaviour
{
}
