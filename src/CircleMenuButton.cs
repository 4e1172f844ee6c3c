using UnityEngine;

/// <summary>
/// Base of the buttons of the older NGUI circular menu.
/// </summary>
public class CircleMenuButton : MonoBehaviour
{
    private bool isEnabled = true;

    /// <summary>
    /// Whether the button shows when its menu opens.
    /// </summary>
    public bool ShowInMenu { get; protected set; } = true;

    /// <summary>
    /// Force-disabling overrides the stored value.
    /// </summary>
    public bool IsEnabled
    {
        get { return isEnabled && !IsForceDisabled; }
        set { isEnabled = value; }
    }

    public bool IsForceDisabled { get; set; }

    public CircularMenu CurrentMenu { get; set; }

    protected GlobalManager CurrentGlobalManager
    {
        get { return GlobalManager.Instance; }
    }

    protected GlobalPlayer Player
    {
        get { return CurrentGlobalManager.Player; }
    }

    protected GlobalPlayer SelectedPlayer
    {
        get { return CurrentGlobalManager.camSelector.SelectedPlayer; }
    }

    protected bool IsPlayerSelected
    {
        get { return SelectedPlayer != null; }
    }

    /// <summary>
    /// The click sound, a dull one while disabled; subclasses then do their action.
    /// </summary>
    public virtual void ButtonAction()
    {
        SoundsManager soundManager = CurrentGlobalManager.SoundManager;
        if (soundManager == null)
        {
            return;
        }
        if (IsEnabled)
        {
            soundManager.PlayCirculatMenuClick();
        }
        else
        {
            soundManager.PlayCirculatInactiveMenuClick();
        }
    }

    /// <summary>
    /// Lets the subclass decide whether it shows and is enabled, then its tooltip; the button
    /// clicks only while enabled.
    /// </summary>
    public void UpdateButtonState()
    {
        UIButton button = GetComponent<UIButton>();
        UpdateButtonState(button);
        TooltipsDescription tooltip = GetComponent<TooltipsDescription>();
        if (tooltip != null)
        {
            UpdateButtonTooltip(tooltip);
        }
        if (button != null)
        {
            button.enabled = IsEnabled;
        }
    }

    protected virtual void UpdateButtonState(UIButton button)
    {
    }

    protected virtual void UpdateButtonTooltip(TooltipsDescription tooltip)
    {
    }

    public void ShowButton()
    {
        gameObject.SetActive(true);
    }

    public void HideButton()
    {
        gameObject.SetActive(false);
    }
}
