/*
 * Creates one flag entry per language from LanguageManager at start. When a flag reports a choice,
 * it hides itself, shows the start menu, saves the chosen language index and reloads the main
 * menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiFirstRunLanguageSelect : UiBaseWindow
{
    [SerializeField]
    private GameObject langListRoot;
    [SerializeField]
    private UiLanguageFlag flagPrefab;

    private List<UiLanguageFlag> flags = new List<UiLanguageFlag>();

    public UiStartMenu StartMenu
    {
        get;
        set;
    }

    void Start()
    {
        Language[] allLanguages = LanguageManager.Instance.LanguageCollection;

        for (int i = 0; i < allLanguages.Length; i++)
        {
            // Scale is reset after reparenting, and i is passed so each flag reports its position
            // in LanguageCollection, the index that SetLanguageSetting takes.
            UiLanguageFlag flag = Instantiate(flagPrefab);
            flag.transform.SetParent(langListRoot.transform);
            flag.transform.localScale = Vector3.one;
            flag.Setup(allLanguages[i], this, i);
            flags.Add(flag);
        }
    }

    public void SelectLanguage(int langIdx)
    {
        HideWindow();
        if (StartMenu != null)
            StartMenu.ShowMenu();

        LanguageManager.Instance.SetLanguageSetting(langIdx);

        LoadingManager.Instance.ReloadMainMenu();
        
    }
}
