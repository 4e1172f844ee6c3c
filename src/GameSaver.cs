using System;
using System.Collections.Generic;
using System.IO;
using DLC;
using DLC.NGO;

/// <summary>
/// The save files: lists, creates, deletes, writes and loads them (autosave included).
/// </summary>
public class GameSaver : ITick
{
	/// <summary>
	/// One save as the save windows list it.
	/// </summary>
	[Serializable]
	public class SaveEntry
	{
		public enum CloudState
		{
			Local,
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
			GlobalManager manager = GlobalManager.Instance;
			ScenarioName = LanguageManager.Instance.GetValue(manager.Scenario.scenarioNameKey);
			PlayerCountryName = manager.Player.Country.interialName;
			ScenarioDate = manager.timer.CurrentDateString;
			IsNgoEnabled = DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO);
			SaveTime = DateTime.Now;
			Time = string.Format("{0} {1}", SaveTime.ToLongTimeString(), SaveTime.ToShortDateString());
		}

		/// <summary>
		/// The entry's part of a save file, written before the game itself, so the list is read
		/// without loading the game.
		/// </summary>
		internal void SaveObject(BinaryWriter writer)
		{
			writer.Write(ScenarioName);
			writer.Write(PlayerCountryName);
			writer.Write(ScenarioDate);
			writer.Write(IsNgoEnabled);
			writer.Write(SaveTime.ToBinary());
		}

		internal void LoadObject(BinaryReader reader)
		{
			ScenarioName = reader.ReadString();
			PlayerCountryName = reader.ReadString();
			ScenarioDate = reader.ReadString();
			IsNgoEnabled = reader.ReadBoolean();
			SaveTime = DateTime.FromBinary(reader.ReadInt64());
			Time = string.Format("{0} {1}", SaveTime.ToLongTimeString(), SaveTime.ToShortDateString());
		}
	}

	/// <summary>
	/// Save files carry this extension in the saves folder; the entry's file name leaves it out.
	/// </summary>
	private const string SAVE_EXTENSION = ".sav";

	private const string SAVES_FOLDER = "Saves";

	private const string PREVIOUS_AUTOSAVE_SUFFIX = "_previous";

	private readonly Timer timer;

	private readonly string dataPath;

	private readonly string autosaveFileName;

	/// <summary>
	/// Days the game has run since the last autosave (or since it started or was loaded).
	/// </summary>
	private int daysFromAutosave;

	public GameSaver(Timer timer, string dataPath, string autosaveFileName)
	{
		this.timer = timer;
		this.dataPath = dataPath;
		this.autosaveFileName = autosaveFileName;
	}

	public List<SaveEntry> Entries { get; private set; } = new List<SaveEntry>();

	public string AutosaveFileName { get { return autosaveFileName; } }

	/// <summary>
	/// The autosave before the last one: an autosave moves the previous file here.
	/// </summary>
	public string PreviousAutosaveFileName
	{
		get { return autosaveFileName + PREVIOUS_AUTOSAVE_SUFFIX; }
	}

	/// <summary>
	/// Resets the game state for a new game, or for a game about to be loaded.
	/// </summary>
	public void NewGame(bool loading = false)
	{
		GlobalManager manager = GlobalManager.Instance;
		timer.StartNew();
		// The players of a game played before went with its scene: they leave the calendar and
		// the lists before the new players are made.
		List<GlobalPlayer> players = manager.Countries.Gplayers;
		for (int i = players.Count - 1; i >= 0; i--)
		{
			if (players[i] == null)
			{
				timer.ReleaseObjectToUpdate(players[i], TimerLoop.Type.DaylyCountryUpdate);
				players.RemoveAt(i);
			}
		}
		manager.Countries.TemoraryPlayers.RemoveAll(player => player == null);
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
		// The autosave counts the game's days.
		daysFromAutosave = 0;
		timer.AddObjectToUpdate(this, TimerLoop.Type.DailyUpdate);
	}

	/// <summary>
	/// Reads the save into the game just reset by NewGame(true): the calendar, the countries and
	/// their players (in the saved scenario), then each manager, in the order they were written.
	/// </summary>
	public void LoadGameAfterSceneChange(SaveEntry saveToLoad)
	{
		GlobalManager manager = GlobalManager.Instance;
		using (FileStream stream = File.OpenRead(GetSavePath(saveToLoad.FileName)))
		using (BinaryReader reader = new BinaryReader(stream))
		{
			SaveEntry header = new SaveEntry();
			header.LoadObject(reader);

			Timer.TimeState timeState = timer.LoadObject(reader);
			CountriesProvider countries = manager.Countries;
			countries.LoadObject(reader);
			manager.SetScenario(countries.SerializedCurrentScenarioID);
			manager.ChangeScenario();
			timer.LoadValues(timeState);
			countries.LoadValues(countries);
			countries.LoadPlayerValues();
			// The second pass of every player, now that all of them have their values.
			for (int i = 0; i < countries.Gplayers.Count; i++)
			{
				countries.Gplayers[i].LoadValuesNextPass();
			}
			manager.CurrentEnvironment.CurrentEnvironmentDamage = reader.ReadSingle();

			manager.relations.LoadObject(reader);
			manager.blocks.LoadValues(manager.blocks.LoadObject(reader));
			manager.TerrorismSaver.LoadObject(reader);
			manager.resolutionsManager.LoadValues(manager.resolutionsManager.LoadObject(reader));
			manager.war.LoadValues(manager.war.LoadObject(reader));
			manager.RankingManager.LoadValues(manager.RankingManager.LoadObject(reader));
			manager.tasks.LoadValues(manager.tasks.LoadObject(reader));
			manager.FundingManager.LoadValues(manager.FundingManager.LoadObject(reader));
			manager.events.LoadValues(manager.events.LoadObject(reader));
			manager.tutorials.LoadManageSaveState(manager.tutorials.LoadObject(reader));
			manager.notificationCenter.LoadValues(manager.notificationCenter.LoadObject(reader));
			if (reader.ReadBoolean())
			{
				Realpolitiks.Separatism.SeparatismManagerSaveState separatismState = new Realpolitiks.Separatism.SeparatismManagerSaveState();
				separatismState.LoadObject(reader);
				manager.Separatism.LoadValues(separatismState);
			}
			bool withNgo = reader.ReadBoolean();
			if (withNgo && DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO))
			{
				NgoManager.Instance.LoadValues(NgoManager.Instance.LoadObject(reader));
				NgoManager.Instance.FinishLoading();
			}
		}
		daysFromAutosave = 0;
	}

	/// <summary>
	/// Starts loading the save (through the scene change).
	/// </summary>
	public void LoadedSavedGame(SaveEntry saveToLoad)
	{
		LoadingManager.Instance.GoToGameSceneAndLoad(saveToLoad);
	}

	/// <summary>
	/// A new entry for a save of the running game under this name; null for an empty name. The
	/// file itself (and the entry's details) is written by LoadingManager.StarAutoSave.
	/// </summary>
	public SaveEntry CreateNewSaveFile(string fileName)
	{
		if (string.IsNullOrEmpty(fileName) || fileName.Trim().Length == 0)
		{
			return null;
		}
		SaveEntry save = new SaveEntry();
		save.FileName = fileName;
		return save;
	}

	public bool IsSaveExist(string fileName)
	{
		return File.Exists(GetSavePath(fileName));
	}

	public void DeleteSaveFile(string fileName)
	{
		string path = GetSavePath(fileName);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		Entries.RemoveAll(entry => entry.FileName == fileName);
	}

	/// <summary>
	/// Lists the save files of the saves folder from their entry part, newest first. A file whose
	/// entry part cannot be read is left out.
	/// </summary>
	public void RefreshSaves()
	{
		Entries.Clear();
		string folder = GetSavesFolder();
		if (!Directory.Exists(folder))
		{
			return;
		}
		string[] files = Directory.GetFiles(folder, "*" + SAVE_EXTENSION);
		for (int i = 0; i < files.Length; i++)
		{
			SaveEntry entry = new SaveEntry();
			entry.FileName = Path.GetFileNameWithoutExtension(files[i]);
			try
			{
				using (FileStream stream = File.OpenRead(files[i]))
				using (BinaryReader reader = new BinaryReader(stream))
				{
					entry.LoadObject(reader);
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				UnityEngine.Debug.LogError(string.Format("Save {0} not read: {1}", files[i], e.Message));
				continue;
			}
			Entries.Add(entry);
		}
		SortSaveEntries(Entries);
	}

	/// <summary>
	/// Newest first.
	/// </summary>
	public void SortSaveEntries(List<SaveEntry> entries)
	{
		entries.Sort((first, second) => second.SaveTime.CompareTo(first.SaveTime));
	}

	public string GetSavePath(string fileName)
	{
		return Path.Combine(GetSavesFolder(), fileName + SAVE_EXTENSION);
	}

	/// <summary>
	/// Saves the game at once into the autosave, keeping the autosave before it as the previous
	/// autosave.
	/// </summary>
	public void InstantAutoSaveGame()
	{
		string autosavePath = GetSavePath(AutosaveFileName);
		if (File.Exists(autosavePath))
		{
			File.Copy(autosavePath, GetSavePath(PreviousAutosaveFileName), true);
		}
		SaveEntry save = new SaveEntry();
		save.FileName = AutosaveFileName;
		SaveGame(save);
		daysFromAutosave = 0;
	}

	/// <summary>
	/// Writes the running game into the entry's file: the entry part (filled from the game now),
	/// then the calendar, the countries, the environment and each manager.
	/// </summary>
	internal void SaveGame(SaveEntry save)
	{
		GlobalManager manager = GlobalManager.Instance;
		save.FillWithCurrent();
		Directory.CreateDirectory(GetSavesFolder());
		using (FileStream stream = File.Create(GetSavePath(save.FileName)))
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			save.SaveObject(writer);
			timer.SaveObject(writer);
			manager.Countries.SaveObject(writer);
			writer.Write(manager.CurrentEnvironment.CurrentEnvironmentDamage);
			manager.relations.SaveObject(writer);
			manager.blocks.SaveObject(writer);
			manager.TerrorismSaver.SaveObject(writer);
			manager.resolutionsManager.SaveObject(writer);
			manager.war.SaveObject(writer);
			manager.RankingManager.SaveObject(writer);
			manager.tasks.SaveObject(writer);
			manager.FundingManager.SaveObject(writer);
			manager.events.SaveObject(writer);
			manager.tutorials.SaveObject(writer);
			manager.notificationCenter.SaveObject(writer);
			// Separatism is optional per scenario.
			writer.Write(manager.Separatism != null);
			if (manager.Separatism != null)
			{
				manager.Separatism.GetManagerSaveState().SaveObject(writer);
			}
			bool withNgo = DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO);
			writer.Write(withNgo);
			if (withNgo)
			{
				NgoManager.Instance.SaveObject(writer);
			}
		}
	}

	private string GetSavesFolder()
	{
		return Path.Combine(dataPath, SAVES_FOLDER);
	}

	/// <summary>
	/// One day of the running game: the autosave is written when the chosen interval has passed.
	/// </summary>
	public void Tick()
	{
		AutosaveSettings settings = GlobalManager.Instance.CurrentAutosaveSettings;
		daysFromAutosave++;
		if (settings == null || settings.intervalInDays <= 0 || daysFromAutosave < settings.intervalInDays)
		{
			return;
		}
		daysFromAutosave = 0;
		string autosavePath = GetSavePath(AutosaveFileName);
		if (File.Exists(autosavePath))
		{
			File.Copy(autosavePath, GetSavePath(PreviousAutosaveFileName), true);
		}
		SaveEntry save = new SaveEntry();
		save.FileName = AutosaveFileName;
		LoadingManager.Instance.StarAutoSave(save);
	}
}
