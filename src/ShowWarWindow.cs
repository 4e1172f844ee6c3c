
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

    /// <summary>
    /// A theatre still being set up opens its create window, a running one its running window.
    /// </summary>
    public override void Execute()
    {
        TheatreOfWar theatre = CurrentWar.Theatre;
        if (theatre == null)
        {
            return;
        }
        if (theatre.TheatreState == TheatreOfWar.State.JustCreated)
        {
            UnityUiRoot.Instance.CreateTheatreWindow.Show(theatre);
        }
        else if (theatre.TheatreState == TheatreOfWar.State.WasStarted)
        {
            UnityUiRoot.Instance.RunningTheatreWindow.Show(theatre);
        }
    }
}
