using System.Collections.Generic;

/// <summary>
/// A deal offered on the map: an event for a player, started by clicking its marker.
/// </summary>
public class MapDeal
{
    public WorldEvent CurrentEvent { get; set; }

    /// <summary>The country the deal is made with.</summary>
    public GlobalPlayer Player { get; set; }

    /// <summary>
    /// Queues a copy of the deal's event for the human player, with the deal's country as its
    /// target.
    /// </summary>
    public void Activate()
    {
        GlobalManager gm = GlobalManager.Instance;
        WorldEvent dealEvent = CurrentEvent.GetCopy();
        dealEvent.eventPlayer = gm.Player;
        dealEvent.SelectedTargets = new List<EffectTarget>() { new EffectTarget(Player) };
        gm.events.AddEventToShow(dealEvent);
    }
}
