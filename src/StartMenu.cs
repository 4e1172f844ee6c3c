using UnityEngine;

/// <summary>
/// Start menu object referenced by the global manager.
/// </summary>
public class StartMenu : MonoBehaviour
{
}
