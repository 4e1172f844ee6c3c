/*
 * Shows one save as a row in a save window and turns its buttons into actions. ShowSaveEntry
 * stores the save and the mode and fills the labels. The main button then either saves over this
 * entry after an overwrite popup or loads it after a DLC check, while delete asks before removing
 * the file. Cloud buttons only forward to the ParentWindow set when the row was spawned, and that
 * window calls the button-state setters back while an upload or download runs.
 */
using UnityEngine;
using DLC;
using UnityEngine.UI;

public class UiSaveEntry : UiBasicView 
{
    [SerializeField]
    private Text title;

    [SerializeField]
    private Text scenario;

    [SerializeField]
    private Text country;

    [SerializeField]
    private Text saveDate;

    [SerializeField]
    private Text gameDate;

    [SerializeField]
    private Text actionButtonText;

    [SerializeField]
    private UiDlcIcon ngoIcon       = null;

    [SerializeField]
    private string loadKey = "LOAD";

    [SerializeField]
    private string saveKey = "SAVE";

    [SerializeField]
    private string deleteFileKey = "DELETE_FILE";

    [SerializeField]
    private string deleteFileWarningKey = "DELETE_FILE_WARNING";

    [SerializeField]
    private string overrideFileKey = "OVERRIDE_FILE";

    [SerializeField]
    private string overrideFileWarinigKey = "OVERRIDE_FILE_WARNING";

    [Space, SerializeField]
    private UnityEngine.UI.Button standardLoadButton;

    [SerializeField]
    private UnityEngine.UI.Button standardDeleateButton;

    [SerializeField]
    private UnityEngine.UI.Button cloudSaveButton;

    [SerializeField]
    private Button cloudLoadButton;

    [SerializeField]
    private Button cloudDeleteButton;


    private GameSaver.SaveEntry currentSave;
    private bool inSaveMode;
    
    public GameSaver.SaveEntry CurrentSave
    {
        get
        {
            return currentSave;
        }
    }

    public UiSaveWindow ParentWindow
    {
        get;
        set;
    }
  
    public void ShowSaveEntry(GameSaver.SaveEntry save, bool saveMode)
    {
        // Stored before the null check, so a null save clears the entry but leaves the labels
        // showing the previous save's text.
        currentSave = save;
        inSaveMode = saveMode;

        if (currentSave == null)
            return;

        GameSaver saver = GlobalManager.Instance.saver;
        // The two autosave file names get localized titles; any other name is shown as it is.
        if (currentSave.FileName == saver.AutosaveFileName)
        {
            title.text = LanguageManager.Instance.GetValue("AUTOSAVE");
        }
        else if (currentSave.FileName == saver.PreviousAutosaveFileName)
        {
            title.text = LanguageManager.Instance.GetValue("PREVIOUS_AUTOSAVE");
        }
        else
        {
            title.text = currentSave.FileName;
        }
        
        // Cloud-only records carry only a name and a time, so the scenario line is left blank for
        // them.
        if (currentSave.CloudStoreState != GameSaver.SaveEntry.CloudState.CloudOny)
        {
            this.scenario.text = string.Format("{0}, {1}, {2}", save.ScenarioName, currentSave.PlayerCountryName, currentSave.ScenarioDate);
        }
        else
        {
            this.scenario.text = string.Empty;
        }

        country.text = string.Empty;
        gameDate.text = string.Empty;
        saveDate.text = currentSave.Time;

        if (saveMode)
        {
            actionButtonText.text = LanguageManager.Instance.GetValue(saveKey);

        }
        else
        {
            actionButtonText.text = LanguageManager.Instance.GetValue(loadKey);
        }		

        // The NGO icon is hidden when that DLC isn't available; otherwise it is lit according to
        // whether the save used it.
        bool ngo_dlc_available = DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO);
        ngoIcon.gameObject.SetActive(ngo_dlc_available);
        if(ngo_dlc_available)
        {
            ngoIcon.SetDlcActive(save.IsNgoEnabled);
        }
    }

    public void LoadSaveEntry()
    {
        if(inSaveMode)
        {
            SaveAction();
        }
        else
        {
            LoadAction();
        }
    }

    public void DeleteEntry()
    {
        // Does nothing while popups are queued; a popup already open is closed first so the delete
        // question replaces it.
        if (UnityUiRoot.Instance.WindowsManager.PopupsArentQuered)
        {
            string title = LanguageManager.Instance.GetValue(deleteFileKey);
            string desc = LanguageManager.Instance.GetValue(deleteFileWarningKey);

            if (UnityUiRoot.Instance.PopupWindow.IsWindowVisible)
            {
                UnityUiRoot.Instance.PopupWindow.HideWindow();
            }
            UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(ConfirmDelete, null, title, desc, UiPopupSetupManager.PopupType.saveDelete);
        }
    }
    
    private void ConfirmDelete()
    {
        if (currentSave != null)
        {
            GameSaver saver = GlobalManager.Instance.saver;
            saver.DeleteSaveFile(currentSave.FileName);

            // Refreshing through the parent rescans the files and drops the deleted row.
            if (ParentWindow != null)
            {
                ParentWindow.RefreshSaves();
            }
        }
    }

    private void LoadAction()
    {
        // A save made with NGO can't load without that DLC; the player gets an OK popup and
        // nothing loads.
        if (currentSave.IsNgoEnabled && !DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO))
        {
            string title = LanguageManager.Instance.GetValue(UnityUiRoot.Instance.SaveWindow.WarningTitleLocKey);
            string desc = LanguageManager.Instance.GetValue(UnityUiRoot.Instance.SaveWindow.WarningNgoRequiredDescLocKey);
            UnityUiRoot.Instance.PopupWindow.ShowOkPopup(() => UnityUiRoot.Instance.PopupWindow.HideWindow(), title, desc, UiPopupSetupManager.PopupType.empty, false, UnityUiRoot.Instance.SaveWindow.WarningIcon);
        }
        else
        {
            ConfirmLoadAction();
        }
    }

    private void ConfirmLoadAction()
    {
        if (currentSave != null)
        {
            if(ParentWindow != null)
            {
                // The window is hidden and the waiting screen shown before the saver starts the
                // load.
                ParentWindow.HideWindow();
            }

            UiWaitingScreen.Instance.Show();
            GlobalManager.Instance.saver.LoadedSavedGame(currentSave);
        }
    }

    /// <summary>
    /// Saving onto a listed entry always asks before overwriting it.
    /// </summary>
    private void SaveAction()
    {
        string title = LanguageManager.Instance.GetValue(overrideFileKey);
        string desc = LanguageManager.Instance.GetValue(overrideFileWarinigKey);
        UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(ConfirmSaveOverride, null, title, desc, UiPopupSetupManager.PopupType.saveOverwrite);
    }

    private void ConfirmSaveOverride()
    {
        if (currentSave != null)
        {
            // Overwrites through the same StarAutoSave call that new saves use, here without a
            // completion callback.
            LoadingManager.Instance.StarAutoSave(currentSave);
        }
        if (ParentWindow)
        {
            ParentWindow.HideWindow();
        }
    }

    public void CloudSave()
    {
        if (ParentWindow != null)
        {
            ParentWindow.CloudSave(this);
        }
    }

    public void CloudLoad()
    {
        if (ParentWindow != null)
        {
            ParentWindow.CloudLoad(this);
        }
    }

    public void CloudDelete()
    {
        if (ParentWindow != null)
        {
            ParentWindow.CloudDelete(this);
        }
    }

    /// <summary>
    /// Called by the cloud window to block the button while an upload runs and unblock it when the
    /// upload ends.
    /// </summary>
    public void SetCloudSaveButtonState(bool active)
    {
        if (cloudSaveButton != null)
        {
            cloudSaveButton.interactable = active;
        }        
    }

    public void SetCloudLoadButtonState(bool active)
    {
        if (cloudLoadButton != null)
        {
            cloudLoadButton.interactable = active;
        }
    }
}
