using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the click sound of a button or toggle it sits on.
/// </summary>
public class SoundOnClickableElemment : MonoBehaviour
{
    private Button button;

    private Toggle toggle;

    /// <summary>
    /// A button clicks; a toggle plays the tab sound when it turns on.
    /// </summary>
    private void Awake()
    {
        button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(PlayClick);
        }

        toggle = GetComponent<Toggle>();
        if (toggle != null)
        {
            toggle.onValueChanged.AddListener(PlayToggle);
        }
    }

    private void PlayClick()
    {
        SoundsManager soundManager = GlobalManager.Instance.SoundManager;
        if (soundManager != null)
        {
            soundManager.PlayButtonClickSound();
        }
    }

    private void PlayToggle(bool isOn)
    {
        SoundsManager soundManager = GlobalManager.Instance.SoundManager;
        if (isOn && soundManager != null)
        {
            soundManager.PlayGenericTabSound();
        }
    }

    private void OnDestroy()
    {
        if (button != null)
        {
            button.onClick.RemoveListener(PlayClick);
        }
        if (toggle != null)
        {
            toggle.onValueChanged.RemoveListener(PlayToggle);
        }
    }
}
