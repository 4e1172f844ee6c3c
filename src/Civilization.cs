using System;

[Serializable]
public class Civilization : ElementForEditor
{
	public string interialName = string.Empty;

	public string localzationKey = string.Empty;

	/// <summary>
	/// A key without translation gives a single space, as for countries and climates.
	/// </summary>
	public void LoadLocalization()
	{
		string value = LanguageManager.Instance.GetValue(localzationKey);
		if (value != string.Empty)
		{
			interialName = value;
		}
		else
		{
			interialName = " ";
		}
	}
}
