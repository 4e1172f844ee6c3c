using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps track of the visible window and popup and queues the popups waiting to be shown.
/// </summary>
public class UiWindowsManager : MonoBehaviour
{
    /// <summary>
    /// Everything needed to show one popup later: texts, answers, icon, type and sound.
    /// </summary>
    public class PopupDescription
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public Action ActionAtPopupOk { get; set; }
        /// <summary>
        /// Called by the second button (e.g. a focus or show button).
        /// </summary>
        public Action ActionAtPopupNo { get; set; }
        public bool DisplayAsNotification { get; set; }
        public bool FromNotification { get; set; }
        public Sprite Icon { get; set; }
        public UiPopupSetupManager.PopupType PopupType { get; set; }
        public string OkButtonText { get; set; }
        public string NoButtonText { get; set; }
        public List<EffectValue> Effects { get; set; }
        public GlobalPlayer EffectsTarget { get; set; }
        public string OpenSound { get; set; }

        public PopupDescription(string title, string description, Action actionAtPopupOk, Action actionAtPopupNo,
            bool displayAsNotification, bool fromNotification, Sprite icon, UiPopupSetupManager.PopupType popupType,
            string okButtonText = null, string noButtonText = null, List<EffectValue> effects = null,
            GlobalPlayer effectsTarget = null, string openSound = null)
        {
            Title = title;
            Description = description;
            ActionAtPopupOk = actionAtPopupOk;
            ActionAtPopupNo = actionAtPopupNo;
            DisplayAsNotification = displayAsNotification;
            FromNotification = fromNotification;
            Icon = icon;
            PopupType = popupType;
            OkButtonText = okButtonText;
            NoButtonText = noButtonText;
            Effects = effects;
            EffectsTarget = effectsTarget;
            OpenSound = openSound;
        }
    }

    public bool BlockWindowsQueqing { get; set; }

    public PopupDescription CurrentVisiblePopup { get; private set; }

    public UiBaseWindow CurrentVisibleWindow { get; private set; }

    public bool WindowIsVisible
    {
        get { throw new NotImplementedException(); }
    }

    public bool PopupsArentQuered
    {
        get { throw new NotImplementedException(); }
    }

    public void AddPopupToShow(PopupDescription popup)
    {
        throw new NotImplementedException();
    }

    public bool IsWindowNextToShow(UiBaseWindow window)
    {
        throw new NotImplementedException();
    }
}
