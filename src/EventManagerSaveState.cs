/*
 * Keeps the event manager's saved state: world-event lists, two NGO-event lists, pending and
 * delayed events to show, already-activated events and events to implement. It writes and reads
 * them in two formats: keyed SerializationInfo entries through ISerializable, and a sequential
 * BinaryWriter/BinaryReader stream through SaveObject and LoadObject. A world or NGO event is
 * stored as its id plus tick count and trigger flag. On load each id is resolved through
 * GlobalManager.Instance.events.GetEventById, and the returned object gets the stored values and
 * is appended, so that manager must already hold the event definitions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;
using System.IO;
using DLC.NGO;

[System.Serializable]
public class EventManagerSaveState : ISerializable
{
	/// <summary>
	/// Passed as the type argument to EventToShow's SerializeMe and DeserializeMe, telling the
	/// shown-events list (0) from the delayed list (1); save and load must use the same value for
	/// the same list.
	/// </summary>
	const int EVENT_TO_SHOW_LIST_ID = 0;
	const int DELAYED_EVENT_LIST_ID = 1;
	/// <summary>
	/// Each keyed list has a count key plus element templates in which {0} becomes the element's
	/// index as text, so the third outside event's id is stored under EVENT_OUTSIDE_2.
	/// </summary>
	const string EVENT_OUTSIDE_NR = "EVENT_OUTSIDE_NR";
	const string EVENT_OUTSIDE_ID = "EVENT_OUTSIDE_{0}";
	const string EVENT_OUTSIDE_TO_NEXT = "EVENT_OUTSIDE_NEXT_{0}";
	const string EVENT_OUTSIDE_TRIGGER = "EVENT_OUTSIDE_TRIGGER_{0}";

	const string EVENT_RANDOM_NR = "EVENT_RANDOM_NR";
	const string EVENT_RANDOM_ID = "EVENT_RANDOM_{0}";
	const string EVENT_RANDOM_TO_NEXT = "EVENT_RANDOM_NEXT_{0}";
	const string EVENT_RANDOM_TRIGGER = "EVENT_RANDOM_TRIGGER_{0}";

	const string EVENT_SCENARIO_NR = "EVENT_SCENARIO_NR";
	const string EVENT_SCENARIO_ID = "EVENT_SCENARIO_{0}";
	const string EVENT_SCENARIO_TO_NEXT = "EVENT_SCENARIO_NEXT_{0}";
	const string EVENT_SCENARIO_TRIGGER = "EVENT_SCENARIO_TRIGGER_{0}";

	/// <summary>
	/// The NGO keys are read inside a try block in the deserializing constructor, so data lacking
	/// them still loads.
	/// </summary>
	const string NGO_TRIGGER_EVENTS_COUNT = "NGO_TRIGGER_EVENTS_COUNT";
	const string NGO_TRIGGER_EVENT_ID = "NGO_TRIGGER_EVENT_ID_{0}";
	const string NGO_TRIGGER_EVENT_TO_NEXT = "NGO_TRIGGER_EVENT_TO_NEXT_{0}";
	const string NGO_TRIGGER_EVENT_TRIGGER = "NGO_TRIGGER_EVENT_TRIGGER_{0}";

	const string NGO_RANDOM_EVENTS_COUNT = "NGO_RANDOM_EVENTS_COUNT";
	const string NGO_RANDOM_EVENT_ID = "NGO_RANDOM_EVENT_ID_{0}";
	const string NGO_RANDOM_EVENT_TO_NEXT = "NGO_RANDOM_EVENT_TO_NEXT_{0}";
	const string NGO_RANDOM_EVENT_TRIGGER = "NGO_RANDOM_EVENT_TRIGGER_{0}";

	const string EVENT_TO_SHOW_NR = "EVENT_TO_SHOW_NR";
	const string EVENT_TO_SHOW = "EVENT_TO_SHOW_{0}";

	const string DELAYED_EVENT_NR = "DELAYED_EVENT_NR";
	const string DELAYED_EVENT = "DELAYED_EVENT_{0}";

	/// <summary>
	/// These strings are the stored key names, spelling included; changing any of them makes data
	/// written earlier unreadable by key.
	/// </summary>
	const string EVENT_TO_INPLEMENT_NR = "EVENT_TO_INPLEMENT_NR";
	const string EVENT_TO_INPLEMENT = "EVENT_TO_INPLEMENT_{0}";

	/// <summary>
	/// Activated events keep only id and trigger state, with no tick count.
	/// </summary>
	const string ALREADY_ACTIVATED_COUNT = "ALREADY_ACTIVATED_COUNT";
	const string ACTIVATED_EVENT_ID = "ACTIVATED_EVENT_ID_{0}";
	const string ACTIVATED_EVENT_STATE = "ACTIVATED_EVENT_STATE_{0}";

	/// <summary>
	/// The loaders append to these lists rather than replacing them, so loading into a state that
	/// already holds entries adds to them.
	/// </summary>
	public List<WorldEvent> outsideEventsList = new List<WorldEvent>();
	public List<WorldEvent> randomEventList = new List<WorldEvent>();
	public List<WorldEvent> scenarioEventList = new List<WorldEvent>();
	public List<NgoEvent> ngoTriggerEvents = new List<NgoEvent>();
	public List<NgoEvent> ngoRandomEvents = new List<NgoEvent>();

	public List<EventManager.EventToInplement> eventsToInplement = new List<EventManager.EventToInplement>();
	public List<EventToShow> eventsToShow = new List<EventToShow>();
	public List<EventToShow> delayedEvents = new List<EventToShow>();
	public List<WorldEvent> eventsAlreadyActivated = new List<WorldEvent>();

	/// <summary>
	/// Creates empty state, to be filled directly or through LoadObject.
	/// </summary>
	public EventManagerSaveState()
	{

	}

	/// <summary>
	/// Deserializing constructor paired with GetObjectData; a missing count key outside the NGO
	/// block makes GetInt32 throw SerializationException out of the constructor.
	/// </summary>
	public EventManagerSaveState(SerializationInfo info, StreamingContext context)
	{
		LoadEventList(info, outsideEventsList, EVENT_OUTSIDE_NR, EVENT_OUTSIDE_ID, EVENT_OUTSIDE_TO_NEXT, EVENT_OUTSIDE_TRIGGER);
		LoadEventList(info, randomEventList, EVENT_RANDOM_NR, EVENT_RANDOM_ID, EVENT_RANDOM_TO_NEXT, EVENT_RANDOM_TRIGGER);
		LoadEventList(info, scenarioEventList, EVENT_SCENARIO_NR, EVENT_SCENARIO_ID, EVENT_SCENARIO_TO_NEXT, EVENT_SCENARIO_TRIGGER);

		// old save files have no NGO event data, to prevent API break we do this
		try
		{
			// If a count key here is absent, GetInt32 throws SerializationException, which is
			// caught; lists read before the failure keep their entries and the remaining ones stay
			// empty.
			LoadEventList(info, ngoTriggerEvents, NGO_TRIGGER_EVENTS_COUNT, NGO_TRIGGER_EVENT_ID, NGO_TRIGGER_EVENT_TO_NEXT, NGO_TRIGGER_EVENT_TRIGGER);
			LoadEventList(info, ngoRandomEvents, NGO_RANDOM_EVENTS_COUNT, NGO_RANDOM_EVENT_ID, NGO_RANDOM_EVENT_TO_NEXT, NGO_RANDOM_EVENT_TRIGGER);
		}
		catch (SerializationException) {}

        LoadEventToShowList(info, eventsToShow, EVENT_TO_SHOW_LIST_ID, EVENT_TO_SHOW_NR, EVENT_TO_SHOW);
		LoadEventToShowList(info, delayedEvents, DELAYED_EVENT_LIST_ID, DELAYED_EVENT_NR, DELAYED_EVENT);
		LoadAlreadyActivatedEvents(info);

		// EventToInplement.DeserializeMe builds its own keys from the index i, so the indices must
		// match those used by SerializeMe at save time.
		int count = info.GetInt32(EVENT_TO_INPLEMENT_NR);
		for(int i = 0; i < count; ++i)
		{
			EventManager.EventToInplement eventToInplement = new EventManager.EventToInplement();
			eventToInplement.DeserializeMe(i, info);
			eventsToInplement.Add(eventToInplement);
		}
	}

	/// <summary>
	/// Keyed loader for world events: reads the count, then for each index looks up the id and
	/// reads the tick and trigger keys only when the id resolves. Unknown ids are skipped silently;
	/// because keys are looked up by name, skipping leaves later elements unaffected.
	/// </summary>
	void LoadEventList(SerializationInfo info, List<WorldEvent> list, string nrTag, string elmTag, string elmTagNext, string elmTagTrigger)
	{
		if(list == null)
			return;
		// GlobalManager.Instance.events must be set before any load runs, since every id is
		// resolved through it.
		EventManager events = GlobalManager.Instance.events;
		int outsideCount = info.GetInt32(nrTag);
		for(int i = 0; i < outsideCount; ++i)
		{
			string id = i.ToString ();
			WorldEvent outside_event = events.GetEventById(info.GetString(string.Format(elmTag, id)));
			if(outside_event != null)
			{
				outside_event.TicksToNextCheck = info.GetInt32(string.Format(elmTagNext, id));
				outside_event.EventTriggered = info.GetBoolean(string.Format(elmTagTrigger, id));
				list.Add (outside_event);
			}
		}
	}

	/// <summary>
	/// Same as the world-event loader, but it casts each result to NgoEvent and logs an error for
	/// ids the manager does not know.
	/// </summary>
	void LoadEventList(SerializationInfo info, List<NgoEvent> list, string nrTag, string elmTag, string elmTagNext, string elmTagTrigger)
	{
		if (list == null)
			return;
		EventManager events = GlobalManager.Instance.events;
		int outsideCount = info.GetInt32(nrTag);
		NgoEvent ngoEvent = null;
		for(int i = 0; i < outsideCount; ++i)
		{
			string id = i.ToString ();
			string ngoId = info.GetString(string.Format(elmTag, id));
			// The explicit cast throws InvalidCastException when the id resolves to an event that
			// is not an NgoEvent; the constructor's catch only handles SerializationException, so
			// that exception propagates.
			ngoEvent = (NgoEvent)events.GetEventById(ngoId);
			if(ngoEvent != null)
			{
				ngoEvent.TicksToNextCheck = info.GetInt32(string.Format(elmTagNext, id));
				ngoEvent.EventTriggered = info.GetBoolean(string.Format(elmTagTrigger, id));
				list.Add (ngoEvent);
			}
			else
			{
				Debug.LogErrorFormat("There's no event with id: {0}", ngoId);
			} 
		}
	}

	/// <summary>
	/// Each EventToShow deserializes itself from the list type and its index; entries whose
	/// CurrentEvent is null afterwards are dropped.
	/// </summary>
	void LoadEventToShowList(SerializationInfo info, List<EventToShow> list, int type, string nrTag, string elmTag)
	{
		if(list == null)
			return;
		int eventsNumber = info.GetInt32(nrTag);
		for(int i = 0; i < eventsNumber; ++i)
		{
			EventToShow eventToShow = new EventToShow();
			eventToShow.DeserializeMe(type, i, info);
			if(eventToShow.CurrentEvent != null)
				list.Add(eventToShow);
		}
	}

	/// <summary>
	/// Binary counterpart: LoadObject consumes each entry's bytes before the null check, so
	/// dropping an entry keeps the stream aligned.
	/// </summary>
	void LoadEventToShowList(BinaryReader reader, List<EventToShow> list)
	{
		if(list == null)
			return;
		int eventsNumber = reader.ReadInt32();
		for(int i = 0; i < eventsNumber; ++i)
		{
			EventToShow eventToShow = new EventToShow();
			eventToShow.LoadObject(reader);
			if(eventToShow.CurrentEvent != null)
				list.Add(eventToShow);
		}
	}

	/// <summary>
	/// When an id is not found, its tick and trigger values are still read and dropped, so the
	/// stream stays in step with everything after it.
	/// </summary>
	void LoadEventList(BinaryReader reader, List<WorldEvent> list)
	{
		if(list == null)
			return;
		EventManager events = GlobalManager.Instance.events;
		int eventsNumber = reader.ReadInt32();
		for(int i = 0; i < eventsNumber; ++i)
		{
			WorldEvent outside_event = events.GetEventById(reader.ReadString());
			int ticksToNext = reader.ReadInt32();
			bool triggered = reader.ReadBoolean();
			if(outside_event != null)
			{
				outside_event.TicksToNextCheck = ticksToNext;
				outside_event.EventTriggered = triggered;
				list.Add (outside_event);
			}
		}
	}

	void LoadEventList(BinaryReader reader, List<NgoEvent> list)
	{
		if(list == null)
			return;
		EventManager events = GlobalManager.Instance.events;
		int count = reader.ReadInt32();
		NgoEvent ngoEvent = null;
		for(int i = 0; i < count; ++i)
		{
			string ngoId = reader.ReadString();
			// The int and bool are read before resolving the id, so a missing id keeps later
			// reads in step.
			int ticksToNext = reader.ReadInt32();
			bool triggered = reader.ReadBoolean();
			// An exception here, including a failed cast, is caught by LoadObject, which rewinds
			// the stream to the start of the NGO section.
			ngoEvent = (NgoEvent)events.GetEventById(ngoId);
			if(ngoEvent != null)
			{
				ngoEvent.TicksToNextCheck = ticksToNext;
				ngoEvent.EventTriggered = triggered;
				list.Add (ngoEvent);
			}
			else
			{
				Debug.LogErrorFormat("There's no event with id: {0}", ngoId);
			} 
		}
	}

	/// <summary>
	/// Writes every section, including both NGO lists, so data written here always contains the NGO
	/// keys.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		SaveEventList(info, outsideEventsList, EVENT_OUTSIDE_NR, EVENT_OUTSIDE_ID, EVENT_OUTSIDE_TO_NEXT, EVENT_OUTSIDE_TRIGGER);
		SaveEventList(info, randomEventList, EVENT_RANDOM_NR, EVENT_RANDOM_ID, EVENT_RANDOM_TO_NEXT, EVENT_RANDOM_TRIGGER);
		SaveEventList(info, scenarioEventList, EVENT_SCENARIO_NR, EVENT_SCENARIO_ID, EVENT_SCENARIO_TO_NEXT, EVENT_SCENARIO_TRIGGER);
		SaveEventList(info, ngoTriggerEvents, NGO_TRIGGER_EVENTS_COUNT, NGO_TRIGGER_EVENT_ID, NGO_TRIGGER_EVENT_TO_NEXT, NGO_TRIGGER_EVENT_TRIGGER);
		SaveEventList(info, ngoRandomEvents, NGO_RANDOM_EVENTS_COUNT, NGO_RANDOM_EVENT_ID, NGO_RANDOM_EVENT_TO_NEXT, NGO_RANDOM_EVENT_TRIGGER);

		SaveEventToShowList(info, eventsToShow, EVENT_TO_SHOW_LIST_ID, EVENT_TO_SHOW_NR, EVENT_TO_SHOW);
		SaveEventToShowList(info, delayedEvents, DELAYED_EVENT_LIST_ID, DELAYED_EVENT_NR, DELAYED_EVENT);
		SaveAlreadyActivatedEvents(info);

		info.AddValue(EVENT_TO_INPLEMENT_NR, eventsToInplement.Count);
		for(int i = 0; i < eventsToInplement.Count; ++i)
			eventsToInplement[i].SerializeMe(i, info);
	}

	/// <summary>
	/// Clears or creates eventsAlreadyActivated, then restores the trigger flag directly on each
	/// event the manager resolves by id; unknown ids are skipped.
	/// </summary>
	void LoadAlreadyActivatedEvents(SerializationInfo info)
	{
		if(eventsAlreadyActivated != null)
			eventsAlreadyActivated.Clear();
		else
			eventsAlreadyActivated = new List<WorldEvent>();
		EventManager em = GlobalManager.Instance.events;
		int tcv = info.GetInt32(ALREADY_ACTIVATED_COUNT);
		for (int i = 0; i < tcv; i ++)
		{
			string index = i.ToString();
			string eventid = info.GetString(string.Format(ACTIVATED_EVENT_ID, index));
			bool triggered = info.GetBoolean(string.Format(ACTIVATED_EVENT_STATE, index));
			WorldEvent worldEvent = em.GetEventById(eventid);
			if (worldEvent != null)
			{
				worldEvent.EventTriggered = triggered;
			}
		}
	}

	/// <summary>
	/// Binary counterpart: the id and flag are both read before the id is resolved, so a skipped
	/// entry still consumes its bytes.
	/// </summary>
	void LoadAlreadyActivatedEvents(BinaryReader reader)
	{
		if(eventsAlreadyActivated != null)
			eventsAlreadyActivated.Clear();
		else
			eventsAlreadyActivated = new List<WorldEvent>();
		EventManager em = GlobalManager.Instance.events;
		int tcv = reader.ReadInt32();
		for (int i = 0; i < tcv; i ++)
		{
			string eventid = reader.ReadString();
			bool triggered = reader.ReadBoolean();
			WorldEvent worldEvent = em.GetEventById(eventid);
			if (worldEvent != null)
			{
				worldEvent.EventTriggered = triggered;
			}
		}
	}

	void SaveAlreadyActivatedEvents(SerializationInfo info)
	{
		// A null list is saved as count 0.
		int tcv = eventsAlreadyActivated != null ? eventsAlreadyActivated.Count : 0;
		info.AddValue(ALREADY_ACTIVATED_COUNT, tcv);
		for (int i = 0; i < tcv; i ++)
		{
			string index = i.ToString();
			WorldEvent eventa = eventsAlreadyActivated[i];
			info.AddValue(string.Format(ACTIVATED_EVENT_ID, index), eventa.id);
			info.AddValue(string.Format(ACTIVATED_EVENT_STATE, index), eventa.EventTriggered);
		}
	}

	void SaveAlreadyActivatedEvents(BinaryWriter writer)
	{
		int tcv = eventsAlreadyActivated != null ? eventsAlreadyActivated.Count : 0;
		writer.Write(tcv);
		for (int i = 0; i < tcv; i ++)
		{
			writer.Write(eventsAlreadyActivated[i].id);
			writer.Write(eventsAlreadyActivated[i].EventTriggered);
		}
	}

	/// <summary>
	/// A null list writes count 0, so the loader reads no elements for it.
	/// </summary>
	void SaveEventList(SerializationInfo info, List<WorldEvent> list, string nrTag, string elmTag, string elmTagNext, string elmTagTrigger)
	{
		if(list == null)
		{
			info.AddValue(nrTag, 0);
			return;
		}
		info.AddValue(nrTag, list.Count);
		for (int i = 0; i < list.Count; i++) 
		{ 
			string id = i.ToString ();
			WorldEvent outside = list [i];
			// For element 0 of the random list the keys are EVENT_RANDOM_0, EVENT_RANDOM_NEXT_0
			// and EVENT_RANDOM_TRIGGER_0.
			info.AddValue(string.Format(elmTag, id), outside.id);
			info.AddValue(string.Format(elmTagNext, id), outside.TicksToNextCheck);
			info.AddValue(string.Format(elmTagTrigger, id), outside.EventTriggered);
		}
	}

	void SaveEventList(SerializationInfo info, List<NgoEvent> list, string nrTag, string elmTag, string elmTagNext, string elmTagTrigger)
	{
		if(list == null)
		{
			info.AddValue(nrTag, 0);
			return;
		}
		info.AddValue(nrTag, list.Count);
		for (int i = 0; i < list.Count; i++) 
		{ 
			string id = i.ToString ();
			NgoEvent ngoEvent = list [i];
			info.AddValue (string.Format (elmTag, id), ngoEvent.id);
			info.AddValue (string.Format (elmTagNext, id), ngoEvent.TicksToNextCheck);
			info.AddValue (string.Format (elmTagTrigger, id), ngoEvent.EventTriggered);
		}
	}

	/// <summary>
	/// Each record is a string id, an Int32 tick count and a Boolean, in exactly the order the
	/// binary loaders read them.
	/// </summary>
	void SaveEventList(BinaryWriter writer, List<WorldEvent> list)
	{
		if(list == null)
		{
			writer.Write(0);
			return;
		}
		writer.Write(list.Count);
		for (int i = 0; i < list.Count; i++) 
		{
			writer.Write(list[i].id);
			writer.Write(list[i].TicksToNextCheck);
			writer.Write(list[i].EventTriggered);
		}
	}

	void SaveEventList(BinaryWriter writer, List<NgoEvent> list)
	{
		if(list == null)
		{
			writer.Write(0);
			return;
		}
		writer.Write(list.Count);
		for (int i = 0; i < list.Count; i++) 
		{
			writer.Write (list [i].id);
			writer.Write (list [i].TicksToNextCheck);
			writer.Write (list [i].EventTriggered);
		}
	}

	/// <summary>
	/// First removes null entries from the live list itself, walking backwards so RemoveAt does not
	/// shift entries not yet visited; the saved count then matches contiguous indices 0 to Count-1.
	/// </summary>
	void SaveEventToShowList(SerializationInfo info, List<EventToShow> list, int type, string nrTag, string elmTag)
	{
		if(list == null)
			return;
		for(int i = list.Count-1; i >= 0; --i)
		{
			EventToShow eventToSave = list[i];
			if(eventToSave == null)
				list.RemoveAt(i);
		}

		info.AddValue(nrTag, list.Count);
		for(int i = 0 ; i < list.Count; ++i)
		{
			list[i].SerializeMe(type, i, info);
		}
	}

	/// <summary>
	/// Binary counterpart with the same null removal; each entry writes itself through SaveObject.
	/// </summary>
	void SaveEventToShowList(BinaryWriter writer, List<EventToShow> list)
	{
		if(list == null)
			return;
		for(int i = list.Count-1; i >= 0; --i)
		{
			EventToShow eventToSave = list[i];
			if(eventToSave == null)
				list.RemoveAt(i);
		}

		writer.Write(list.Count);
		for(int i = 0 ; i < list.Count; ++i)
		{
			list[i].SaveObject(writer);
		}
	}

	/// <summary>
	/// Section order: outside, random and scenario lists, the NGO trigger and random lists, shown
	/// then delayed events, activated events, then events to implement. LoadObject must read in
	/// this same order, because the stream carries no keys.
	/// </summary>
	public void SaveObject(BinaryWriter writer)
	{
		SaveEventList (writer, outsideEventsList);
		SaveEventList (writer, randomEventList);
		SaveEventList (writer, scenarioEventList);
		SaveEventList (writer, ngoTriggerEvents);
		SaveEventList (writer, ngoRandomEvents);
		SaveEventToShowList(writer, eventsToShow);
		SaveEventToShowList(writer, delayedEvents);
		SaveAlreadyActivatedEvents(writer);

		writer.Write(eventsToInplement.Count);
		for(int i = 0; i < eventsToInplement.Count; ++i)
			eventsToInplement[i].SaveObject(writer);
	}

	/// <summary>
	/// Reads the sections in SaveObject's order, appending into the existing lists.
	/// </summary>
	public void LoadObject(BinaryReader reader)
	{
		LoadEventList(reader, outsideEventsList);
		LoadEventList(reader, randomEventList);
		LoadEventList(reader, scenarioEventList);

		// A save without NGO data fails here; the reader goes back to where the NGO lists would
		// start, so the following reads stay in step.
		long ngoListsStart = reader.BaseStream.Position;
		try
		{
			LoadEventList(reader, ngoTriggerEvents);
			LoadEventList(reader, ngoRandomEvents);
		}
		catch (Exception)
		{
			reader.BaseStream.Position = ngoListsStart;
		}

		LoadEventToShowList(reader, eventsToShow);
		LoadEventToShowList(reader, delayedEvents);
		LoadAlreadyActivatedEvents(reader);

		// The final section is a count followed by that many EventToInplement records, each read
		// by its own LoadObject.
		int count = reader.ReadInt32();
		for(int i = 0; i < count; ++i)
		{
			EventManager.EventToInplement eventToInplement = new EventManager.EventToInplement();
			eventToInplement.LoadObject(reader);
			eventsToInplement.Add(eventToInplement);
		}
	}
}
