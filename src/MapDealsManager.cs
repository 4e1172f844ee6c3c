using System;
using System.Collections.Generic;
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

    private List<MapDeal> deals = new List<MapDeal>();

    /// <summary>The deals on offer today.</summary>
    public List<MapDeal> Deals { get { return deals; } }

    /// <summary>
    /// Daily, from EventManager.Tick. Without source events (allowed, see EventManager.StartNew)
    /// there is no deal to offer. Otherwise the deals are built again: one for each source event
    /// whose conditions hold for the human player and each country its target conditions select.
    /// </summary>
    public void Tick()
    {
        if (sourceEvents == null)
        {
            return;
        }
        deals.Clear();
        GlobalPlayer human = GlobalManager.Instance.Player;
        List<WorldEvent> sourceList = sourceEvents.eventsList;
        for (int i = 0; i < sourceList.Count; i++)
        {
            WorldEvent dealEvent = sourceList[i];
            if (!dealEvent.CheckEvent(human))
            {
                continue;
            }
            dealEvent.CalculateTargets(human);
            for (int j = 0; j < dealEvent.SelectedTargets.Count; j++)
            {
                GlobalPlayer target = dealEvent.SelectedTargets[j].TargetPlayer;
                if (target != null)
                {
                    MapDeal deal = new MapDeal();
                    deal.CurrentEvent = dealEvent;
                    deal.Player = target;
                    deals.Add(deal);
                }
            }
        }
    }
}
