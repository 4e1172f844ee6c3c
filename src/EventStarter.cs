using System.Collections.Generic;
using UnityEngine;
using DLC.NGO;

/// <summary>
/// Debug helper that lists world events and triggers them by id.
/// </summary>
public class EventStarter : MonoBehaviour {

	/// <summary>
	/// Gets or sets the current event manager.
	/// </summary>
	/// <value>The current event manager.</value>
	protected EventManager CurrentEventManager { get; set; }
	/// <summary>
	/// Indicates wether the conditions should be checked before ecceuting the event
	/// </summary>
	/// <value><c>true</c> if use conditions; otherwise, <c>false</c>.</value>
	public bool UseConditions { get; set; }
	
	/// <summary>
	/// Gets all the normal events.
	/// </summary>
	/// <returns>The all normal events.</returns>
	public List<WorldEvent> GetNormalEvents () {
		
		// Get the event manager
		CurrentEventManager = GlobalManager.Instance.events;
		
		// Check for null
		if (CurrentEventManager != null) {
			
			// Return all normal events
			return CurrentEventManager.GetNormalEvents ();
		}
		
		// Otherwise return an empty list
		return new List<WorldEvent>();
	}

	/// <summary>
	/// Gets all the events.
	/// </summary>
	/// <returns>The all events.</returns>
	public List<WorldEvent> GetAllEvents () {

		// Get the event manager
		CurrentEventManager = GlobalManager.Instance.events;

		// Check for null
		if (CurrentEventManager != null) {

			// Return all events
			return CurrentEventManager.eventsList;
		}

		// Otherwise return an empty list
		return new List<WorldEvent>();
	}

	/// <summary>
	/// Gets all the random events.
	/// </summary>
	/// <returns>The all random events.</returns>
	public List<WorldEvent> GetRandomEvents () {
		
		// Get the event manager
		CurrentEventManager = GlobalManager.Instance.events;
		
		// Check for null
		if (CurrentEventManager != null) {
			
			// Return all random events
			return CurrentEventManager.GetRandomEvents ();
		}
		
		// Otherwise return an empty list
		return new List<WorldEvent>();
	}

	/// <summary>
	/// Gets all the NGO random events.
	/// </summary>
	/// <returns>The all NGO random events.</returns>
	public List<NgoEvent> GetNgoRandomEvents () {

		// Get the event manager
		CurrentEventManager = GlobalManager.Instance.events;

		// Check for null
		if (CurrentEventManager != null) {

			// Return all NGO random events
			return CurrentEventManager.NgoRandomEvents;
		}

		// Otherwise return an empty list
		return new List<NgoEvent>();
	}

	/// <summary>
	/// Gets all the NGO trigger events.
	/// </summary>
	/// <returns>The all NGO trigger events.</returns>
	public List<NgoEvent> GetNgoTriggerEvents () {

		// Get the event manager
		CurrentEventManager = GlobalManager.Instance.events;

		// Check for null
		if (CurrentEventManager != null) {

			// Return all NGO trigger events
			return CurrentEventManager.NgoTriggerEvents;
		}

		// Otherwise return an empty list
		return new List<NgoEvent>();
	}

	/// <summary>
	/// Triggers the event.
	/// </summary>
	/// <param name="eventId">Event identifier.</param>
	public void TriggerEvent (string eventId) {
		
		// Check for null
		if (CurrentEventManager != null) {
			
			// See if conditions should be checked
			if (UseConditions == false) {
				
				// Execute event
				CurrentEventManager.TriggerEvent (eventId, null, -1, false);
			
			// If they are
			} else {
								
				// The event fires only if the manager's conditions for it pass.
				CurrentEventManager.TriggerEventWithConditions (eventId, -1, false);
			}
		}
	}

	/// <summary>
	/// Executes the all events options.
	/// </summary>
	/// <param name="eventId">Event identifier.</param>
	public void ExecuteAllEventsOptions (string eventId) {
		
		// Check for null
		if (CurrentEventManager != null) {
			
			// Execute event
			CurrentEventManager.ExecuteAllEvetOptions (eventId, GlobalManager.Instance.Player);
		}
	}
}
