using UnityEngine;

/// <summary>
/// Plays the click sound of a button or toggle it sits on.
/// </summary>
public class SoundOnClickableElemment : MonoBehaviour
{
}
