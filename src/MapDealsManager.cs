using System;
using UnityEngine;

/// <summary>
/// Offers map deals built from the events of its source event manager.
/// </summary>
[Serializable]
public class MapDealsManager
{
    [SerializeField]
    private EventManager sourceEvents;

    public EventManager SourceEvents { get { return sourceEvents; } }

    public MapContextView.ContexView CurrentContextView { get; set; }

    /// <summary>
    /// Daily, from EventManager.Tick. Without source events (allowed, see EventManager.StartNew)
    /// there is no deal to offer.
    /// </summary>
    public void Tick()
    {
        if (sourceEvents == null)
        {
            return;
        }
        // Offering deals from the source events is not worked out yet.
        throw new NotImplementedException();
    }
}
