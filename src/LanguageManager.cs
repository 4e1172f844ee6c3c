using System;
using UnityEngine;

/// <summary>
/// The languages of the game and the texts of the chosen one, by key.
/// </summary>
public class LanguageManager : MonoBehaviour
{
	[SerializeField]
	private Language[] languageCollection = new Language[0];

	public static LanguageManager Instance { get; private set; }

	public Language[] LanguageCollection { get { return languageCollection; } }

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The text of the key in the current language.
	/// </summary>
	public string GetValue(string key)
	{
		throw new NotImplementedException();
	}

	public Language GetCurrLanguage()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Chooses the language at this index of LanguageCollection and keeps the choice.
	/// </summary>
	public void SetLanguageSetting(int languageIndex)
	{
		throw new NotImplementedException();
	}
}
