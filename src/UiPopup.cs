using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shared OK and Yes/No popup window.
/// </summary>
public class UiPopup : UiBaseWindow
{
    public UiWindowsManager.PopupDescription ShowOkPopup(Action actionAtOk, string title, string message,
        UiPopupSetupManager.PopupType popupType = UiPopupSetupManager.PopupType.empty, bool hideOnBack = true,
        Sprite icon = null, string actionButtonText = null, Sprite blockIcon = null)
    {
        throw new NotImplementedException();
    }

    public void ShowYesNoPopup(Action actionAtYes, Action actionAtNo, string title, string message,
        UiPopupSetupManager.PopupType popupType = UiPopupSetupManager.PopupType.empty, bool hideOnBack = true,
        Sprite icon = null)
    {
        throw new NotImplementedException();
    }

    public void SetupEffects(List<EffectValue> effects, GlobalPlayer target, string noEffectText = null)
    {
        throw new NotImplementedException();
    }

    public void SetupProject(Project project)
    {
        throw new NotImplementedException();
    }

    public void SetupOpenSound(string soundName)
    {
        throw new NotImplementedException();
    }
}
