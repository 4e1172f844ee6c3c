/*
 * One entry in the first-run language list. Setup shows the language's flag sprite and name key
 * and keeps its index and parent window. A click sends that index back to SelectLanguage and does
 * nothing if Setup never ran.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiLanguageFlag : UiBasicView
{
    [SerializeField]
    private Image langFlag;
    [SerializeField]
    private Text langText;
    
    private Language currLanguage;
    private int currLanguageIdx;
    private UiFirstRunLanguageSelect parentWindow;

    public void Setup(Language lang, UiFirstRunLanguageSelect parent, int idx)
    {
        currLanguage = lang;
        currLanguageIdx = idx;
        langFlag.sprite = lang.LanguageFlag;
        langText.text = lang.LanguageNameKey;
        parentWindow = parent;
    }

    public void ClickChooseLanguage()
    {
        if (parentWindow != null)
        {
            parentWindow.SelectLanguage(currLanguageIdx);
        }
    }
}
