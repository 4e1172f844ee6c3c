/*
 * Exercises saving and loading end to end by driving the pause menu, the save window and its rows
 * as a player would, then checking the files on disk and the game state after a load. The
 * constructor and Dispose both reset the player loop and empty the Saves folder, so no test sees
 * another's files or recorded exceptions. SaveFromPauseMenu writes a save under the default name
 * and returns that name. Rows reads the entries the window shows, and WaitForLoadedGame waits
 * until a load has replaced the UI root and the stage is back to actualyGame. Every test ends by
 * asserting the player loop recorded no exceptions.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Saving and loading: the pause menu's save window, its entries, the autosave and the cloud saves.
public class SaveTests : IDisposable
{
    public SaveTests()
    {
        PlayerLoopRunner.Reset();
        ClearSaves();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
        ClearSaves();
        // Application.platform is shared state that CloudSaveRoundTrip switches to WindowsEditor,
        // so it is put back here for the tests that follow.
        Application.platform = RuntimePlatform.WindowsPlayer;
    }

    static void ClearSaves()
    {
        // The recursive delete also removes the iCloud subfolder that the cloud test points
        // ISN_GameSaves at. The Exists check matters because Directory.Delete throws on a folder
        // that is not there.
        string saves = Path.Combine(Scenes.DataPath, "Saves");
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
    }

    /// <summary>
    /// Read through the current UI root on each use, because a load replaces UnityUiRoot.Instance
    /// and a stored window would belong to the old root.
    /// </summary>
    static UiSaveWindow SaveWindow { get { return UnityUiRoot.Instance.SaveWindow; } }

    /// <summary>The pause menu's Save, the default name kept, Save pressed; returns the file name.</summary>
    internal static string SaveFromPauseMenu()
    {
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        // The field is read before CreateNewSave, so the returned name is the default the window
        // filled in; passing true also finds the field when it is inactive.
        string name = SaveWindow.GetComponentInChildren<UnityEngine.UI.InputField>(true).text;
        SaveWindow.CreateNewSave();
        // The save window closing is taken as the sign that the write has finished; callers then
        // check the file with IsSaveExist.
        GamePlayer.RunUntil(() => !SaveWindow.IsWindowVisible, "save written");
        return name;
    }

    /// <summary>The rows the save window shows now.</summary>
    internal static UiSaveEntry[] Rows()
    {
        // Passing false leaves out inactive rows, so only the entries shown now are counted, which
        // the tests' Single calls rely on.
        return SaveWindow.GetComponentsInChildren<UiSaveEntry>(false);
    }

    /// <summary>Runs until the game scene is loaded again (through the empty scene) and the game runs.</summary>
    internal static void WaitForLoadedGame(GlobalManager gm)
    {
        // The old root is kept so the wait can require a different, non-null instance together
        // with the actualyGame stage, and so it does not return while the old scene or the empty
        // scene is still up.
        UnityUiRoot before = UnityUiRoot.Instance;
        GamePlayer.RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance != before
            && gm.gameStage == GlobalManager.GameStage.actualyGame, "loaded game");
    }

    [Fact]
    public void SavedGameLoadsBack()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        // Sixty frames at fast time let the game advance before the trade program is started.
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(60);
        // A trade program on Beta started from its window, still implementing.
        GlobalPlayer beta = gm.Countries.GetPlayerFromCountryId("BETA");
        gm.programs.ShowProgramWindow(gm.Player, beta, Program.ProgramType.tradePromote);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
        // Money gets a value the later check can recognise, then time is paused so the date and
        // the program's remaining days stay what the save holds.
        gm.Player.Economy.Money.ParameterValue = 4321;
        UiTimeControlView.Instance.PauseTime();
        DateTime savedDate = gm.timer.CurrDate;
        int daysToReady = gm.Player.Programs.GetRunningProgram(Program.ProgramType.tradePromote, beta).GetDaysToBeReady();

        string name = SaveFromPauseMenu();
        // The default name starts with the player country's display name, Alpha, followed by an
        // underscore.
        Assert.StartsWith("Alpha_", name);
        // GamePlayer.Errors() is the failure message, so a failed save reports what was collected.
        Assert.True(gm.saver.IsSaveExist(name), GamePlayer.Errors());

        // The game goes on and changes.
        gm.Player.Economy.Money.ParameterValue = 10;
        // After saving, the money is lowered and time runs until the program turns Active. The
        // load must therefore bring back both 4321 and the Inplementing state for the asserts to
        // pass.
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(() => gm.Player.Programs.GetRunningProgram(Program.ProgramType.tradePromote, beta).State == Program.ProgramState.Active, "program active");
        Assert.NotEqual(savedDate, gm.timer.CurrDate);

        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        // Single fails if the list shows this save twice or not at all.
        UiSaveEntry row = Rows().Single(r => r.CurrentSave.FileName == name);
        Assert.Equal("Alpha", row.CurrentSave.PlayerCountryName);
        row.LoadSaveEntry();
        WaitForLoadedGame(gm);

        Assert.Equal("ALPHA", gm.Player.Country.id);
        Assert.Equal(4321, gm.Player.Economy.Money.ParameterValue);
        Assert.Equal(savedDate, gm.timer.CurrDate);
        // Beta is looked up again after the load rather than reusing the earlier reference, so the
        // checks run against the loaded game's objects.
        ProgramInProcess trade = gm.Player.Programs.GetRunningProgram(Program.ProgramType.tradePromote, gm.Countries.GetPlayerFromCountryId("BETA"));
        Assert.Equal(Program.ProgramState.Inplementing, trade.State);
        Assert.Equal(daysToReady, trade.GetDaysToBeReady());
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(() => trade.State == Program.ProgramState.Active, "loaded program active");
        // Once the loaded program is Active, the monthly added money must be 20, so the trade
        // effect works from the loaded state.
        Assert.Equal(20, gm.Player.Economy.Money.IterativeAddedMoneyPerMonth);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SameNameAsksBeforeOverwriteAndDeleteRemovesTheFile()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        string name = SaveFromPauseMenu();
        string path = gm.saver.GetSavePath(name);
        // The bytes are kept so that later steps can tell whether the file was rewritten.
        byte[] written = File.ReadAllBytes(path);

        // The same name again: the window asks, and no keeps the file.
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        // Typing the name of an existing save makes CreateNewSave show the popup instead of
        // writing at once.
        SaveWindow.GetComponentInChildren<UnityEngine.UI.InputField>(true).text = name;
        SaveWindow.CreateNewSave();
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        Assert.True(popup.IsWindowVisible);
        popup.ClickNo();
        // A few frames give any write time to happen before the bytes are compared, so an equal
        // result shows that no kept the file.
        PlayerLoopRunner.RunFrames(5);
        Assert.Equal(written, File.ReadAllBytes(path));

        // The row's save button asks too; yes writes the file again.
        Rows().Single().LoadSaveEntry();
        // In the save window, the row's LoadSaveEntry saves over that entry, so it raises the same
        // overwrite question, and yes answers it.
        popup.ClickYes();
        // The wait is on the file's content changing rather than on a frame count, because the
        // write may take several frames.
        GamePlayer.RunUntil(() => !File.ReadAllBytes(path).SequenceEqual(written), "overwritten");
        // RefreshSaves rereads the folder so Entries matches the disk; a single entry shows that
        // the overwrite did not add a second file.
        gm.saver.RefreshSaves();
        Assert.Single(gm.saver.Entries);

        // Delete from the load list: the row and the file go.
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        // Deleting asks as well, and yes removes both the file and its row.
        Rows().Single().DeleteEntry();
        popup.ClickYes();
        PlayerLoopRunner.RunFrames(5);
        Assert.False(File.Exists(path));
        Assert.Empty(Rows());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AddOnSaveIsRefusedWithoutTheAddOn()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        SaveFromPauseMenu();
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        UiSaveEntry row = Rows().Single();
        // Setting IsNgoEnabled on the listed entry makes it an add-on save. The load must then
        // show the popup and leave the current root and game stage as they were.
        row.CurrentSave.IsNgoEnabled = true;
        // The root is kept so that Assert.Same can show that no scene reload took place.
        UnityUiRoot before = UnityUiRoot.Instance;

        row.LoadSaveEntry();
        // Thirty frames give a load, had one started, time to change the root or the stage.
        PlayerLoopRunner.RunFrames(30);

        Assert.True(UnityUiRoot.Instance.PopupWindow.IsWindowVisible);
        Assert.Same(before, UnityUiRoot.Instance);
        Assert.Equal(GlobalManager.GameStage.actualyGame, gm.gameStage);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AutosaveFollowsTheChosenInterval()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        // Off at first; the options' next choice: every 30 days, kept in the preferences.
        Assert.Equal(0, gm.CurrentAutosaveSettings.intervalInDays);
        gm.NextAutosaveSettings();
        Assert.Equal(30, gm.CurrentAutosaveSettings.intervalInDays);
        // The preference holds 1 for this choice, not the 30 days.
        Assert.Equal(1, PlayerPrefs.GetInt("AUTOSAVE_SETTINGS"));

        UiTimeControlView.Instance.FastTime();
        // Waiting for PreviousAutosaveFileName needs a second autosave, so two intervals must pass
        // under fast time.
        GamePlayer.RunUntil(() => gm.saver.IsSaveExist(gm.saver.AutosaveFileName), "autosave");
        GamePlayer.RunUntil(() => gm.saver.IsSaveExist(gm.saver.PreviousAutosaveFileName), "second autosave");
        UiTimeControlView.Instance.PauseTime();

        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        // The load list shows the two autosaves under fixed labels, in this order, rather than
        // under their file names.
        Assert.Equal(new[] { "Autosave", "Previous autosave" }, Rows().Select(r => r.GetComponentInChildren<UnityEngine.UI.Text>(true).text).ToArray());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void CloudSaveRoundTrip()
    {
        // The editor platform is set before the game starts; the cast to UiCloudSaveWindow further
        // down relies on the save window being the cloud one.
        Application.platform = RuntimePlatform.WindowsEditor;
        // The cloud folder lies inside Saves, so ClearSaves removes it along with the local saves.
        ISN_GameSaves.FolderPath = Path.Combine(Scenes.DataPath, "Saves", "iCloud");
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        string name = SaveFromPauseMenu();
        string path = gm.saver.GetSavePath(name);
        byte[] saved = File.ReadAllBytes(path);

        // Upload from the local list, then the local file is deleted.
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        Rows().Single().CloudSave();
        PlayerLoopRunner.RunFrames(5);
        // Removing the local copy means that only the later download can bring the bytes back.
        Rows().Single().DeleteEntry();
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        PlayerLoopRunner.RunFrames(5);
        Assert.False(File.Exists(path));

        // The cloud list shows it; downloading brings the file back.
        UiCloudSaveWindow window = (UiCloudSaveWindow)SaveWindow;
        // Switches the window from the local list to the cloud list, so the rows read after this
        // are cloud entries.
        window.ShitchSaveCloudLocalView();
        PlayerLoopRunner.RunFrames(5);
        UiSaveEntry cloudRow = Rows().Single();
        Assert.Equal(name, cloudRow.CurrentSave.FileName);
        cloudRow.CloudLoad();
        PlayerLoopRunner.RunFrames(5);
        // Byte equality shows the download puts back exactly the uploaded file at the same local
        // path.
        Assert.Equal(saved, File.ReadAllBytes(path));

        // CloudDelete removes the entry from the cloud list, which leaves no rows.
        Rows().Single().CloudDelete();
        PlayerLoopRunner.RunFrames(5);
        Assert.Empty(Rows());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SaveLoadedFromAnotherGameGivesBackItsCountry()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        gm.Player.Economy.Money.ParameterValue = 777;
        string name = SaveFromPauseMenu();

        // Quit to the menu and play the other country.
        UnityUiRoot.Instance.PauseMenu.QuitToMenu();
        GamePlayer.WaitForMainMenu();
        gm = GamePlayer.NewGame("BETA");
        Assert.Equal("BETA", gm.Player.Country.id);

        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        Rows().Single(r => r.CurrentSave.FileName == name).LoadSaveEntry();
        WaitForLoadedGame(gm);

        // Loading must make Alpha the player with its saved money again, hand Beta back to the AI
        // and keep the count at three players.
        Assert.Equal("ALPHA", gm.Player.Country.id);
        Assert.Equal(777, gm.Player.Economy.Money.ParameterValue);
        Assert.False(gm.Countries.GetPlayerFromCountryId("BETA").IsHumanPlayer);
        Assert.Equal(3, gm.Countries.Gplayers.Count);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
