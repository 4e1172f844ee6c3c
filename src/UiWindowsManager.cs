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
        /// <summary>
        /// Shown in place of each effect's own text when set.
        /// </summary>
        public string NoEffectText { get; set; }
        public string OpenSound { get; set; }
        /// <summary>
        /// Shown with Yes and No buttons instead of OK.
        /// </summary>
        public bool IsYesNoPopup { get; set; }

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

    /// <summary>
    /// While set, important windows are shown at once instead of waiting in the queue.
    /// </summary>
    public bool BlockWindowsQueqing { get; set; }

    private readonly List<UiBaseWindow> visibleWindows = new List<UiBaseWindow>();
    private readonly List<UiBaseWindow> windowsToShow = new List<UiBaseWindow>();
    private readonly Queue<PopupDescription> popupsToShow = new Queue<PopupDescription>();

    private UiPopup PopupWindow
    {
        get { return UnityUiRoot.Instance != null ? UnityUiRoot.Instance.PopupWindow : null; }
    }

    /// <summary>
    /// The popup on screen, or null while the popup window is hidden.
    /// </summary>
    public PopupDescription CurrentVisiblePopup
    {
        get
        {
            UiPopup popup = PopupWindow;
            return popup != null && popup.IsWindowVisible ? popup.CurrentPopup : null;
        }
    }

    /// <summary>
    /// The main window shown last of those still visible.
    /// </summary>
    public UiBaseWindow CurrentVisibleWindow
    {
        get
        {
            visibleWindows.RemoveAll(w => w == null || !w.IsWindowVisible);
            return visibleWindows.Count > 0 ? visibleWindows[visibleWindows.Count - 1] : null;
        }
    }

    public bool WindowIsVisible
    {
        get { return CurrentVisibleWindow != null; }
    }

    public bool PopupsArentQuered
    {
        get { return popupsToShow.Count == 0; }
    }

    /// <summary>
    /// Shows the popup now if the popup window is free and nothing waits before it, otherwise
    /// queues it.
    /// </summary>
    public void AddPopupToShow(PopupDescription popup)
    {
        UiPopup popupWindow = PopupWindow;
        if (popupWindow != null && popupsToShow.Count == 0 && !popupWindow.IsWindowVisible)
        {
            popupWindow.ShowPopup(popup);
        }
        else
        {
            popupsToShow.Enqueue(popup);
        }
    }

    /// <summary>
    /// True when the window waits in the queue to be shown.
    /// </summary>
    public bool IsWindowNextToShow(UiBaseWindow window)
    {
        return windowsToShow.Contains(window);
    }

    /// <summary>
    /// Queues an important main window asked to show while another important main window is
    /// visible; returns true if it was queued.
    /// </summary>
    public bool QueueIfBusy(UiBaseWindow window)
    {
        if (BlockWindowsQueqing || window.WindowType != UiBaseWindow.WindowsType.ImportantMainWindow)
        {
            return false;
        }

        if (!IsImportantWindowVisible(window))
        {
            windowsToShow.Remove(window);
            return false;
        }

        if (!windowsToShow.Contains(window))
        {
            windowsToShow.Add(window);
        }
        return true;
    }

    public void WindowShown(UiBaseWindow window)
    {
        if (window.WindowType == UiBaseWindow.WindowsType.NotMainWindow)
        {
            return;
        }

        visibleWindows.Remove(window);
        visibleWindows.Add(window);
    }

    public void WindowHidden(UiBaseWindow window)
    {
        visibleWindows.Remove(window);
    }

    private bool IsImportantWindowVisible(UiBaseWindow except)
    {
        for (int i = 0; i < visibleWindows.Count; i++)
        {
            UiBaseWindow w = visibleWindows[i];
            if (w != null && w != except && w.IsWindowVisible && w.WindowType == UiBaseWindow.WindowsType.ImportantMainWindow)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each frame the next queued popup and window are shown once their place is free.
    /// </summary>
    private void Update()
    {
        UiPopup popupWindow = PopupWindow;
        if (popupsToShow.Count > 0 && popupWindow != null && !popupWindow.IsWindowVisible)
        {
            popupWindow.ShowPopup(popupsToShow.Dequeue());
        }

        windowsToShow.RemoveAll(w => w == null);
        if (windowsToShow.Count > 0 && !IsImportantWindowVisible(null))
        {
            UiBaseWindow next = windowsToShow[0];
            windowsToShow.RemoveAt(0);
            next.Show();
        }
    }
}
