/// <summary>
/// A game element that owns effects; the names identify it in effect messages.
/// </summary>
public interface IElementWithEffects
{
	string ElementTypeName { get; }

	string ElementName { get; }
}
