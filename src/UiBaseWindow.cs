using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window: holds its main panel, its placement and depth settings, and the views
/// inside it that it updates.
/// </summary>
public class UiBaseWindow : UiBasicView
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

    public bool IsWindowVisible { get; protected set; }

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
        throw new NotImplementedException();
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

    public virtual void Show()
    {
        throw new NotImplementedException();
    }

    public virtual void HideWindow()
    {
        throw new NotImplementedException();
    }

    protected virtual void ShowWindowSound()
    {
        throw new NotImplementedException();
    }

    protected virtual void HideWindowSound()
    {
        throw new NotImplementedException();
    }

    protected new virtual void OnDestroy()
    {
        base.OnDestroy();
    }
}
