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

    public void Tick()
    {
        throw new NotImplementedException();
    }
}
