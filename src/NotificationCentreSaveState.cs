/*
 * Holds the ids of running triggered info notifications for saving, in two formats: ISerializable
 * key/value pairs and a count-prefixed binary stream. Each reader must see the entries in the
 * order its writer wrote them.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;
using System.IO;
using System.Collections.Generic;
using ProjectUV;

[Serializable]
public class NotificationCentreSaveState: ISerializable
{
	private const string TRIGGERED_NR = "TRIGGERED_NR";
	/// <summary>
	/// Per-entry keys are built from the index, giving TRIGGERED0, TRIGGERED1 and so on; the count
	/// stored under TRIGGERED_NR bounds the read loop.
	/// </summary>
	private const string TRIGGERED = "TRIGGERED{0}";

	private List<string> triggeredNotifications = new List<string>();
	public List<string> TriggeredNotifications { get { return triggeredNotifications; } }

	public NotificationCentreSaveState()
	{
	}

	public NotificationCentreSaveState(SerializationInfo info, StreamingContext context)
	{
		int registeredAmount = info.GetInt32(TRIGGERED_NR);
		for (int i = 0; i < registeredAmount; ++i)
		{
			string id = info.GetString(string.Format(TRIGGERED, i.ToString()));
			TriggeredNotifications.Add(id);
		}
	}

	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		int triggeredAmount = TriggeredNotifications.Count;
		info.AddValue(TRIGGERED_NR, triggeredAmount);
		for (int i = 0; i < triggeredAmount; ++i)
		{
			info.AddValue(string.Format(TRIGGERED, i.ToString()), TriggeredNotifications[i]);
		}
	}

	public void SaveObject(BinaryWriter writer)
	{
		int registeredAmount = TriggeredNotifications.Count;
		writer.Write(registeredAmount);
		for (int i = 0; i < registeredAmount; ++i)
		{
			writer.Write(TriggeredNotifications[i]);
		}
	}

	public void LoadObject(BinaryReader reader)
	{
		// Reads the Int32 count that SaveObject wrote first, then that many strings; the ids are
		// appended to whatever the list already holds.
		int registeredAmount = reader.ReadInt32();
		for (int i = 0; i < registeredAmount; ++i)
		{
			string id = reader.ReadString();
			TriggeredNotifications.Add(id);
		}
	}
}
