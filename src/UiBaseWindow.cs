using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window: holds its main panel, its placement and depth settings, and the views
/// inside it that it updates. A window is visible while its main panel is active; while visible it
/// updates its views and itself on each tick of the timer's GUI loop.
/// </summary>
public class UiBaseWindow : UiBasicView, ITick
{
    public enum CanvasPlacement
    {
        DEFAULT,
        FULLSCREEEN,
        OVERLAY
    }

    public enum WindowsType
    {
        NotMainWindow,
        MainWindow,
        ImportantMainWindow
    }

    [SerializeField]
    protected GameObject mainPanel;

    [SerializeField]
    protected int displayPriority;

    [SerializeField]
    private bool forceDisplayPriority;

    [SerializeField]
    private CanvasPlacement placementType = CanvasPlacement.DEFAULT;

    [SerializeField]
    private WindowsType windowType = WindowsType.NotMainWindow;

    private List<UiBasicView> uiViews = new List<UiBasicView>();

    public bool IsWindowVisible
    {
        get { return mainPanel.activeInHierarchy; }
    }

    public int DisplayPriority
    {
        get { return displayPriority; }
    }

    public CanvasPlacement PlacementType
    {
        get { return placementType; }
    }

    public WindowsType WindowType
    {
        get { return windowType; }
    }

    private UiWindowsManager Manager
    {
        get { return UnityUiRoot.Instance != null ? UnityUiRoot.Instance.WindowsManager : null; }
    }

    protected GlobalPlayer HumanPlayer
    {
        get { return GlobalManager.Instance.Player; }
    }

    public bool GetShouldForceDisplayPriority()
    {
        return forceDisplayPriority;
    }

    public void AddUiViews(UiBasicView view)
    {
        uiViews.Add(view);
    }

    public void RemoveUiView(UiBasicView view)
    {
        uiViews.Remove(view);
    }

    /// <summary>
    /// Writes the value into the label, for the labels the window has.
    /// </summary>
    protected void CheckAndSetLabel(UnityEngine.UI.Text label, int value)
    {
        if (label != null)
        {
            label.text = value.ToString();
        }
    }

    /// <summary>
    /// Windows register on the UI root in OnSpawn, so it runs from Awake, as soon as the window
    /// is instantiated.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        OnSpawn();
    }

    protected void Start()
    {
        OnStart();
        GlobalManager.Instance.timer.AddObjectToUpdate(this, TimerLoop.Type.GuiUpdate);
    }

    /// <summary>
    /// The GUI loop's tick: a visible window updates its views that are shown or hidden only by
    /// themselves (a view such as the recruitment list hides itself while it has nothing to show
    /// and must still be updated to show up again), then itself.
    /// </summary>
    public void Tick()
    {
        if (!IsWindowVisible)
        {
            return;
        }

        UiBasicView[] views = uiViews.ToArray();
        for (int i = 0; i < views.Length; i++)
        {
            if (views[i] != null && (views[i].gameObject.activeInHierarchy || (views[i].transform.parent != null && views[i].transform.parent.gameObject.activeInHierarchy)))
            {
                views[i].UpdateMe();
            }
        }

        OnGuiUpdate();
    }

    public virtual void OnSpawn()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnGuiUpdate()
    {
    }

    protected virtual void OnBeforeShowWindow()
    {
    }

    protected virtual void OnBeforeHideWindow()
    {
    }

    /// <summary>
    /// Shows the main panel. An important main window asked to show while another one is visible
    /// waits in the windows manager's queue instead, unless queueing is blocked.
    /// </summary>
    public virtual void Show()
    {
        UiWindowsManager manager = Manager;
        if (manager != null && manager.QueueIfBusy(this))
        {
            return;
        }

        if (!mainPanel.activeSelf)
        {
            OnBeforeShowWindow();
            mainPanel.SetActive(true);
            ShowWindowSound();
        }

        if (manager != null)
        {
            manager.WindowShown(this);
        }
    }

    /// <summary>
    /// Hides the main panel; a window already hidden is left as it is.
    /// </summary>
    public virtual void HideWindow()
    {
        if (!mainPanel.activeSelf)
        {
            return;
        }

        OnBeforeHideWindow();
        mainPanel.SetActive(false);
        HideWindowSound();

        UiWindowsManager manager = Manager;
        if (manager != null)
        {
            manager.WindowHidden(this);
        }
    }

    protected virtual void ShowWindowSound()
    {
        SoundsManager sm = CurrentSoundsManager;
        if (sm != null && !string.IsNullOrEmpty(sm.DefaultOpenWindow))
        {
            sm.PlaySound(sm.DefaultOpenWindow);
        }
    }

    protected virtual void HideWindowSound()
    {
        SoundsManager sm = CurrentSoundsManager;
        if (sm != null && !string.IsNullOrEmpty(sm.DefaultCloseWindow))
        {
            sm.PlaySound(sm.DefaultCloseWindow);
        }
    }

    protected new virtual void OnDestroy()
    {
        if (GlobalManager.Instance != null && GlobalManager.Instance.timer != null)
        {
            GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, TimerLoop.Type.GuiUpdate);
        }

        UiWindowsManager manager = Manager;
        if (manager != null)
        {
            manager.WindowHidden(this);
        }

        base.OnDestroy();
    }
}
