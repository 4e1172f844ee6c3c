/*
 * Serializable record of one info popup: a category, an icon, an id and two text keys set in the
 * inspector, plus title and description strings filled at runtime. LoadLocalization must run
 * before TitleText and DescriptionText are read; until then both are null.
 */
using System;

using UnityEngine;

[Serializable]
public class InfoNotificationSetting
{
    #region Fields

    #region Serialized Fields

    [SerializeField]
    private GameNotificationCategory category;

    [SerializeField]
    private Sprite popupIcon;

    [SerializeField]
    private string id = string.Empty;

    [SerializeField]
    private string popupTitleKey = string.Empty;

    [SerializeField]
    private string popupDescriptionKey = string.Empty;

    #endregion

    #endregion

    #region Properties

    public string TitleText { get; set; }

    public string DescriptionText { get; set; }

    public string Id
    {
        get { return this.id; }
    }

    public GameNotificationCategory Category
    {
        get { return this.category; }
    }

    public string PopupTitleKey
    {
        get { return this.popupTitleKey; }
    }

    public string PopupDescriptionKey
    {
        get { return this.popupDescriptionKey; }
    }

    public Sprite PopupIcon
    {
        get { return this.popupIcon; }
    }

    #endregion

    #region Methods

    public void LoadLocalization()
    {
        LanguageManager manager = LanguageManager.Instance;

        TitleText = manager.GetValue(PopupTitleKey);

        DescriptionText = manager.GetValue(PopupDescriptionKey);
        // Turns each literal backslash-n pair in the translated description into a real line
        // break, so multi-line text can be stored on one line.
        DescriptionText = DescriptionText.Replace(@"\n", "\n");
    }

    #endregion
}
