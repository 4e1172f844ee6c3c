// Stand-in for Stan's Assets iOS Native (iCloud game saves through GameKit): ISN_GameSaves, GK_SavedGame and
// their results. Saves are files in a local folder (ISN_GameSaves.FolderPath); results arrive on the next frame,
// as the native callbacks do.
using System;
using System.Collections.Generic;
using System.IO;
using SA.Common.Models;
using UnityEngine;

public class ISN_GameSaves : SA.Common.Pattern.Singleton<ISN_GameSaves>
{
    public static event Action<GK_SaveResult> ActionGameSaved = delegate { };
    public static event Action<GK_FetchResult> ActionSavesFetched = delegate { };
    public static event Action<GK_SaveRemoveResult> ActionSaveRemoved = delegate { };

    /// <summary>The folder standing in for iCloud (a test may point it elsewhere).</summary>
    public static string FolderPath
    {
        get { return folderPath ?? Path.Combine(Application.persistentDataPath, "iCloud"); }
        set { folderPath = value; }
    }

    static string folderPath;

    readonly Queue<Action> pending = new Queue<Action>();

    internal void Later(Action action) { pending.Enqueue(action); }

    void Update()
    {
        int n = pending.Count;
        for (int i = 0; i < n; i++) pending.Dequeue()();
    }

    internal static string PathOf(string name) { return Path.Combine(FolderPath, name); }

    public void SaveGame(byte[] data, string name)
    {
        GK_SaveResult result;
        try
        {
            Directory.CreateDirectory(FolderPath);
            File.WriteAllBytes(PathOf(name), data);
            result = new GK_SaveResult(new GK_SavedGame(name));
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            result = new GK_SaveResult(new Error(0, e.Message));
        }
        Later(() => ActionGameSaved(result));
    }

    public void FetchSavedGames()
    {
        List<GK_SavedGame> games = new List<GK_SavedGame>();
        if (Directory.Exists(FolderPath))
        {
            string[] files = Directory.GetFiles(FolderPath);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files) games.Add(new GK_SavedGame(Path.GetFileName(file)));
        }
        GK_FetchResult result = new GK_FetchResult(games);
        Later(() => ActionSavesFetched(result));
    }

    public void DeleteSavedGame(string name)
    {
        GK_SaveRemoveResult result;
        if (File.Exists(PathOf(name)))
        {
            File.Delete(PathOf(name));
            result = new GK_SaveRemoveResult(name);
        }
        else
        {
            result = new GK_SaveRemoveResult(name, new Error(0, "No saved game named " + name));
        }
        Later(() => ActionSaveRemoved(result));
    }
}

public class GK_SavedGame
{
    public event Action<GK_SaveDataLoaded> ActionDataLoaded = delegate { };

    public GK_SavedGame(string name)
    {
        Name = name;
        ModificationDate = File.GetLastWriteTime(ISN_GameSaves.PathOf(name));
    }

    public string Name { get; private set; }
    public DateTime ModificationDate { get; private set; }
    public byte[] Data { get; private set; }
    public bool IsDataLoaded { get { return Data != null; } }

    public void LoadData()
    {
        GK_SaveDataLoaded result;
        try
        {
            Data = File.ReadAllBytes(ISN_GameSaves.PathOf(Name));
            result = new GK_SaveDataLoaded(this);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            result = new GK_SaveDataLoaded(new Error(0, e.Message));
        }
        ISN_GameSaves.Instance.Later(() => ActionDataLoaded(result));
    }
}

public class GK_SaveResult : Result
{
    public GK_SaveResult(GK_SavedGame save) { SavedGame = save; }
    public GK_SaveResult(Error error) : base(error) { }

    public GK_SavedGame SavedGame { get; private set; }
}

public class GK_FetchResult : Result
{
    public GK_FetchResult(List<GK_SavedGame> saves) { SavedGames = saves; }

    public List<GK_SavedGame> SavedGames { get; private set; }
}

public class GK_SaveRemoveResult : Result
{
    public GK_SaveRemoveResult(string name) { SaveName = name; }
    public GK_SaveRemoveResult(string name, Error error) : base(error) { SaveName = name; }

    public string SaveName { get; private set; }
}

public class GK_SaveDataLoaded : Result
{
    public GK_SaveDataLoaded(GK_SavedGame save) { SavedGame = save; }
    public GK_SaveDataLoaded(Error error) : base(error) { }

    public GK_SavedGame SavedGame { get; private set; }
}
