using UnityEngine;

/// <summary>
/// Plays the sound of a slider it sits on.
/// </summary>
public class SoundOnSliderElement : MonoBehaviour
{
}
