using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Debug window that starts world events through EventStarter.
/// </summary>
public class DebugEventStarterWindow : UiBaseWindow
{
    public EventStarter eventStarter;
    public Text eventsLabel;
    public Toggle useConditions;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.DebugEventStarterWindow = this;
    }

    /// <summary>
    /// Lists the ids of all events, one a line.
    /// </summary>
    protected override void OnBeforeShowWindow()
    {
        List<WorldEvent> events = eventStarter.GetAllEvents();
        eventsLabel.text = string.Join("\n", events.ConvertAll(worldEvent => worldEvent.id));
    }

    /// <summary>
    /// The trigger button: the event for the human player, its conditions checked when the toggle
    /// is on.
    /// </summary>
    public void TriggerEvent(string eventId)
    {
        eventStarter.UseConditions = useConditions.isOn;
        eventStarter.TriggerEvent(eventId);
    }

    /// <summary>
    /// The execute button: every option of the event applied to the human player.
    /// </summary>
    public void ExecuteAllEventsOptions(string eventId)
    {
        eventStarter.ExecuteAllEventsOptions(eventId);
    }
}
