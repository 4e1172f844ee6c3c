/*
 * A slot that can hold a stock exchange member plus an invite cooldown in days. Only Cooldown is
 * persisted, through both ISerializable and the binary LoadObject/SaveObject pair; the member is
 * never saved and is null after construction, so it has to be assigned again after loading.
 */
using UnityEngine;
using System.Runtime.Serialization;

[System.Serializable]
public class StockExchangeMemberSlot : ISerializable {
	// /////////////////////////////////////////
	// CONSTS
	// /////////////////////////////////////////
	private const string COOLDOWN = "SLOT_COOLDOWN";

	[System.NonSerialized]
	StockExchangeMember currentMember;

	public StockExchangeMember CurrentMember {
		get {
			return currentMember;
		}
		set {
			currentMember = value;
		}
	}


	/// <summary>
	/// Gets the cooldown for invite in days. (-1) if no waiting time
	/// </summary>
	/// <value>The cooldown.</value>
	public int Cooldown {
		get; 
		set;
	}

	#region constructors
	public StockExchangeMemberSlot() {
		CurrentMember = null;
		// -1 is the value for no waiting time.
		Cooldown = -1;
	}
	#endregion

	#region ISerializable implementation
	public StockExchangeMemberSlot (SerializationInfo info, StreamingContext context)
	{
		CurrentMember = null;
		// GetValue throws SerializationException when the key is missing.
		Cooldown = (int)info.GetValue(COOLDOWN, typeof(int));
	}
	
	public void GetObjectData (SerializationInfo info, StreamingContext context)
	{
		info.AddValue(COOLDOWN, Cooldown);
	}
	#endregion

	internal void LoadObject (System.IO.BinaryReader reader)
	{
		Cooldown = reader.ReadInt32();
	}

	internal void SaveObject (System.IO.BinaryWriter writer)
	{
		// A single int, matching the single ReadInt32 in LoadObject.
		writer.Write(Cooldown);
	}
}
