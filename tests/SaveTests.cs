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
        Application.platform = RuntimePlatform.WindowsPlayer;
    }

    static void ClearSaves()
    {
        string saves = Path.Combine(Scenes.DataPath, "Saves");
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
    }

    static UiSaveWindow SaveWindow { get { return UnityUiRoot.Instance.SaveWindow; } }

    /// <summary>The pause menu's Save, the default name kept, Save pressed; returns the file name.</summary>
    static string SaveFromPauseMenu()
    {
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        string name = SaveWindow.GetComponentInChildren<UnityEngine.UI.InputField>(true).text;
        SaveWindow.CreateNewSave();
        GamePlayer.RunUntil(() => !SaveWindow.IsWindowVisible, "save written");
        return name;
    }

    /// <summary>The rows the save window shows now.</summary>
    static UiSaveEntry[] Rows()
    {
        return SaveWindow.GetComponentsInChildren<UiSaveEntry>(false);
    }

    /// <summary>Runs until the game scene is loaded again (through the empty scene) and the game runs.</summary>
    static void WaitForLoadedGame(GlobalManager gm)
    {
        UnityUiRoot before = UnityUiRoot.Instance;
        GamePlayer.RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance != before
            && gm.gameStage == GlobalManager.GameStage.actualyGame, "loaded game");
    }

    [Fact]
    public void SavedGameLoadsBack()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(60);
        gm.Player.Economy.Money.ParameterValue = 4321;
        UiTimeControlView.Instance.PauseTime();
        DateTime savedDate = gm.timer.CurrDate;

        string name = SaveFromPauseMenu();
        Assert.StartsWith("Alpha_", name);
        Assert.True(gm.saver.IsSaveExist(name), GamePlayer.Errors());

        // The game goes on and changes.
        gm.Player.Economy.Money.ParameterValue = 10;
        UiTimeControlView.Instance.FastTime();
        PlayerLoopRunner.RunFrames(60);
        Assert.NotEqual(savedDate, gm.timer.CurrDate);

        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        UiSaveEntry row = Rows().Single(r => r.CurrentSave.FileName == name);
        Assert.Equal("Alpha", row.CurrentSave.PlayerCountryName);
        row.LoadSaveEntry();
        WaitForLoadedGame(gm);

        Assert.Equal("ALPHA", gm.Player.Country.id);
        Assert.Equal(4321, gm.Player.Economy.Money.ParameterValue);
        Assert.Equal(savedDate, gm.timer.CurrDate);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
