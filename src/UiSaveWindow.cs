/*
 * Lists save files and lets the player save or load through them. ShowSaveWindow picks the mode,
 * takes the global saver and refreshes. RefreshSaves asks the saver to rescan, then FillGuiList
 * reuses pooled UiSaveEntry rows, spawning new ones only when there are more saves than rows and
 * hiding the rest. A new save goes through a name field cleaned on every edit, an overwrite popup
 * when the name exists, and an autosave run whose callback refreshes and closes the window. The
 * cloud methods are empty hooks that subclasses override.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

public class UiSaveWindow : UiBaseWindow
{
    [SerializeField]
    protected Text title = null;

    [SerializeField]
    protected GameObject newFileWindowElement = null;

    [SerializeField]
    protected InputField newFileName = null;

    [SerializeField]
    protected UiSaveEntry entryPrefab = null;

    [SerializeField]
    protected GameObject entryRoot = null;

    [SerializeField]
    protected Scrollbar scroll = null;

    [SerializeField]
    protected string loadKey = "LOAD";

    [SerializeField]
    protected string saveKey = "SAVE";

    [SerializeField]
    protected string overrideFileKey = "OVERRIDE_FILE";

    [SerializeField]
    protected string overrideFileWarinigKey = "OVERRIDE_FILE_WARNING";

    /// <summary>
    /// Set in ShowSaveWindow; RefreshSaves and the new-save path read it, so the window has to be
    /// opened through ShowSaveWindow or ShowLoadWindow first.
    /// </summary>
    protected GameSaver currentSaver;
    protected bool inSaveMode;
    
    [Space, SerializeField, Header("Deprecated Save System")]
    private string warningTitleLocKey = "WEAK_DEVICE_HEADER";
    public string WarningTitleLocKey
    {
        get
        {
            return warningTitleLocKey;
        }
        set
        {
            warningTitleLocKey = value;
        }
    }

    [SerializeField]
    private string warningOldSaveDescLocKey = "WARNING_OLDSAVE_DESC";
    public string WarningDescriptionLocKey
    {
        get
        {
            return warningOldSaveDescLocKey;
        }
        set
        {
            warningOldSaveDescLocKey = value;
        }
    }

    [SerializeField]
    private string warningNgoRequiredDescLocKey = "WARNING_NGO_REQUIRED";
    public string WarningNgoRequiredDescLocKey {
        get
        {
            return warningNgoRequiredDescLocKey;
        }
        set
        {
            warningNgoRequiredDescLocKey = value;
        }
    }

    [SerializeField]
    private Sprite warningIcon = null;
    public Sprite WarningIcon
    {
        get
        {
            return warningIcon;
        }
        set
        {
            warningIcon = value;
        }
    }

    protected List<UiSaveEntry> entryList = new List<UiSaveEntry>();

    /// <summary>
    /// Characters removed from typed file names in TextFieldValueChanged, together with both kinds
    /// of slash.
    /// </summary>
    protected Regex pattern = new Regex("[~#%&*{}:<>?+|\0]");

    public virtual UiSaveEntry EntryPrefab
    {
        get
        {
            return entryPrefab;
        }
    }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.SaveWindow = this;
    }

    public void CreateNewSave()
    {
        // An existing file of that name is overwritten only after the popup's yes.
        CreateNewSaveAction(false);
    }

    protected override void OnBeforeShowWindow()
    {
        // Suggests a default name made of the player's country name followed by the current
        // in-game day, month and year, all joined by underscores.
        if (inSaveMode && GlobalManager.Instance.Player != null)
        {
            string cname = GlobalManager.Instance.Player.Country.interialName;
            Timer timer = GlobalManager.Instance.timer;
            string time = string.Format("{0}_{1}_{2}", timer.GetCurentDay(), timer.GetCurentMonth(), timer.GetCurentYear());
            this.newFileName.text = string.Format("{0}_{1}", cname, time);
        }
        StartCoroutine(ScrollUp());
    }

    protected IEnumerator ScrollUp()
    {
        yield return new WaitForEndOfFrame();
        scroll.value = 1;
        yield return new WaitForEndOfFrame();
        scroll.value = 1;
    }

    private void CreateNewSaveAction(bool overrideFile)
    {
        // The overwrite popup's yes calls back here with overrideFile true, which skips this
        // check.
        if (!overrideFile && currentSaver.IsSaveExist(newFileName.text))
        {
            OverrideConfirmPopup();
        }
        else
        {
            GameSaver.SaveEntry save = currentSaver.CreateNewSaveFile(this.newFileName.text);
            // A null result means no file was made, and nothing further happens.
            if (save != null)
            {
                LoadingManager.Instance.StarAutoSave(save, OnEnd);
            }
        }
    }

    /// <summary>
    /// Runs when the autosave completes. The saver rescans before the rows are rebuilt so the new
    /// file is listed, and then the window closes.
    /// </summary>
    private void OnEnd(GameSaver.SaveEntry saveEntry)
    {
        newFileName.text = string.Empty;
        currentSaver.RefreshSaves();

        saveEntry.FillWithCurrent();
        RefreshSaves();

        this.HideWindow();
    }
    
    /// <summary>
    /// Also closes any open popup, so no overwrite or delete question stays up after the window.
    /// </summary>
    public override void HideWindow()
    {
        base.HideWindow();

        if (UnityUiRoot.Instance.PopupWindow.IsWindowVisible)
        {
            UnityUiRoot.Instance.PopupWindow.HideWindow();
        }
    }

    protected void OverrideConfirmPopup()
    {
        string title = LanguageManager.Instance.GetValue(overrideFileKey);
        string desc = LanguageManager.Instance.GetValue(overrideFileWarinigKey);
        UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(ConfirmSaveOverride, DeclineSaveOverride, title, desc, UiPopupSetupManager.PopupType.saveOverwrite);
    }

    private void ConfirmSaveOverride()
    {
        CreateNewSaveAction(true);
    }

    /// <summary>
    /// Declining clears the typed name instead of keeping it.
    /// </summary>
    private void DeclineSaveOverride()
    {
        newFileName.text = string.Empty;
    }

    /// <summary>
    /// Example: typing "my/save?1" leaves "mysave1" in the field.
    /// </summary>
    public void TextFieldValueChanged(string currValue)
    {
        currValue = currValue.Replace("/", string.Empty);
        currValue = currValue.Replace("\\", string.Empty);
        currValue = pattern.Replace(currValue, string.Empty);
        newFileName.text = currValue;
    }
    
    public void ShowLoadWindow()
    {
        ShowSaveWindow(false);
    }

    public void ShowSaveWindow()
    {        
        ShowSaveWindow(true);        
    }

    protected void ShowSaveWindow(bool saveMode)
    {        
        if(UnityUiRoot.Instance.BackgroundBlend)
        {
            UnityUiRoot.Instance.BackgroundBlend.ShowStacked();
        }

        currentSaver = GlobalManager.Instance.saver;
        inSaveMode = saveMode;
        // The new-file field shows only in save mode.
        newFileWindowElement.gameObject.SetActive(inSaveMode);
        if(inSaveMode)
        {            
            title.text = LanguageManager.Instance.GetValue(saveKey);
        }
        else
        {
            title.text = LanguageManager.Instance.GetValue(loadKey);
        }
        RefreshSaves();
        Show();
    }

    public virtual void RefreshSaves()
    {
        currentSaver.RefreshSaves();
        FillGuiList(entryRoot, currentSaver.Entries, EntryPrefab, entryList);

        StartCoroutine(ScrollUp());
    }

    protected void FillGuiList(GameObject root, List<GameSaver.SaveEntry> saves, UiSaveEntry prefab, List<UiSaveEntry> guiList)
    {
        // Rows are only added, never destroyed; surplus rows are hidden. Example: with 5 rows and
        // 3 saves, rows 3 and 4 are hidden; with 7 saves, 2 rows are added.
        int diff = saves.Count - guiList.Count;
        if (diff > 0)
        {
            for (int i = 0; i < diff; i++)
            {
                AddEntry(root, prefab, guiList);
            }
        }

        for (int i = 0; i < guiList.Count; i++)
        {
            UiSaveEntry entry = guiList[i];
            if (i < saves.Count)
            {
                entry.gameObject.SetActive(true);
                entry.ShowSaveEntry(saves[i], inSaveMode);
            }
            else
            {
                entry.gameObject.SetActive(false);
            }
        }
    }

    private void AddEntry(GameObject root, UiSaveEntry prefab, List<UiSaveEntry> guiList)
    {
        UiSaveEntry entry = Instantiate(prefab);
        // SetParent keeps the world transform by default, so the scale is reset to one so that
        // rows aren't resized by the root's scale.
        entry.transform.SetParent(root.transform);
        entry.transform.localScale = Vector3.one;
        // Lets the row's buttons call back into this window for refresh, hide and the cloud
        // methods.
        entry.ParentWindow = this;
        guiList.Add(entry);
    }

    /// <summary>
    /// Empty here, so the cloud buttons do nothing unless a subclass overrides these.
    /// </summary>
    public virtual void CloudSave(UiSaveEntry entry)
    {

    }

    public virtual void CloudLoad(UiSaveEntry entry)
    {

    }

    public virtual void CloudDelete(UiSaveEntry entry)
    {

    }
}
