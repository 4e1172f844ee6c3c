using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// One language of the game: its flag, name key, fonts and its text files (tab-separated, the
/// key in column 0).
/// </summary>
[Serializable]
public class Language
{
	[SerializeField]
	private Sprite languageFlag;

	[SerializeField]
	private string languageNameKey = string.Empty;

	[SerializeField]
	private TMP_FontAsset provinceFontAsset;

	[SerializeField]
	private bool spritesInTextHaveScale;

	[SerializeField]
	private float spritesInTextScale;

	[SerializeField]
	private List<CSVImportSettings> textFiles = new List<CSVImportSettings>();

	public Sprite LanguageFlag { get { return languageFlag; } }

	public string LanguageNameKey { get { return languageNameKey; } }

	public TMP_FontAsset ProvinceFontAsset { get { return provinceFontAsset; } }

	public bool SpritesInTextHaveScale { get { return spritesInTextHaveScale; } }

	public float SpritesInTextScale { get { return spritesInTextScale; } }

	public List<CSVImportSettings> TextFiles { get { return textFiles; } }

	/// <summary>
	/// Scales the sprites of a text sprite atlas for this language. Fonts and sprite atlases are
	/// placeholders here, without sprites, so there is nothing to scale.
	/// </summary>
	public void ScaleFontAsset(TMP_SpriteAsset spriteAsset, float scale)
	{
	}
}
