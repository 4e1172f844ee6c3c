using System;

/// <summary>
/// Window of a running theatre of war: score, operations and units.
/// </summary>
public class UiRunningTheatreView : UiBaseWindow
{
    /// <summary>The theatre shown.</summary>
    public TheatreOfWar CurTheatre { get; private set; }

    /// <summary>While true, the player cannot start operations.</summary>
    public bool IsLocked { get; set; }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.RunningTheatreWindow = this;
    }

    public void Show(TheatreOfWar theatre)
    {
        throw new NotImplementedException();
    }
}
