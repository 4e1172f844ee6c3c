using UnityEngine;

/// <summary>
/// Debug cheats.
/// </summary>
public class CheatManager : MonoBehaviour
{
}
