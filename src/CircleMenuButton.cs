using System;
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
    public bool ShowInMenu { get; protected set; }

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

    public virtual void ButtonAction()
    {
        throw new NotImplementedException();
    }

    public void UpdateButtonState()
    {
        throw new NotImplementedException();
    }

    protected virtual void UpdateButtonState(UIButton button)
    {
    }

    protected virtual void UpdateButtonTooltip(TooltipsDescription tooltip)
    {
    }

    public void ShowButton()
    {
        throw new NotImplementedException();
    }

    public void HideButton()
    {
        throw new NotImplementedException();
    }
}
