/*
 * Saves and restores the state of every terrorism manager held by GlobalManager, in two formats:
 * keyed SerializationInfo entries and a flat binary stream. Saving writes the manager count and
 * then, for each manager, a fresh state object filled by CopyVaules. Loading reads the states back
 * and hands each to the manager whose UniqueId matches, so manager order at load time need not
 * match save order; states with no matching manager are dropped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using UnityEngine;

[Serializable]
public class TerrorismManagerSaver : ISerializable
{
	private const string TERRORISM_MANAGERS_COUNT = "TERRORISM_MANAGER_COUNT";

	private const string TERRORISM_MANAGER = "TERRORISM_MANAGER_{0}";

	public List<TerrorismManager> TerrorismList { get; set; }
	private List<TerrorismManager.TerrorismManagerState> terrorismStates;

	/// <summary>
	/// Starts with empty lists so a saver built for writing has no null collections.
	/// </summary>
	public TerrorismManagerSaver ()
	{
		this.terrorismStates = new List<TerrorismManager.TerrorismManagerState>();
		TerrorismList = new List<TerrorismManager>();
	}
	
	public TerrorismManagerSaver(SerializationInfo info, StreamingContext context)
	{
		// In the keyed format nothing must be consumed to stay aligned, so it can return before
		// reading when there is no GlobalManager or no managers, leaving terrorismStates unset.
		if (GlobalManager.Instance == null) {
			return;
		}
		TerrorismList = GlobalManager.Instance.terrorism;
		if (TerrorismList == null || TerrorismList.Count == 0) {
			return;
		}
		terrorismStates = new List<TerrorismManager.TerrorismManagerState>();
		int managersCount = info.GetInt32(TERRORISM_MANAGERS_COUNT);
		// Index i must match the index passed to SerializeMe, because it forms part of each
		// state's keys.
		for (int i = 0; i < managersCount; i++) {
			TerrorismManager.TerrorismManagerState state = new TerrorismManager.TerrorismManagerState();
			state.DeserializeMe(i, info);
			terrorismStates.Add(state);
		}

		for (int i2 = 0; i2 < terrorismStates.Count; i2++) {
			TerrorismManager man = GlobalManager.Instance.GetTerrorismManger(terrorismStates[i2].UniqueId);
			if (man != null) {
				man.LoadValues(terrorismStates[i2]);
			}
		}
	}

	internal void LoadObject (System.IO.BinaryReader reader)
	{
		if (GlobalManager.Instance == null) {
			return;
		}
		TerrorismList = GlobalManager.Instance.terrorism;
		// The saved states are always read, so the readers after this one stay aligned; with no
		// managers at load time only applying them is skipped.
		int managersCount = reader.ReadInt32 ();
		terrorismStates = new List<TerrorismManager.TerrorismManagerState>();
		for (int i = 0; i < managersCount; i++) {
			TerrorismManager.TerrorismManagerState state = new TerrorismManager.TerrorismManagerState();
			state.LoadObject(reader);
			terrorismStates.Add(state);
		}
		if (TerrorismList == null || TerrorismList.Count == 0) {
			return;
		}
		
		for (int i2 = 0; i2 < terrorismStates.Count; i2++) {
			TerrorismManager man = GlobalManager.Instance.GetTerrorismManger(terrorismStates[i2].UniqueId);
			if (man != null) {
				man.LoadValues(terrorismStates[i2]);
			}
		}
	}

	#region ISerializable implementation
	public void GetObjectData (SerializationInfo info, StreamingContext context)
	{
		TerrorismList = GlobalManager.Instance.terrorism;
		// A null list is saved as a count of zero, which loads back as no states.
		int terrorManagersCount = TerrorismList != null ? TerrorismList.Count : 0;
		info.AddValue(TERRORISM_MANAGERS_COUNT, terrorManagersCount);
		if (TerrorismList != null) {
			for (int i = 0; i < terrorManagersCount; i++) {
				TerrorismManager man = TerrorismList[i];
				TerrorismManager.TerrorismManagerState state = new TerrorismManager.TerrorismManagerState();
				man.CopyVaules(state);
				state.SerializeMe(i, info);
			}
			
		}
	}
	#endregion

	internal void SaveObject (System.IO.BinaryWriter writer)
	{
		TerrorismList = GlobalManager.Instance.terrorism;
		int terrorManagersCount = TerrorismList != null ? TerrorismList.Count : 0;
		// Count first, then each state in list order; LoadObject reads them back in the same
		// order.
		writer.Write(terrorManagersCount);
		if (TerrorismList != null) {
			for (int i = 0; i < terrorManagersCount; i++) {
				TerrorismManager man = TerrorismList[i];
				TerrorismManager.TerrorismManagerState state = new TerrorismManager.TerrorismManagerState();
				man.CopyVaules(state);
				state.SaveObject(writer);
			}
			
		}		
	}
}
