/*
 * Holds serializable data for one tutorial page: a texture, a sprite, a text key, arrow ids and
 * lock ids. Arrow ids are matched against UiTutorialArrow ids to show markers. Lock ids are
 * matched by UiTutorialButton to decide which elements stay interactable. PageText remains null
 * until LoadLocalization resolves PageTextKey.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TutorialPage 
{
    [SerializeField]
    private Texture pageGraphics;

    [SerializeField]
    private Sprite pageSprite;

    [SerializeField]
    private string pageTextKey;

    [SerializeField]
    private List<string> tutorialArrowIds = new List<string>();

    /// <summary>
    /// During an active tutorial hint, only elements listed here stay interactable; an empty list
    /// leaves every tracked element disabled.
    /// </summary>
    [SerializeField]
    private List<string> tutorialLockIds = new List<string>();

    public bool showInEditor;

    public Texture PageGraphics
    {
        get
        {
            return this.pageGraphics;
        }
        set
        {
            this.pageGraphics = value;
        }
    }

    public Sprite PageSprite
    {
        get
        {
            return this.pageSprite;
        }
        set
        {
            this.pageSprite = value;
        }
    }

    public string PageTextKey
    {
        get
        {
            return this.pageTextKey;
        }
        set
        {
            this.pageTextKey = value;
        }
    }

    public List<string> TutorialArrowId
    {
        get
        {
            return this.tutorialArrowIds;
        }
        set
        {
            this.tutorialArrowIds = value;
        }
    }

    public List<string> TutorialLockIds
    {
        get
        {
            return this.tutorialLockIds;
        }
        set
        {
            this.tutorialLockIds = value;
        }
    }

    public string PageText { get; private set; }

    public void LoadLocalization(LanguageManager languageManager)
    {
        this.PageText = languageManager.GetValue(this.PageTextKey);
    }
}
