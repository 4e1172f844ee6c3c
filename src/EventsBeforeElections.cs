/*
 * For one player before elections, rolls each configured event against its probability and checks
 * it against that player. For the human player, the one equal to GlobalManager.Instance.Player, it
 * queues copies to be shown, spaced by the manager's DaysBetweenElectionsEvents. For AI players it
 * applies a copy's first option at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventsBeforeElections : MonoBehaviour
{
    public List<ElectionsEvent> EventsList
    {
        get { return eventsList; }
    }

    [HideInInspector, SerializeField]
    private List<ElectionsEvent> eventsList = new List<ElectionsEvent>();

    /// <summary>
    /// Assumes every entry's CurrentEvent is non-null.
    /// </summary>
    public void Localize()
    {
        for (int i = 0; i < EventsList.Count; i++)
        {
            EventsList[i].CurrentEvent.LoadLocalization();
        }
    }

    /// <summary>
    /// eventsToRegister grows only for queued human events, so eventsLimit caps the human queue.
    /// With DaysBetweenElectionsEvents of 3, the queued events get delays 0, 3 and 6. The limit
    /// check runs only when an entry reaches the loop end; with eventsLimit at 0 or less, the first
    /// such entry breaks the loop for either kind of player.
    /// </summary>
    public void HandlePlayer(GlobalPlayer player, int eventsLimit)
    {
        bool humanPlayer = IsHumanPlayer(player);
        EventManager eventsManager = GlobalManager.Instance.events;
        int eventsToRegister = 0;

        for (int i = 0; i < EventsList.Count; i++)
        {
            float probability = EventsList[i].Probability;
            // Range is inclusive, and the entry is skipped only when value exceeds probability, so
            // a probability of 1 always passes.
            float value = UnityEngine.Random.Range(0.0f, 1.0f);
            if (value > probability)
            {
                continue;
            }

            WorldEvent currentEvent = EventsList[i].CurrentEvent;
            WorldEvent.EventTargetType type = currentEvent.eventTargetType;

            if (currentEvent.options.Count == 0)
            {
                Debug.LogWarningFormat("no option set for EventBeforeElections '{0}'", currentEvent.id);
                continue;
            }

            if (humanPlayer)
            {
                if (type == WorldEvent.EventTargetType.PLAYER || type == WorldEvent.EventTargetType.ALL)
                {
                    if (CheckEvent(player, currentEvent))
                    {
                        // Targets are computed on the configured event before the RequiresTarget
                        // check, and the copy is taken afterwards.
                        currentEvent.CalculateTargets(player);
                        if (currentEvent.RequiresTarget && currentEvent.SelectedTargets.Count == 0)
                        {
                            continue;
                        }
                        WorldEvent copy = currentEvent.GetCopy();
                        eventsManager.AddEventToShow(copy, eventsToRegister * eventsManager.DaysBetweenElectionsEvents);
                        eventsToRegister++;
                    }
                }
            }
            else if(type == WorldEvent.EventTargetType.AI_PLAYER || type == WorldEvent.EventTargetType.ALL)
            {
                if (currentEvent.options.Count > 0 && CheckEvent(player, currentEvent))
                {
                    currentEvent.CalculateTargets(player);
                    if (currentEvent.RequiresTarget && currentEvent.SelectedTargets.Count == 0)
                    {
                        continue;
                    }
                    if (currentEvent.options.Count > 0)
                    {
                        WorldEvent copy = currentEvent.GetCopy();
                        eventsManager.SelectEventOption(copy, copy.options[0], player, true);
                    }
                }
            }

            if(eventsToRegister >= eventsLimit)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Sets eventPlayer on the configured event to the player on success and to null on failure.
    /// </summary>
    private bool CheckEvent(GlobalPlayer player, WorldEvent currentEvent)
    {
        bool result = currentEvent.CheckEvent(player);
        currentEvent.eventPlayer = result ? player : null;
        return result;
    }

    private bool IsHumanPlayer(GlobalPlayer player)
    {
        return GlobalManager.Instance.Player == player;
    }

    [Serializable]
    public class ElectionsEvent
    {
        public float Probability
        {
            get { return probability; }
            set { probability = value; }
        }

        public WorldEvent CurrentEvent
        {
            get { return currentEvent; }
            set { currentEvent = value; }
        }

        [SerializeField]
        private float probability;
        [SerializeField]
        private WorldEvent currentEvent = new WorldEvent();
    }
}
