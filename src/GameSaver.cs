using System;
using System.Collections.Generic;

/// <summary>
/// The save files: lists, creates, deletes, writes and loads them (autosave included).
/// </summary>
public class GameSaver
{
	/// <summary>
	/// One save as the save windows list it.
	/// </summary>
	[Serializable]
	public class SaveEntry
	{
		public enum CloudState
		{
			CloudOny
		}

		public string FileName { get; set; }

		/// <summary>
		/// The save time as shown in the list.
		/// </summary>
		public string Time { get; set; }

		public DateTime SaveTime { get; set; }

		public string ScenarioName { get; set; }

		public string PlayerCountryName { get; set; }

		public string ScenarioDate { get; set; }

		public bool IsNgoEnabled { get; set; }

		public CloudState CloudStoreState { get; set; }

		/// <summary>
		/// Fills the entry from the game now running.
		/// </summary>
		public void FillWithCurrent()
		{
			throw new NotImplementedException();
		}
	}

	private readonly Timer timer;

	private readonly string dataPath;

	private readonly string autosaveFileName;

	public GameSaver(Timer timer, string dataPath, string autosaveFileName)
	{
		this.timer = timer;
		this.dataPath = dataPath;
		this.autosaveFileName = autosaveFileName;
	}

	public List<SaveEntry> Entries { get; private set; } = new List<SaveEntry>();

	public string AutosaveFileName { get { return autosaveFileName; } }

	public string PreviousAutosaveFileName
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// Resets the game state for a new game, or for a game about to be loaded.
	/// </summary>
	public void NewGame(bool loading = false)
	{
		GlobalManager manager = GlobalManager.Instance;
		timer.StartNew();
		// The players first: the managers after them build on the countries' players.
		manager.Countries.StartNewSpecial(loading);
		manager.relations.StartNew();
		manager.blocks.StartNew();
		manager.war.StartNew();
		for (int i = 0; i < manager.terrorism.Count; i++)
		{
			manager.terrorism[i].StartNew();
		}
		manager.resolutionsManager.StartNew();
		manager.programs.StartNew();
		manager.events.StartNew();
		manager.tasks.StartNew();
		if (manager.tutorials != null)
		{
			manager.tutorials.StartNew();
		}
		manager.RankingManager.StartNewManager(true);
		manager.FundingManager.OnStart();
	}

	public void LoadGameAfterSceneChange(SaveEntry saveToLoad)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Starts loading the save (through the scene change).
	/// </summary>
	public void LoadedSavedGame(SaveEntry saveToLoad)
	{
		throw new NotImplementedException();
	}

	public SaveEntry CreateNewSaveFile(string fileName)
	{
		throw new NotImplementedException();
	}

	public bool IsSaveExist(string fileName)
	{
		throw new NotImplementedException();
	}

	public void DeleteSaveFile(string fileName)
	{
		throw new NotImplementedException();
	}

	public void RefreshSaves()
	{
		throw new NotImplementedException();
	}

	public void SortSaveEntries(List<SaveEntry> entries)
	{
		throw new NotImplementedException();
	}

	public string GetSavePath(string fileName)
	{
		throw new NotImplementedException();
	}

	public void InstantAutoSaveGame()
	{
		throw new NotImplementedException();
	}
}
