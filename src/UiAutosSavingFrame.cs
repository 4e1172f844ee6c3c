using UnityEngine;

/// <summary>
/// The frame shown while an autosave is written.
/// </summary>
public class UiAutosSavingFrame : MonoBehaviour
{
}
