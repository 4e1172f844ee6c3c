using System;

/// <summary>
/// Notification action: opens the theatre window of a war.
/// </summary>
public class ShowWarWindow : BaseAction
{
    public War CurrentWar { get; private set; }

    public ShowWarWindow(War war)
    {
        CurrentWar = war;
    }

    public override void Execute()
    {
        throw new NotImplementedException();
    }
}
