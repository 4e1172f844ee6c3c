using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The languages of the game and the texts of the chosen one, by key. The choice is kept in
/// PlayerPrefs.
/// </summary>
public class LanguageManager : MonoBehaviour
{
	private const string LANGUAGE_SETTING = "LANGUAGE_SETTING";

	[SerializeField]
	private Language[] languageCollection = new Language[0];

	private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

	private int currLanguageIndex;

	public static LanguageManager Instance { get; private set; }

	public Language[] LanguageCollection { get { return languageCollection; } }

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		currLanguageIndex = PlayerPrefs.GetInt(LANGUAGE_SETTING, 0);
		LoadTexts();
	}

	/// <summary>
	/// The text of the key in the current language; a key without a text is returned as it is.
	/// </summary>
	public string GetValue(string key)
	{
		string value;
		if (key != null && texts.TryGetValue(key, out value))
		{
			return value;
		}
		return key;
	}

	public Language GetCurrLanguage()
	{
		return languageCollection[currLanguageIndex];
	}

	/// <summary>
	/// Chooses the language at this index of LanguageCollection and keeps the choice.
	/// </summary>
	public void SetLanguageSetting(int languageIndex)
	{
		currLanguageIndex = languageIndex;
		PlayerPrefs.SetInt(LANGUAGE_SETTING, languageIndex);
		PlayerPrefs.Save();
		LoadTexts();
	}

	private void LoadTexts()
	{
		texts.Clear();
		List<CSVImportSettings> files = GetCurrLanguage().TextFiles;
		for (int i = 0; i < files.Count; i++)
		{
			CSVReader.LoadData(texts, files[i].TextFile, files[i].ColunmIndex, files[i].LinesToSkip);
		}
	}
}
