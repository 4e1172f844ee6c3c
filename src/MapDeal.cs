using System;

/// <summary>
/// A deal offered on the map: an event for a player, started by clicking its marker.
/// </summary>
public class MapDeal
{
    public WorldEvent CurrentEvent { get; set; }

    public GlobalPlayer Player { get; set; }

    public void Activate()
    {
        throw new NotImplementedException();
    }
}
