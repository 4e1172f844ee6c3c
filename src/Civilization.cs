using System;

[Serializable]
public class Civilization : ElementForEditor
{
	public string interialName = string.Empty;

	public void LoadLocalization()
	{
		throw new NotImplementedException();
	}
}
