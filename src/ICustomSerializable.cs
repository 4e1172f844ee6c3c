using System.Runtime.Serialization;

/// <summary>
/// An element stored under indexed keys in its owner's SerializationInfo.
/// </summary>
public interface ICustomSerializable
{
	void SerializeMe(int index, SerializationInfo info);

	void DeserializeMe(int index, SerializationInfo info);
}
