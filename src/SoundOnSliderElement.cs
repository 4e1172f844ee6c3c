using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the sound of a slider it sits on.
/// </summary>
public class SoundOnSliderElement : MonoBehaviour
{
    private Slider slider;

    private float lastSoundTime = float.MinValue;

    private void Awake()
    {
        slider = GetComponent<Slider>();
        if (slider != null)
        {
            slider.onValueChanged.AddListener(PlaySlider);
        }
    }

    /// <summary>
    /// A dragged slider sounds at most once per the sounds manager's delay.
    /// </summary>
    private void PlaySlider(float value)
    {
        SoundsManager soundManager = GlobalManager.Instance.SoundManager;
        if (soundManager == null || Time.unscaledTime - lastSoundTime < soundManager.DelayBetweenSliderSounds)
        {
            return;
        }

        lastSoundTime = Time.unscaledTime;
        soundManager.PlayGenericSliderSound();
    }

    private void OnDestroy()
    {
        if (slider != null)
        {
            slider.onValueChanged.RemoveListener(PlaySlider);
        }
    }
}
