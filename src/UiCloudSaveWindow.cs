/*
 * Extends the save window with a second, cloud list beside the local one, used when the player
 * runs on iPhone or in the Windows editor. There, Awake subscribes to ISN_GameSaves fetch, save
 * and remove events, and OnDestroy unsubscribes them; elsewhere the switch is hidden. A toggle
 * flips currentView, and RefreshSaves either rebuilds the local list through the base class or
 * starts a cloud fetch whose callback builds SaveEntry records and fills the cloud rows. Cloud
 * save and load each run in two steps: a request that may show an overwrite popup, then a confirm
 * method that reads the pending entry or name the request stored in fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

public class UiCloudSaveWindow : UiSaveWindow
{
    private enum ListViews
    {
        Local,
        Cloud
    }

    [SerializeField]
    protected string localSwitchKey = "LOCAL_SAVES";

    [SerializeField]
    protected string cloudSwitchKey = "CLOUD_SAVES";

    [Space, SerializeField]
    protected UiSaveEntry entryPrefabIOS;

    [SerializeField]
    protected UiSaveEntry entryPrefabCloudIOS;

    [Space, SerializeField]
    protected GameObject cloudSpawnRoot;

    [SerializeField]
    protected Text cloudLocalShitchButtonLabel;

    [SerializeField]
    protected GameObject localShitchRoot;

    [SerializeField]
    protected GameObject cloudShitchRoot;

    [SerializeField]
    protected UnityEngine.UI.Scrollbar cloudScroll;

    /// <summary>
    /// Holds the fetched cloud objects so a load can find one by name; rebuilt on every fetch
    /// alongside cloudSaves, which holds the display records made from them.
    /// </summary>
    private List<GK_SavedGame> cloudGameSaves = new List<GK_SavedGame>();

    private List<GameSaver.SaveEntry> cloudSaves = new List<GameSaver.SaveEntry>();

    private List<UiSaveEntry> cloudGuiSaves = new List<UiSaveEntry>();

    /// <summary>
    /// Set once in Awake; the cloud methods check it, so on other platforms they return without
    /// doing anything.
    /// </summary>
    private bool onIOS;

    private ListViews currentView;

    /// <summary>
    /// Pending state between a cloud request and its popup confirmation. Only one save and one load
    /// can be pending; a second request replaces the first.
    /// </summary>
    private string cloudSaveToDownload;

    private UiSaveEntry currentSaveEntry;
    private UiSaveEntry currentLoadEntry;

    /// <summary>
    /// Uses the same platform test as onIOS, so the local list gets the iOS row layout wherever
    /// cloud buttons are in use.
    /// </summary>
    public override UiSaveEntry EntryPrefab
    {
        get
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return entryPrefabIOS;
            }
            else
            {
                return entryPrefab;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        onIOS = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor;
        if (onIOS)
        {
            ISN_GameSaves.ActionSavesFetched += FetchCloudSaveList;
            ISN_GameSaves.ActionGameSaved += OnSaveCloudFinish;
            ISN_GameSaves.ActionSaveRemoved += OnDeleteCloudFinish;
        }
        else
        {
            // Hides the parent of the switch label, so the cloud view can't be reached on other
            // platforms.
            Transform shitch = cloudLocalShitchButtonLabel.transform.parent;
            if (shitch != null)
            {
                shitch.gameObject.SetActive(false);
            }
        }
    }

    protected override void OnBeforeShowWindow()
    {
        base.OnBeforeShowWindow();
        // Every show starts in the local view, whatever view was open last.
        SetAsLocalSaves();
    }

    protected void OnDestroy()
    {
        if (onIOS)
        {
            ISN_GameSaves.ActionSavesFetched -= FetchCloudSaveList;
            ISN_GameSaves.ActionGameSaved -= OnSaveCloudFinish;
            ISN_GameSaves.ActionSaveRemoved -= OnDeleteCloudFinish;
        }
    }

    /// <summary>
    /// In the cloud view this only starts an asynchronous fetch; the rows change later in
    /// FetchCloudSaveList.
    /// </summary>
    public override void RefreshSaves()
    {
        if (currentView == ListViews.Cloud)
        {
            if (onIOS)
            {
                ISN_GameSaves.Instance.FetchSavedGames();
            }
        }
        else
        {
            base.RefreshSaves();
        }
    }

    private void FetchCloudSaveList(GK_FetchResult res)
    {
        GameSaver saver = GlobalManager.Instance.saver;
        // Cleared before the success check: on a failed fetch both lists stay empty and the cloud
        // rows are not refilled.
        cloudGameSaves.Clear();
        cloudSaves.Clear();

        if (res.IsSucceeded)
        {
            for (int i = 0; i < res.SavedGames.Count; i++)
            {
                GK_SavedGame csGame = res.SavedGames[i];
                cloudGameSaves.Add(csGame);

                GameSaver.SaveEntry save = new GameSaver.SaveEntry();
                save.FileName = csGame.Name;
                save.SaveTime = csGame.ModificationDate;
                save.CloudStoreState = GameSaver.SaveEntry.CloudState.CloudOny;
                // The time text is the long time followed by the short date in the current
                // culture, separated by a space.
                save.Time = string.Format("{0} {1}", save.SaveTime.ToLongTimeString(), save.SaveTime.ToShortDateString());

                cloudSaves.Add(save);
            }
            // Sorted by the local saver's rule, so both views order entries the same way.
            currentSaver.SortSaveEntries(cloudSaves);
            FillGuiList(cloudSpawnRoot, cloudSaves, entryPrefabCloudIOS, cloudGuiSaves);
            // Runs after the rows are filled so the cloud list opens at its top, as ScrollUp does
            // for the local list.
            StartCoroutine(ScrollUpCloud());
        }       
    }

    private void OnSaveCloudFinish(GK_SaveResult res)
    {       
        if (res.IsSucceeded)
        {
            RefreshSaves();
        }

        // Runs on both success and failure, re-enabling the button that CloudSaveConfirm disabled.
        if (currentSaveEntry != null)
        {
            currentSaveEntry.SetCloudSaveButtonState(true);
            currentSaveEntry = null;
        }
    }

    private void OnDeleteCloudFinish(GK_SaveRemoveResult res)
    {       
        if (res.IsSucceeded)
        {
            RefreshSaves();
        }
    }

    public override void CloudSave(UiSaveEntry entry)
    {
        currentSaveEntry = entry;
        // Matches by file name only; a local save whose name is already in the fetched cloud list
        // asks before overwriting it.
        GameSaver.SaveEntry sv = cloudSaves.Find((GameSaver.SaveEntry saveFile) => saveFile.FileName == entry.CurrentSave.FileName);
        if (sv != null)
        {
            string title = LanguageManager.Instance.GetValue(overrideFileKey);
            string description = LanguageManager.Instance.GetValue(overrideFileWarinigKey);
            UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(CloudSaveConfirm, null, title, description, UiPopupSetupManager.PopupType.saveOverwrite);
        }
        else
        {
            CloudSaveConfirm();
        }
    }

    public void CloudSaveConfirm()
    {
        // The popup's yes can arrive after OnSaveCloudFinish cleared the pending entry, in which
        // case nothing is uploaded.
        if (!onIOS || currentSaveEntry == null)
        {
            return;
        }

        UiSaveEntry saveEntry = currentSaveEntry;
        GameSaver saver = GlobalManager.Instance.saver;
        string filePath = saver.GetSavePath(saveEntry.CurrentSave.FileName);


        if (!File.Exists(filePath))
        {
            return;
        }

        try
        {
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (fs != null)
                {
                    // Reads the whole file into memory; the loop handles Read returning fewer
                    // bytes than asked and stops early at end of stream. Example: a 10,000-byte
                    // file read in chunks of 4096, 4096 and 1808 ends with bytesToRead at 0.
                    byte[] data = new byte[fs.Length];
                    int bytesToRead = (int)fs.Length;
                    int bytesRead = 0;
                    while (bytesToRead > 0)
                    {
                        int n = fs.Read(data, bytesRead, bytesToRead);
                        if (n == 0)
                            break;

                        bytesToRead -= n;
                        bytesRead += n;
                    }


                    if (data != null)
                    {
                        ISN_GameSaves.Instance.SaveGame(data, saveEntry.CurrentSave.FileName);
                    }

                    fs.Close();
                    data = null;

                    // Stays disabled until the save-finished event re-enables it, so the button
                    // can't start a second upload meanwhile.
                    saveEntry.SetCloudSaveButtonState(false);
                }
            }
        }
        catch (IOException ex)
        {
            Debug.Log(ex.ToString());
        }
    }

    /// <summary>
    /// Deletes without a confirmation popup; the list refreshes in OnDeleteCloudFinish on success.
    /// </summary>
    public override void CloudDelete(UiSaveEntry entry)
    {
        if (onIOS)
        {
            ISN_GameSaves.Instance.DeleteSavedGame(entry.CurrentSave.FileName);
        }
    }

    public override void CloudLoad(UiSaveEntry entry)
    {
        if (!onIOS)
        {
            return;
        }

        currentLoadEntry = entry;

        GameSaver saver = GlobalManager.Instance.saver;
        string saveName = entry.CurrentSave.FileName;
        string filePath = saver.GetSavePath(saveName);
        // The save must be in the last fetched list; otherwise nothing happens and the pending
        // name keeps its previous value.
        GK_SavedGame cloudGameSave = GetCloudSaveByName(saveName);
        if (cloudGameSave == null)
        {
            return;
        }

        cloudSaveToDownload = saveName;

        // A local file with the same name triggers the overwrite popup; confirming downloads the
        // cloud copy over it.
        if (File.Exists(filePath))
        {
            string title = LanguageManager.Instance.GetValue(overrideFileKey);
            string description = LanguageManager.Instance.GetValue(overrideFileWarinigKey);
            UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(CloudLoadConfirm, null, title, description, UiPopupSetupManager.PopupType.saveOverwrite);
        }
        else
        {
            CloudLoadConfirm();
        }
    }

    private void CloudLoadConfirm()
    {
        GK_SavedGame cloudGameSave = GetCloudSaveByName(cloudSaveToDownload);
        if (cloudGameSave != null)
        {
            // The handler is attached for each load request and removed in OnCloudSaveWasLoaded
            // after a successful load.
            cloudGameSave.ActionDataLoaded += OnCloudSaveWasLoaded;
            cloudGameSave.LoadData();
            if (currentLoadEntry != null)
            {
                currentLoadEntry.SetCloudLoadButtonState(false);
            }
        }
    }

    private void OnCloudSaveWasLoaded(GK_SaveDataLoaded loaded)
    {
        if (loaded.IsSucceeded)
        {
            GK_SavedGame csGame = loaded.SavedGame;
            byte[] data = csGame.Data;
            string saveName = csGame.Name;

            GameSaver saver = GlobalManager.Instance.saver;
            string filePath = saver.GetSavePath(saveName);
            
            try
            {
                // File.Create truncates any existing file, so the cloud bytes fully replace the
                // local copy.
                using (FileStream fs = File.Create(filePath))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
            }
            catch (IOException ex)
            {
                Debug.Log(ex.ToString());
            }

            csGame.ActionDataLoaded -= OnCloudSaveWasLoaded;

            // RefreshSaves follows the current view, so while the cloud view is open the new local
            // file shows only after switching back.
            RefreshSaves();
        }

        // Runs on both success and failure, re-enabling the load button disabled in
        // CloudLoadConfirm.
        if (currentLoadEntry != null)
        {
            currentLoadEntry.SetCloudLoadButtonState(true);
            currentLoadEntry = null;
        }
    }

    private GK_SavedGame GetCloudSaveByName(string fName)
    {
        return cloudGameSaves.Find((GK_SavedGame csave) => csave.Name == fName);
    }

    public void ShitchSaveCloudLocalView()
    {
        if (currentView == ListViews.Local)
        {
            SetAsCloudSaves();
        }
        else
        {
            SetAsLocalSaves();
        }
    }

    private void SetAsLocalSaves()
    {
        currentView = ListViews.Local;
        cloudLocalShitchButtonLabel.text = LanguageManager.Instance.GetValue(cloudSwitchKey);
        localShitchRoot.SetActive(true);
        cloudShitchRoot.SetActive(false);
        // The new-file field comes back only in save mode; the cloud view always hides it.
        newFileWindowElement.gameObject.SetActive(inSaveMode);
        RefreshSaves();
    }

    private void SetAsCloudSaves()
    {
        currentView = ListViews.Cloud;
        cloudLocalShitchButtonLabel.text = LanguageManager.Instance.GetValue(localSwitchKey);
        localShitchRoot.SetActive(false);
        cloudShitchRoot.SetActive(true);
        newFileWindowElement.gameObject.SetActive(false);
        RefreshSaves();
    }

    /// <summary>
    /// Sets the value at two successive frame ends, so the list is back at the top even if layout
    /// moved it after the first.
    /// </summary>
    protected IEnumerator ScrollUpCloud()
    {
        yield return new WaitForEndOfFrame();
        cloudScroll.value = 1;
        yield return new WaitForEndOfFrame();
        cloudScroll.value = 1;
    }
}
