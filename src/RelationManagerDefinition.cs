using System.Runtime.Serialization;
using System.Collections.Generic;
using System;

/// <summary>
/// Definition of object to save state of RelationManager with serialization
/// </summary>
[Serializable]
public class RelationManagerDefinition : ISerializable
{
	/// <summary>
	/// Each relation is stored under "relation" plus its index (relation0, relation1, ...), and
	/// PLAYERS_COUNT tells the loader how many indexes to read.
	/// </summary>
	const string RELATION_FORMAT = "relation{0}";
	const string PLAYERS_COUNT = "PLAYERS_COUNT";
    const string DAY_WHEN_PACT_WILL_BE_AVAILABLE = "DAY_WHEN_PACT_WILL_BE_AVAILABLE";

	/// <summary>
	/// contains deserialized by GetObjectData relations.
	/// It should not be changed in code
	/// </summary>
	List<RelationMod> deserializedRelations;

	// Day when peace conferention will be available
	int dayWhenPactWillBeAvailable;

	public RelationManagerDefinition()
	{
		if(this.deserializedRelations == null)
		{
			this.deserializedRelations = new List<RelationMod>();
		}
	}

	// Manage deserializtion 
	public RelationManagerDefinition(SerializationInfo info, StreamingContext context)
	{
		// A new instance starts with a null list, so the list is created with the saved count and
		// padded with nulls to that size before every slot is read back.
		int count = info.GetInt32(PLAYERS_COUNT);
		if(this.deserializedRelations == null)
		{
			this.deserializedRelations = new List<RelationMod>(count);
		}

		int nullCount = count - this.deserializedRelations.Count;
		// Если нужно, добавляем элементы в массив отношений
		if(nullCount > 0)
		{
			for(int index = 0; index < nullCount; index++)
			{
				this.deserializedRelations.Add(null);
			}
		}
		Type relationType = typeof(RelationMod);
		for(int i = 0; i < this.deserializedRelations.Count; i++)
		{
			this.deserializedRelations[i] = (RelationMod)info.GetValue(string.Format(RELATION_FORMAT, i), relationType);
		}

		// Data saved without this key throws on read; the catch keeps such data loadable with the
		// day set to 0.
		try
		{
			this.dayWhenPactWillBeAvailable = info.GetInt32(DAY_WHEN_PACT_WILL_BE_AVAILABLE);
		}
		catch(Exception)
		{
			this.dayWhenPactWillBeAvailable = 0;
		}
	}

	/// <summary>
	/// Relations deserialized in RelationManagerDefinition(SerializationInfo, StreamingContext)
	/// </summary>
	/// <value>The deserialized relations.</value>
	public List<RelationMod> DeserializedRelations
	{
		get
		{
			return this.deserializedRelations;
		}
	}

    public int DayWhenPactWillBeAvailable
    {
        get
        {
            return dayWhenPactWillBeAvailable;
        }
        set
        {
            dayWhenPactWillBeAvailable = value;
        }
    }

	#region ISerializable implementation

	// Manage serialization. All scalar values which we want to serialize should be 
	// here. Not scalar object should write self state with BinaryWritter
	//
	// Сериализуем со стандартным механизмом только те параметры, отношений, которые не пересчитываются
	// или вычисляются с помощью данных сохраняемых класса
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		// Writes the count first, then each relation by index, then the pact day; the
		// serialization constructor reads them in that same order.
		int count = this.deserializedRelations.Count;
		info.AddValue(PLAYERS_COUNT, count);
		for(int i = 0; i < count; i++)
		{
			RelationMod relation = this.deserializedRelations[i];
			info.AddValue(string.Format(RELATION_FORMAT, i), relation);
		}
        info.AddValue(DAY_WHEN_PACT_WILL_BE_AVAILABLE, this.dayWhenPactWillBeAvailable);
	}

	/// <summary>
	/// The binary layout is a count, then each relation's own block, then the pact day. LoadObject
	/// reads it in the same order, so both must change together.
	/// </summary>
	internal void SaveObject(System.IO.BinaryWriter writer)
	{
		int count = this.deserializedRelations.Count;
		writer.Write(count);
		for(int i = 0; i < count; i++)
		{
			RelationMod relation = this.deserializedRelations[i];
			// Every entry must be non-null here; a null slot throws.
			relation.SaveObject(writer);
		}
        writer.Write(this.dayWhenPactWillBeAvailable);
	}

	internal void LoadObject(System.IO.BinaryReader reader)
	{
		int count = reader.ReadInt32();
		if(this.deserializedRelations == null)
		{
			this.deserializedRelations = new List<RelationMod>(count);
		}

		// When the list already holds more items than the saved count, the extra items are kept
		// and the loop below reads a relation for each of them, consuming bytes past the saved
		// entries.
		int nullCount = count - this.deserializedRelations.Count;
		if(nullCount > 0)
		{
			for(int index = 0; index < nullCount; index++)
			{
				this.deserializedRelations.Add(null);
			}
		}
		Type relationType = typeof(RelationMod);
		for(int i = 0; i < this.deserializedRelations.Count; i++)
		{
			this.deserializedRelations[i] = new RelationMod();
			this.deserializedRelations[i].LoadObject(reader);
		}

        // A stream that ends before the pact day throws EndOfStreamException; the catch sets the
        // day to 0 instead.
        try
        {
            dayWhenPactWillBeAvailable = reader.ReadInt32();
        }
        catch (Exception)
        {
            dayWhenPactWillBeAvailable = 0;
        }
	}
	#endregion
}
