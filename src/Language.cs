using System;
using TMPro;
using UnityEngine;

/// <summary>
/// One language of the game: its flag, name key and fonts.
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

	public Sprite LanguageFlag { get { return languageFlag; } }

	public string LanguageNameKey { get { return languageNameKey; } }

	public TMP_FontAsset ProvinceFontAsset { get { return provinceFontAsset; } }

	public bool SpritesInTextHaveScale { get { return spritesInTextHaveScale; } }

	public float SpritesInTextScale { get { return spritesInTextScale; } }

	/// <summary>
	/// Scales the sprites of a text sprite atlas for this language.
	/// </summary>
	public void ScaleFontAsset(TMP_SpriteAsset spriteAsset, float scale)
	{
		throw new NotImplementedException();
	}
}
