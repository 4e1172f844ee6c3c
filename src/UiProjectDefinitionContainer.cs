/// <summary>
/// Row data of the simplified projects list: a definition and its position in the category tree.
/// </summary>
public class UiProjectDefinitionContainer
{
	public UiProjectDefinitionContainer(ProjectDefinition definition, int position)
	{
		Definition = definition;
		Position = position;
	}

	public ProjectDefinition Definition { get; private set; }

	public int Position { get; private set; }

	public string ProjectName
	{
		get { return Definition.displayName; }
	}
}
