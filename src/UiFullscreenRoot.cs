using UnityEngine;

/// <summary>
/// Root of the fullscreen canvas.
/// </summary>
public class UiFullscreenRoot : MonoBehaviour
{
}
