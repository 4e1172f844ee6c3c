/*
 * Keeps the game's countries and the players that control them: scenario countries are set up into
 * a dictionary keyed by id, and one GlobalPlayer object is created per country, plus players
 * created later by liberating provinces and a separate list of temporary players. Player IDs come
 * from running counters that are saved and restored with the rest of the state, so new players
 * never reuse an ID. A ranking list sorted by score is rebuilt when asked and drives extra project
 * slots per rank. Per timer tick the score multiplier is refreshed along the game timeline. Three
 * save paths exist (a BinaryWriter stream, SerializationInfo keys and a GiveProvinceOperation
 * replay list); LoadValues then merges a deserialized copy into the live one.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;
using Random = UnityEngine.Random;

[Serializable]
public class CountriesProvider : iSaver, ITick, ISerializable
{
	#region Inspector Seting

	/// <summary>
	/// Timer loop this provider registers itself on in StartNewSpecial; Clear also uses it to
	/// release each player from the timer.
	/// </summary>
	private static TimerLoop.Type timerLoopType = TimerLoop.Type.DaylyCountryUpdate;

	[SerializeField]
	private float scoreTimelineMultiplierDebug = 0;

	#endregion

	[NonSerialized]
	private List<GlobalPlayer> playersByScore;
	
	/// <summary>
	/// Next ID handed to a regular player; it is incremented after each assignment, so IDs follow
	/// creation order, e.g. three scenario countries get 0, 1 and 2 and the first liberated country
	/// gets 3.
	/// </summary>
	private int countryIdMagicNr = 0;
	/// <summary>
	/// Separate counter for temporary players, so their IDs start at 0 too and overlap the regular
	/// ones; look them up only through GetTemoraryPlayerFromId.
	/// </summary>
	private int temporaryCountryIdMagicNr = 0;
	
	private const string HUMAN_PLAYER = "HUMAN_PLAYER";
	private const string SCENARIO_ID = "SCENARIO_ID";

	private const string PLAYERS_COUNT = "PLAYERS_COUNT";
	/// <summary>
	/// Formatted with the player's index in Gplayers, giving one key per saved player definition.
	/// </summary>
	private const string PLAYER_INFO = "PLAYER_INFO_{0}";
	private const string MAGIC_NUMBER = "MAGIC_NUMBER";
	
	private const string TEMP_PLAYERS_COUNT = "TEMP_PLAYERS_COUNT";
	/// <summary>
	/// Same pattern as PLAYER_INFO but with no separator before the index; the save and load sides
	/// both use this constant, so the keys still match.
	/// </summary>
	private const string TEMP__PLAYER_INFO = "TEMP__PLAYER_INFO{0}";
	private const string TEMP_MAGIC_NUMBER = "TEMP_MAGIC_NUMBER";
	
	private const string GIVE_PROVINCE_OP_NR = "GIVE_PROVINCE_OP_NR";
	private const string GIVE_PROVINCE_OP = "GIVE_PROVINCE_OP{0}";

	private const string NORTH_BORDER_LEVEL = "NORTH_BORDER_LEVEL";

	[NonSerialized]
	private Dictionary<string, Country> countries = new Dictionary<string, Country>();
	[NonSerialized]
	private List<GlobalPlayer> gplayers = new List<GlobalPlayer>();

	private List<GlobalPlayer> temoraryPlayers = new List<GlobalPlayer>();

	[NonSerialized]
	private List<GiveProvinceOperation> savedGiveProvinceOperations = new List<GiveProvinceOperation>();

	[NonSerialized]
	private List<GlobalPlayerDefinition> deserializedPlayerDefinitions = new List<GlobalPlayerDefinition>();

	[NonSerialized]
	private List<GlobalPlayerDefinition> deserializedTempPlayerDefinitions = new List<GlobalPlayerDefinition>();

	public Dictionary<string, Country> Countries
	{
		get { return countries; }
	}


	public List<GlobalPlayer> Gplayers
	{
		get { return gplayers; }
	}

	public List<GlobalPlayer> TemoraryPlayers
	{
		get { return temoraryPlayers; }
	}

	public float ScoreTimelineMultiplier
	{
		get { return scoreTimelineMultiplierDebug; }
		set { scoreTimelineMultiplierDebug = value; }
	}

	public List<GiveProvinceOperation> SavedGiveProvinceOperations
	{
		get { return savedGiveProvinceOperations; }
	}

	public bool RecalculateScoreRank { get; set; }

	public bool ScoreCalculationDone { get; private set; }
	
	public float EndgameTime { get; private set; }

	[field: NonSerialized]
	public event Action<GlobalPlayer> OnNewPlayerCreated;
	[field: NonSerialized]
	public event Action<GlobalPlayer> OnPlayerRemoved;
	[field: NonSerialized]
	public event Action<PlayerProvince> OnNewProvinceUnlocked;

	private bool DisableScoreRank { get; set; }

	public List<GlobalPlayer> PlayersByScore
	{
		get { return playersByScore; }
		private set { playersByScore = value; }
	}
	
	public List<GlobalPlayerDefinition> DeserializedPlayerDefinitions
	{
		get { return deserializedPlayerDefinitions; }
		private set { deserializedPlayerDefinitions = value; }
	}
	
	public List<GlobalPlayerDefinition> DeserializedTempPlayerDefinitions
	{
		get { return deserializedTempPlayerDefinitions; }
		set { deserializedTempPlayerDefinitions = value; }
	}

	public int SerializedHummanPlayerID { get; private set; }

	public string SerializedCurrentScenarioID { get; private set; }

	public event Action OnScoreListRecalculate;

	public void NotifyOnNewProvinceUnlocked(PlayerProvince province)
	{
		if(OnNewProvinceUnlocked != null)
		{
			OnNewProvinceUnlocked(province);
		}
	}

	/// <summary>
	/// Without a GlobalManager the constructor stops at once, leaving the dictionary empty and
	/// EndgameTime at 0; the first score tick then works out the end day. Otherwise countries are
	/// built and every starting block checks its setup.
	/// </summary>
	public CountriesProvider()
	{
		if(GlobalManager.Instance == null)
		{
			return;
		}

		CreateCountries();
		EndgameTime = -1;

		for(int i = 0; i < GlobalManager.Instance.Scenario.startingBlocks.Count; i++)
		{
			GlobalManager.Instance.Scenario.startingBlocks[i].CheckIfIsSetupCorect();
		}
	}

	#region Saving/Loading
	
	/// <summary>
	/// Reads the keys written by GetObjectData. The lists are already created by their field
	/// initializers, which run before this body, so Clear and Add work here. Player definitions are
	/// only stored; they become players later, in LoadValues.
	/// </summary>
	public CountriesProvider(SerializationInfo info, StreamingContext context)
	{
		SerializedHummanPlayerID = info.GetInt32(CountriesProvider.HUMAN_PLAYER);
		
		SerializedCurrentScenarioID = info.GetString(CountriesProvider.SCENARIO_ID);
		
		countryIdMagicNr = info.GetInt32(CountriesProvider.MAGIC_NUMBER);
		int gplayerCount = info.GetInt32(CountriesProvider.PLAYERS_COUNT);

		DeserializedPlayerDefinitions.Clear();
		for(int i = 0; i < gplayerCount; i++)
		{
			// Keys are rebuilt by index from 0 to the saved count, so the count must match the
			// number of entries written.
			GlobalPlayerDefinition newPlayerDefinition = (GlobalPlayerDefinition)info.GetValue(string.Format(CountriesProvider.PLAYER_INFO, i.ToString()), typeof(GlobalPlayerDefinition));
			DeserializedPlayerDefinitions.Add(newPlayerDefinition);
		}
		
		temporaryCountryIdMagicNr = info.GetInt32(CountriesProvider.TEMP_MAGIC_NUMBER);
		int tempPlayerCount = info.GetInt32(CountriesProvider.TEMP_PLAYERS_COUNT);
		
		DeserializedTempPlayerDefinitions.Clear();
		for(int i = 0; i < tempPlayerCount; i++)
		{
			GlobalPlayerDefinition newPlayerDefinition = (GlobalPlayerDefinition)info.GetValue(string.Format(CountriesProvider.TEMP__PLAYER_INFO, i.ToString()), typeof(GlobalPlayerDefinition));
			DeserializedTempPlayerDefinitions.Add(newPlayerDefinition);
		}

		int giveProvinceOperationsCount = info.GetInt32(CountriesProvider.GIVE_PROVINCE_OP_NR);
		for(int i = 0; i < giveProvinceOperationsCount; i++)
		{
			GiveProvinceOperation giveOperation = (GiveProvinceOperation)info.GetValue(string.Format(CountriesProvider.GIVE_PROVINCE_OP, i.ToString()), typeof(GiveProvinceOperation));
			SavedGiveProvinceOperations.Add(giveOperation);
		}

		NorthBorderLevelToUse = info.GetInt32(CountriesProvider.NORTH_BORDER_LEVEL);
	}
	
	#endregion

	public void StartNew()
	{
	}

	/// <summary>
	/// Order matters: the ID counter is reset before CreatePlayers numbers the players from 0.
	/// DisableScoreRank makes the first rank pass in Tick report ScoreCalculationDone as false;
	/// Tick clears the flag after that pass.
	/// </summary>
	public void StartNewSpecial(bool loading)
	{
		countryIdMagicNr = 0;
		CreatePlayers(loading);
		GlobalManager.Instance.timer.AddObjectToUpdate(this, CountriesProvider.timerLoopType);
		DisableScoreRank = true;
		RecalculateScoreRank = true;
		GlobalManager.Instance.economy.UpdateTopEconomyList(true);
		GlobalManager.Instance.war.UpdateTopMilitaryList(true);
	}

	/// <summary>
	/// Each player is released from the timer and its GameObject destroyed before the list is
	/// emptied; null entries are skipped. Temporary players and PlayersByScore are left as they
	/// are; CreatePlayers resets the score list.
	/// </summary>
	public void Clear()
	{
		Timer timer = GlobalManager.Instance.timer;

		for(int i = 0; i < gplayers.Count; i++)
		{
			GlobalPlayer player = gplayers[i];
			if(player != null)
			{
				timer.ReleaseObjectToUpdate(player, CountriesProvider.timerLoopType);
				GameObject.DestroyImmediate(player.gameObject);
			}
			gplayers[i] = null;
		}

		gplayers.Clear();
		Countries.Clear();
		countryIdMagicNr = 0;
	}

	/// <summary>
	/// Rebuilds the scenario from scratch: Clear first, then CreateCountries refills the
	/// dictionary, so CreatePlayers can give out IDs from 0 again.
	/// </summary>
	public void ClearScenario(bool forceLoad = false)
	{
		Clear();
		CreateCountries();
		CreatePlayers(forceLoad);
		GlobalManager.Instance.economy.UpdateTopEconomyList(true);
		RecalculateScoreRank = true;
		GlobalManager.Instance.economy.UpdateTopEconomyList(true);
		GlobalManager.Instance.war.UpdateTopMilitaryList(true);
	}

	/// <summary>
	/// Each player refreshes its neighbours, then recalculates land info only for running wars it
	/// leads as attacker or defender, so a war is handled by its leaders; null war entries are
	/// skipped.
	/// </summary>
	public void UpdateNeighbours()
	{
		for(int i = 0; i < Gplayers.Count; i++)
		{
			Gplayers[i].UpdateNeighbours();
			for(int j = 0; j < Gplayers[i].RunningWars.Count; j++)
			{
				if(Gplayers[i].RunningWars[j] != null)
				{
					if(Gplayers[i].RunningWars[j].AttackersLider == Gplayers[i] || Gplayers[i].RunningWars[j].DefendersLider == Gplayers[i])
					{
						Gplayers[i].RunningWars[j].RecalculateLandInfo();
					}
				}
			}
		}
	}

	/// <summary>
	/// Ids already in the dictionary are skipped, so a duplicate id in the scenario keeps its first
	/// country and calling this again adds only what is missing.
	/// </summary>
	private void CreateCountries()
	{
		for(int i = 0; i < GlobalManager.Instance.Scenario.countries.Count; i++)
		{
			if(!Countries.ContainsKey(GlobalManager.Instance.Scenario.countries[i].id))
			{
				GlobalManager.Instance.Scenario.countries[i].CheckIfIsSetupCorect();
				GlobalManager.Instance.Scenario.countries[i].Setup(GlobalManager.Instance.WorldData);
				Countries.Add(GlobalManager.Instance.Scenario.countries[i].id, GlobalManager.Instance.Scenario.countries[i]);
			}
		}
	}

	/// <summary>
	/// Runs on the timer loop; the multiplier is refreshed every tick, but ranks are rebuilt only
	/// when RecalculateScoreRank was raised, after which both flags are lowered.
	/// </summary>
	public void Tick()
	{
		CalculateTimelineScoreMultiplier();
		if(RecalculateScoreRank)
		{
			CalculateScoreRank();
			RecalculateScoreRank = false;
			DisableScoreRank = false;
		}
	}

	void NotifyPlayerRemoved(GlobalPlayer player)
	{
		if(OnPlayerRemoved != null)
		{
			OnPlayerRemoved(player);
		}
	}

	void NotifyNewPlayerCreated(GlobalPlayer player)
	{
		if(OnNewPlayerCreated != null)
		{
			OnNewPlayerCreated(player);
		}
	}

	/// <summary>
	/// The additional task manager's end time takes precedence; without one, the scenario's end
	/// settings work out the end day.
	/// </summary>
	private void CalculateEndDay()
	{		
		GlobalManager manager = GlobalManager.Instance;
		Scenario scenario = manager.Scenario;
		EndGameSettings endSettings = scenario.GameEndSettings;
		CountryTaskManager additonalTaskManager = manager.tasks.AdditionalTasksManager;
		
		if(additonalTaskManager == null)
		{
			endSettings.CalculateEndTime();
			EndgameTime = endSettings.DayWhenEnd;
		}
		else
		{
			EndgameTime = additonalTaskManager.TimeWhenEnd;
		}
	}

	/// <summary>
	/// Works in passes, and each pass runs over every player before the next starts, so a later
	/// pass can rely on all players having finished the earlier one: set up values, OnStart,
	/// neighbours, late start and economy, core provinces, then empty provinces are filled.
	/// </summary>
	private void CreatePlayers(bool loading)
	{
		CalculateTimelineScoreMultiplier();
		GlobalManager manager = GlobalManager.Instance;
		Scenario scenario = manager.Scenario;
		List<Country> countriesProvider = scenario.countries;
		string humanCountryId;
		// The human country is the first entry of the current countries list, or the first
		// scenario country when that list is empty; an empty scenario country list would make the
		// fallback index fail.
		List<string> deffinitionCountryList = scenario.GetCurrentCountriesList();
		if(deffinitionCountryList.Count > 0)
		{
			humanCountryId = deffinitionCountryList[0];
		}
		else
		{
			humanCountryId = countriesProvider[0].id;
		}
		ResetPlayersByScore();
		for(int i = 0; i < countriesProvider.Count; i++)
		{
			Country country = countriesProvider[i];

			GlobalPlayer player = GameObject.Instantiate(GlobalManager.Instance.gPlayerPrefab);
			if(country.id == humanCountryId)
			{
				manager.SetMainPlayer(player);
			}
			country.originalFlagTex = country.flagTex;
			player.Country = country;
			country.Owner = player;

			player.ID = countryIdMagicNr;

			gplayers.Add(player);
			PlayersByScore.Add(player);
			countryIdMagicNr++;
			player.name = "Player_" + country.interialName;
			// A country that overrides the points settings gets its own starting money and action
			// points; otherwise the scenario-wide values are used.
			if(country.overwritePointsSettings)
			{
				player.Economy.Money.SetStartValue(country.startingMoney);
				player.ActionPoints.SetStartValue(country.startingActionPoints);
			}
			else
			{
				player.Economy.Money.SetStartValue(scenario.startingMoney);
				player.ActionPoints.SetStartValue(scenario.startingActionPoints);
			}
			player.Economy.Unemployment.ParameterValue = country.unemployedRate;
			player.Economy.SetIndustryLevel(country.startingIndustryProfile, true);
			player.Economy.TaxRate.SetStartValue(country.taxingRate);
			player.Economy.Debt.SetStartValue(country.startingDebt);
			player.Economy.Unemployment.SetStartValue(country.unemployedRate);
			player.EconomyControl.SetStartValue(country.economyControl);
			player.Control.SetStartValue(country.control);
			player.Militarism.SetStartValue(country.militarism);
			player.StartNew();
		}

		for(int i = 0; i < Gplayers.Count; i++)
		{
			GlobalPlayer gp = Gplayers[i];
			gp.OnStart(true);
		}
		
		UpdateNeighbours();
		
		manager.economy.GetWorldEconomySimulationState();
		for(int i = 0; i < Gplayers.Count; i++)
		{
			GlobalPlayer player = Gplayers[i];
			player.OnStartLate();
			// On load, default projects and starting army units are skipped; the other per-player
			// steps run in both cases.
			if(!loading)
			{
				player.ImplementDefaultProjects();
				player.Army.AddStartingUnits(player.Country.army);
			}
			player.InitializeNuclearPotential();
			player.Economy.NaturalResources.UpdateResources();
			player.Economy.CalculateGrow();
		}

		for(int i = 0; i < Gplayers.Count; i++)
		{
			GlobalPlayer player = Gplayers[i];
			player.Country.UpdateCoreProvincesInfo();
		}

		manager.WorldData.FillEmptyProvinces();
	}



	/// <summary>
	/// Works out the end day whenever EndgameTime is not positive, including the -1 set by the
	/// constructor. Elapsed time is divided as a float by the end time and fed to the scenario
	/// curve, e.g. current time 50 and end time 200 evaluate the curve at 0.25. An end time of 0
	/// gives a multiplier of 1 instead of dividing.
	/// </summary>
	public void CalculateTimelineScoreMultiplier()
	{
		GlobalManager manager = GlobalManager.Instance;
		if(EndgameTime <= 0)
		{
			CalculateEndDay();
		}

		if (EndgameTime != 0)
		{
			int currentTime = manager.timer.GetCurentTime();
			float curentGameTime = currentTime / EndgameTime;
			ScoreTimelineMultiplier = manager.Scenario.ScoreTimelineMultiplier.Evaluate(curentGameTime);
		}
		else
		{
			ScoreTimelineMultiplier = 1;
		}
	}

	////////////save and load///////////////
	public void SaveState(BinaryWriter bw)
	{
		bw.Write(countryIdMagicNr);
		bw.Write(GlobalManager.Instance.Player.ID);
		bw.Write(gplayers.Count);
		for(int i = 0; i < gplayers.Count; i++)
		{
			bw.Write(gplayers[i].ID);
			bw.Write(gplayers[i].Country.id);
			gplayers[i].SaveState(bw);
		}
	}

	/// <summary>
	/// Mirrors SaveState. Players are rebuilt from the prefab, the one whose ID matches the saved
	/// human ID becomes the main player, and only after all are read do OnStart and then
	/// OnStartLate run over the whole list.
	/// </summary>
	public void LoadState(BinaryReader br)
	{
		countryIdMagicNr = br.ReadInt32();
		int humanPlayerId = br.ReadInt32();
		ResetPlayersByScore();
		int listCount = br.ReadInt32();
		for(int i = 0; i < listCount; i++)
		{
			GlobalPlayer player = GameObject.Instantiate(GlobalManager.Instance.gPlayerPrefab);
			player.ID = br.ReadInt32();

			if(player.ID == humanPlayerId)
			{
				GlobalManager.Instance.SetMainPlayer(player);
			}

			string countryId = br.ReadString();
			Country country = GlobalManager.Instance.Countries.GetCountry(countryId);
			player.Country = country;
			
			player.LoadState(br);
			gplayers.Add(player);
			PlayersByScore.Add(player);
		}

		for(int i = 0; i < gplayers.Count; i++)
		{
			gplayers[i].OnStart(true);
		}

		for(int i = 0; i < gplayers.Count; i++)
		{
			gplayers[i].OnStartLate();
		}
	}


	/// <summary>
	/// Creates new global player.
	/// </summary>
	/// <returns>The new country.</returns>
	/// <param name="province">destination province</param>
	/// <param name="oldOwner">Player the province is taken from, must be not null</param>
	/// <param name="liberator">Player who liberated the province</param>
	/// <param name="defaultSettings">Optional country settings for the new player</param>
	/// <param name="modifyWarmonger">If set to <c>true</c> modify warmonger.</param>
	/// <param name="setRelationToLiberator">If set to <c>true</c> set relation of the new country to the liberator.</param>
	/// <param name="setRelationToOldOwner">If set to <c>true</c> set relation of the new country to the old owner.</param>
	/// <param name="addCoreToOldOwner">If set to <c>true</c> add core to old owner.</param>
	public GlobalPlayer CreateNewCountry(PlayerProvince province, GlobalPlayer oldOwner, GlobalPlayer liberator, Country defaultSettings, bool modifyWarmonger, bool setRelationToLiberator, bool setRelationToOldOwner, bool addCoreToOldOwner)
	{
		// Returns null for a missing province or old owner. When modifyWarmonger or
		// setRelationToLiberator is true, liberator is dereferenced and must not be null.
		if(province == null || oldOwner == null)
		{
			return null;
		}

		GlobalPlayer fakeOldPlayer = oldOwner;
		int prefixId = -1;

		// The first call is not localized and, for a province whose id is also a scenario country
		// id, picks a random prefix index returned through prefixId; the second call below passes
		// that index back so the localized name uses the same prefix.
		string newCountryName = GetNewCountryName(province.Prov.id, false, prefixId, out prefixId);

		// The province id serves as both the source province and the new country's id.
		GlobalPlayer newPlayer = AddNewGlobalPlayer(province.Prov.id, province.Prov.id, prefixId);

		if(fakeOldPlayer != null)
		{
            fakeOldPlayer.GiveProvinceToOtherPlayer(newPlayer, province, true, false, false, true);
		}

		newPlayer.CapialProvince = province.InstanceOnMap;

		if(defaultSettings == null)
		{
			newPlayer.SetupNewPlayer(liberator);
		}
		else
		{
			newPlayer.SetupNewPlayer(defaultSettings);
		}

		// Passing the saved prefix makes GetNewCountryName use it rather than roll again; that
		// call sets prefixId back to -1, which is not used afterwards.
		newPlayer.Country.Setup(province, liberator, GetNewCountryName(province.Prov.id, true, prefixId, out prefixId));

		if(modifyWarmonger)
		{
			liberator.BadBoy.ParameterValue += GlobalManager.Instance.relations.WarmongerForProvinceLiberation;
		}

		if(addCoreToOldOwner && fakeOldPlayer != null)
		{
			fakeOldPlayer.Country.AddCoreProvince(province, fakeOldPlayer);
		}

		RelationManager relationManager = GlobalManager.Instance.relations;
		// The flag is stored on the player even when false.
		newPlayer.WasRelationSetToLiberator = setRelationToLiberator;
		if(setRelationToLiberator)
		{
			RelationMod newRelation = relationManager.GetRelationClass(liberator.ID, newPlayer.ID);
			newRelation.ToCountryLiberator = relationManager.toCountryWhoLiberate;
			relationManager.UpdateRelatioBetweenCountries(newRelation, newPlayer, liberator, false);
			liberator.Country.RemoveCoreFromProvince(province, newPlayer);
		}
		
		if(setRelationToOldOwner && fakeOldPlayer != null)
		{
			
			RelationMod newRelation = relationManager.GetRelationClass(fakeOldPlayer.ID, newPlayer.ID);
			
			newRelation.ToLiberatedCountryOldOwner = relationManager.toCountryFromWitchWasLiberated;
			
			relationManager.UpdateRelatioBetweenCountries(newRelation, newPlayer, fakeOldPlayer, false);
			newPlayer.PlayerOldOwner = fakeOldPlayer;
		}
		
		relationManager.UpdateRelationsAfterChangeCulture(newPlayer);
		
		newPlayer.PlayerLiberator = liberator;
		// StartNew, OnStart and OnStartLate run only after the province, settings and relations
		// are in place.
		newPlayer.StartNew();
		newPlayer.OnStart(false);
		newPlayer.OnStartLate();
		// The other players get their trade entry with it, as every player gets its entries at the start.
		for(int i = 0; i < gplayers.Count; i++)
		{
			if(gplayers[i] != newPlayer)
			{
				gplayers[i].Economy.ExportEffiency.AddNewPlayerToRelations(newPlayer);
			}
		}
		UpdateNeighbours();
		GlobalManager.Instance.WorldData.MapContextView.DrawContext();

		GlobalManager.Instance.CurrentEnvironment.OnNewPlayer(newPlayer);

		// Both sides are updated, since a core province moved from the old owner to the new
		// player.
		relationManager.UpdateRelationsAfterChangeCoreProvince(oldOwner);
		relationManager.UpdateRelationsAfterChangeCoreProvince(newPlayer);
		NotifyNewPlayerCreated(newPlayer);
		return newPlayer;
	}

	/// <summary>
	/// Prefixed names are used only when the province id is also a scenario country id. A negative
	/// prefixId rolls an index in [0, prefix count) and returns it; a non-negative one is used as
	/// given and prefixIdOut stays -1. Localized names use the province's interialName, otherwise
	/// the raw id, e.g. prefix plus the province id.
	/// </summary>
	public string GetNewCountryName(string provSourceId, bool localize, int prefixId, out int prefixIdOut)
	{
		bool newCountryTypeHumanPlayer = GlobalManager.Instance.Scenario.GetCountry(provSourceId) != null;
		Province province = GlobalManager.Instance.WorldData.GetProvince(provSourceId);
		string countryName = null;
		int prefixToUse = 0;
		prefixIdOut = -1;
		if(newCountryTypeHumanPlayer)
		{
			if(prefixId < 0)
			{
				prefixToUse = Random.Range(0, GlobalManager.Instance.Data.newCoutryPrefixesKeys.Count);
				prefixIdOut = prefixToUse;
			}
			else
			{
				prefixToUse = prefixId;
			}
			string prefix = GlobalManager.Instance.Data.GetCountryNamePrefixAt(prefixToUse, localize);
			if(localize && province != null)
			{
				countryName = prefix + province.interialName;
			}
			else
			{
				countryName = prefix + provSourceId;
			}
		}
		else
		{
			if(localize && province != null)
			{
				countryName = province.interialName;
			}
			else
			{
				countryName = provSourceId;
			}
		}
		return countryName;
	}

	/// <summary>
	/// Takes the next ID from countryIdMagicNr and adds the player to both Gplayers and
	/// PlayersByScore and to the relations manager; its country is marked as newly created and
	/// keeps the prefix index so the name can be rebuilt.
	/// </summary>
	private GlobalPlayer AddNewGlobalPlayer(string sourceProvinceId, string countryName, int prefixId)
	{
		Country country = new Country();
		country.id = countryName;
		country.CountryType = Country.CountrySourceType.NewCreated;
		country.NewCountryPrefixIndex = prefixId;
		country.SourceProvinceId = sourceProvinceId;
		GlobalPlayer newPlayer = GameObject.Instantiate(GlobalManager.Instance.gPlayerPrefab);
		newPlayer.name = string.Format("Player_{0}", country.id);
		newPlayer.Country = country;
		newPlayer.ID = countryIdMagicNr;
		gplayers.Add(newPlayer);
		PlayersByScore.Add(newPlayer);
		countryIdMagicNr++;
		country.Owner = newPlayer;
		GlobalManager.Instance.relations.AddNewPlayer(newPlayer);

		return newPlayer;
	}

	/// <summary>
	/// Temporary players take IDs from their own counter and go only into TemoraryPlayers; they are
	/// not added to the score list or the relations manager.
	/// </summary>
	public GlobalPlayer AddNewTemporaryGlobalPlayer(string countryName)
	{
		Country country = new Country();
		country.id = countryName;
		GlobalPlayer newPlayer = GameObject.Instantiate(GlobalManager.Instance.gPlayerPrefab);
		newPlayer.name = string.Format("{0}(temp)", country.id);
		newPlayer.Country = country;
		newPlayer.ID = temporaryCountryIdMagicNr;
		newPlayer.SetPreviousPoliticSystem(newPlayer.PoliticSystem);
		TemoraryPlayers.Add(newPlayer);
		temporaryCountryIdMagicNr++;

		return newPlayer;
	}

	/// <summary>
	/// Used when restoring: the given ID is kept and countryIdMagicNr is not advanced, so the
	/// restored counter must already be past every saved ID. The country values are copied into a
	/// fresh Country tied to the new player.
	/// </summary>
	public GlobalPlayer AddNewGlobalPlayerWithId(int newPlayerId, Country country)
	{
		GlobalPlayer newPlayer = GameObject.Instantiate(GlobalManager.Instance.gPlayerPrefab);
		newPlayer.name = string.Format("{0}", country.id);
		Country newPlayerCountry = new Country();
		newPlayerCountry.LoadValues(country, newPlayer);
		newPlayer.Country = newPlayerCountry;
		newPlayer.ID = newPlayerId;
		gplayers.Add(newPlayer);
		PlayersByScore.Add(newPlayer);
		GlobalManager.Instance.relations.AddNewPlayer(newPlayer);

		return newPlayer;
	}

	/// <summary>
	/// Like AddNewTemporaryGlobalPlayer but keeps the saved ID and leaves the temporary counter as
	/// it is.
	/// </summary>
	public GlobalPlayer AddNewTemporaryGlobalPlayerWithId(int newTempPlayerId, string countryId)
	{
		Country country = new Country();
		country.id = countryId;
		GlobalPlayer newPlayer = GameObject.Instantiate(GlobalManager.Instance.gPlayerPrefab);
		newPlayer.name = string.Format("{0}(temp)", country.id);
		newPlayer.Country = country;
		newPlayer.ID = newTempPlayerId;
		TemoraryPlayers.Add(newPlayer);

		return newPlayer;
	}

	/// <summary>
	/// Does nothing for a player not in Gplayers. The player leaves both lists and listeners are
	/// told before its programs, nuclear potential, stock exchanges, resolutions and block
	/// membership are released and its GameObject destroyed. Losing the human player opens a popup
	/// whose OK returns to the menu scene.
	/// </summary>
	public void RemoveGlobalPlayer(GlobalPlayer globalPlayer)
	{
		GlobalManager manager = GlobalManager.Instance;
		if(gplayers.Contains(globalPlayer))
		{
			gplayers.Remove(globalPlayer);
			PlayersByScore.Remove(globalPlayer);
			NotifyPlayerRemoved(globalPlayer);
			globalPlayer.Programs.ReleaseManager();
			
			globalPlayer.NuclearPotential.DeactivateNuclearPotential = true;
			if(globalPlayer.Economy.StockExchange.IsStockExchangeOpen)
			{
				globalPlayer.Economy.StockExchange.CloseStockExchange(true);
			}
			
			globalPlayer.Economy.StockExchange.RemoveFromAllStockExchange();
			manager.resolutionsManager.OnPlayerDestroy(globalPlayer);
			manager.blocks.LeavePlayerFromBlock(globalPlayer, globalPlayer.MemberOfBlock, false);
			globalPlayer.Die();
			GlobalPlayer.DestroyObject(globalPlayer.gameObject);
			manager.WorldData.MapContextView.DrawContext();
			if(globalPlayer == manager.Player)
			{
				LanguageManager language = LanguageManager.Instance;
				UnityUiRoot.Instance.PopupWindow.ShowOkPopup(AcceptGameEnd, language.GetValue("GAME_END_MESSAGE"), language.GetValue("GAME_END_DESCRIPTION"), UiPopupSetupManager.PopupType.empty);
			}
			GlobalManager.Instance.economy.UpdateTopEconomyList(true);
		}
	}

	void AcceptGameEnd()
	{
		LoadingManager.Instance.GoToMenuScene();
	}

	public void RemoveTemporaryGlobalPlayer(GlobalPlayer globalPlayer)
	{
		if(temoraryPlayers.Contains(globalPlayer))
		{
			temoraryPlayers.Remove(globalPlayer);
			PlayersByScore.Remove(globalPlayer);
			globalPlayer.Die();
			GlobalPlayer.DestroyObject(globalPlayer.gameObject);
		}
	}

	/// <summary>
	/// Returns the first match in Gplayers order, or null.
	/// </summary>
	public PlayerProvince GetPlayerProvinceFromName(string internalName)
	{
		for(int i = 0; i < gplayers.Count; i++)
		{
			PlayerProvince l = gplayers[i].GetProvince(internalName);
			if(l != null)
			{
				return l;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when the id is not a key.
	/// </summary>
	public Country GetCountry(string id)
	{
		Country country = null;
		Countries.TryGetValue(id, out country);
		return country;
	}

	/// <summary>
	/// Moves the country to the new key only when the old id exists and the new id is free;
	/// otherwise nothing changes and false is returned. The country's own id field is not changed
	/// here.
	/// </summary>
	public bool CountryIdHasChanged(string oldId, string newId)
	{
		Country country = GetCountry(oldId);
		if(country != null && GetCountry(newId) == null)
		{
			Countries.Remove(oldId);
			Countries.Add(newId, country);
			return true;
		}
		return false;
	}

	public GlobalPlayer GetPlayerFromCountryId(string id)
	{
		for(int j = 0; j < gplayers.Count; j++)
		{

			if(gplayers[j].Country.id == id)
			{
				return gplayers[j];
			}
		}
		return null;
	}

	public GlobalPlayer GetPlayerFromId(int id)
	{
		return gplayers.Find(gp => gp.ID == id);
	}

	public GlobalPlayer GetTemoraryPlayerFromId(int id)
	{
		return temoraryPlayers.Find(gp => gp.ID == id);
	}
	
	/// <summary>
	/// Dictionary enumeration order is not defined, so if more than one country reports the
	/// province, which one is returned is not fixed.
	/// </summary>
	public Country CountryFromProvinceId(string provinceId)
	{
		foreach(KeyValuePair<string, Country> country in Countries)
		{
			if(country.Value.ProvinceInCountry(provinceId))
			{
				return country.Value;
			}
		}
		return null;
	}

	public PlayerProvince GetPlayerProvinceById(string provinceID)
	{
		for(int i = 0; i < Gplayers.Count; i++)
		{
			PlayerProvince prov =  Gplayers[i].Provinces.Find(currentProvince => currentProvince.Prov.id == (provinceID));
			if(prov != null)
			{
				return prov;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the player that owns the province with the given id, or null.
	/// </summary>
	public GlobalPlayer GetPlayerProvinceId(string id)
	{
		for(int i = 0; i < gplayers.Count; i++)
		{
			if(gplayers[i].Provinces.Find(prov => prov.Prov.id == id) != null)
			{
				return gplayers[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Ranks only, with no slot bonuses, listener call or ScoreCalculationDone change.
	/// </summary>
	public void SimpleSortScoreRank()
	{
		PlayersByScore.Sort(SortPlayersByScore);
		for(int i = 0; i < PlayersByScore.Count; i++)
		{
			PlayersByScore[i].CurrentScoreRank = i + 1;
		}
	}

	public void CalculateScoreRank()
	{
		// Ranks start at 1. For each player the first slot entry, in list order, whose
		// ScoreRankHigherOrEqual is at least the rank gives the bonus; e.g. entries (3, 2 slots)
		// then (10, 1 slot) give rank 2 two slots, rank 5 one and rank 11 none.
		PlayersByScore.Sort(SortPlayersByScore);
		List<NationalProjectsList.ScoreRankSlots> scoreRanks = GlobalManager.Instance.Scenario.projectsAsset.NationalProjects.ScoreForRank;
		bool hasSlots = scoreRanks.Count > 0;

		for(int i = 0; i < PlayersByScore.Count; i++)
		{
			GlobalPlayer currentPlayer = PlayersByScore[i];
			int currentScoreRank = i + 1;



			currentPlayer.CurrentScoreRank = currentScoreRank;
			int slotsBonus = 0;
			for(int j = 0; j < scoreRanks.Count; j++)
			{
				NationalProjectsList.ScoreRankSlots rankslot = scoreRanks[j];
				if(currentScoreRank <= rankslot.ScoreRankHigherOrEqual)
				{
					slotsBonus = rankslot.AdditionalSlots;
					break;
				}
			}
			currentPlayer.Programs.SetProjectImplementationSlotsForScore(slotsBonus);
		}

		if(OnScoreListRecalculate != null)
		{
			OnScoreListRecalculate();
		}

		// ScoreCalculationDone is false after a pass made while DisableScoreRank is set, which is
		// the first pass after StartNewSpecial.
		if(!DisableScoreRank)
		{
			ScoreCalculationDone = true;
		}
		else
		{
			ScoreCalculationDone = false;
		}
	}

	private void ResetPlayersByScore()
	{
		if(PlayersByScore == null)
		{
			PlayersByScore = new List<GlobalPlayer>();
		}
		else
		{
			PlayersByScore.Clear();
		}
	}

	/// <summary>
	/// Sorts descending by score truncated to an int, so 10.7 and 10.2 tie at 10; ties fall to
	/// higher GDP first, then the human player before others, since true compares greater than
	/// false.
	/// </summary>
	int SortPlayersByScore(GlobalPlayer currentPlayer, GlobalPlayer nextPlayer)
	{
		int scoreOne = (int)currentPlayer.ScorePoints;
		int scoreTwo = (int)nextPlayer.ScorePoints;
		int result = scoreTwo.CompareTo(scoreOne);
		if(result == 0)
		{
			result = nextPlayer.Economy.GDP.ParameterValue.CompareTo(currentPlayer.Economy.GDP.ParameterValue);
			if(result == 0)
			{
				result = nextPlayer.IsHumanPlayer.CompareTo(currentPlayer.IsHumanPlayer);
			}
		}

		return result;
	}

	public void AddGiveProvinceOperation(GiveProvinceOperation giveOperation)
	{
		// Contains uses Equals, which this class does not override, so only the very same instance
		// counts as already added; the Equal method is not consulted.
		if(!SavedGiveProvinceOperations.Contains(giveOperation))
		{
			SavedGiveProvinceOperations.Add(giveOperation);
		}
	}

	[Serializable]
	public class GiveProvinceOperation : ISerializable
	{
		private const string PLAYER_WHO_GIVE_ID = "PLAYER_WHO_GIVE_ID";
		private const string PLAYER_WHO_TAKE_ID = "PLAYER_WHO_TAKE_ID";
		private const string PROVINCE_ID = "PROVINCE_ID";

		private int playerWhoGiveProvince;
		private int playerWhoTakeProvince;
		private string provinceId;

		public int PlayerWhoGiveProvince
		{
			get { return playerWhoGiveProvince; }
		}
		
		public int PlayerWhoTakeProvince
		{
			get { return playerWhoTakeProvince; }
		}
		
		public string ProvinceId
		{
			get { return provinceId; }
		}

		public GiveProvinceOperation()
		{

		}
		
		public GiveProvinceOperation(int playerWhoGive, int playerWhoTake, string provId)
		{
			playerWhoGiveProvince = playerWhoGive;
			playerWhoTakeProvince = playerWhoTake;
			provinceId = provId;
		}
		
		/// <summary>
		/// Copy constructor used by LoadValues so that replayed operations are new instances.
		/// </summary>
		public GiveProvinceOperation(GiveProvinceOperation source)
		{
			playerWhoGiveProvince = source.playerWhoGiveProvince;
			playerWhoTakeProvince = source.playerWhoTakeProvince;
			provinceId = source.provinceId;
		}
		
		public GiveProvinceOperation(SerializationInfo info, StreamingContext context)
		{
			playerWhoGiveProvince = info.GetInt32(CountriesProvider.GiveProvinceOperation.PLAYER_WHO_GIVE_ID);
			playerWhoTakeProvince = info.GetInt32(CountriesProvider.GiveProvinceOperation.PLAYER_WHO_TAKE_ID);
			provinceId = info.GetString(CountriesProvider.GiveProvinceOperation.PROVINCE_ID);
		}

		/// <summary>
		/// Compares giver and province only; the taking player is not part of the comparison.
		/// </summary>
		public bool Equal(GiveProvinceOperation other)
		{
			return playerWhoGiveProvince == other.playerWhoGiveProvince && provinceId == other.provinceId;
		}

		/// <summary>
		/// Both players found: the province is reassigned to the giver first, then transferred to
		/// the taker. Only the giver found: the giver takes the province as unowned. Only the taker
		/// found: the province's owner is cleared and the taker takes it. No player found, or no
		/// province: nothing happens.
		/// </summary>
		public void Load(CountriesProvider provider)
		{
			GlobalPlayer playerWhoGive = provider.GetPlayerFromId(playerWhoGiveProvince);
			GlobalPlayer playerWhoTake = provider.GetPlayerFromId(playerWhoTakeProvince);
			if(playerWhoGive != null && playerWhoTake != null)
			{
				PlayerProvince province = playerWhoGive.GetProvince(provinceId);
				if(province == null)
				{
					return;
				}
				province.Owner = playerWhoGive;
	            playerWhoGive.GiveProvinceToOtherPlayer(playerWhoTake, province, true, false, false, false);
			}
			else if(playerWhoGive != null)
			{
				Province province = GlobalManager.Instance.WorldData.GetProvince(provinceId);
				if(province == null)
				{
					return;
				}
				playerWhoGive.AddUnownedProvince(province, true);
			}
			else if(playerWhoTake != null)
			{
				Province province = GlobalManager.Instance.WorldData.GetProvince(provinceId);
				if(province == null)
				{
					return;
				}
				province.ProvinceContainer.Owner = null;

				playerWhoTake.AddUnownedProvince(province, true);
			}
		}


		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(CountriesProvider.GiveProvinceOperation.PLAYER_WHO_GIVE_ID, playerWhoGiveProvince);
			info.AddValue(CountriesProvider.GiveProvinceOperation.PLAYER_WHO_TAKE_ID, playerWhoTakeProvince);
			info.AddValue(CountriesProvider.GiveProvinceOperation.PROVINCE_ID, provinceId);
		}
		
		/// <summary>
		/// Field order must match LoadObject.
		/// </summary>
		internal void SaveObject(BinaryWriter writer)
		{
			writer.Write(playerWhoGiveProvince);
			writer.Write(playerWhoTakeProvince);
			writer.Write(provinceId);
		}
		
		internal void LoadObject(BinaryReader reader)
		{
			playerWhoGiveProvince = reader.ReadInt32();
			playerWhoTakeProvince = reader.ReadInt32();
			provinceId = reader.ReadString();
		}
	}


	/// <summary>
	/// Set by LoadValues and read by LoadPlayerValues, so LoadValues has to run first.
	/// </summary>
	List<GlobalPlayerDefinition> PlayerDefinitionsList { get; set; }

	public int NorthBorderLevelToUse { get; private set; }

	/// <summary>
	/// Merges a deserialized provider into this live one. Existing players are matched by ID;
	/// missing ones are created and fully started. Temporary players are updated or created, saved
	/// province transfers are replayed, then players without provinces are removed and capitals
	/// repaired before ranks are recalculated.
	/// </summary>
	public void LoadValues(CountriesProvider source)
	{

		GlobalManager.Instance.economy.GetWorldEconomySimulationState();
		// Copied up front so that clearing savedGiveProvinceOperations below cannot empty the list
		// being replayed, even when the source shares it.
		List<GiveProvinceOperation> giveOperationCopy = new List<GiveProvinceOperation>(source.SavedGiveProvinceOperations);
		countryIdMagicNr = source.countryIdMagicNr;
		temporaryCountryIdMagicNr = source.temporaryCountryIdMagicNr;
		SerializedHummanPlayerID = source.SerializedHummanPlayerID;
		SerializedCurrentScenarioID = source.SerializedCurrentScenarioID;
		
		// Only players created in this call, which need flags, AI and start calls that existing
		// players already had.
		List<GlobalPlayer> gplayersFullyLoaded = new List<GlobalPlayer>();
		PlayerDefinitionsList = source.DeserializedPlayerDefinitions;
		for(int i = 0; i < PlayerDefinitionsList.Count; i++)
		{
			GlobalPlayer player = GetPlayerFromId(PlayerDefinitionsList[i].ID);
			if(player == null)
			{
				GlobalPlayer newPlayer = AddNewGlobalPlayerWithId(PlayerDefinitionsList[i].ID, PlayerDefinitionsList[i].PlayerCountry);
				gplayersFullyLoaded.Add(newPlayer);
				
				if(PlayerDefinitionsList[i].ID == source.SerializedHummanPlayerID)
				{
					GlobalManager.Instance.SetMainPlayer(newPlayer);
				}
			}
			else if(player.ID == source.SerializedHummanPlayerID)
			{
				GlobalManager.Instance.SetMainPlayer(player);
			}
		}

		List<GlobalPlayerDefinition> tempPlayerDefinitionList = source.DeserializedTempPlayerDefinitions;
		for(int i = 0; i < tempPlayerDefinitionList.Count; i++)
		{
			GlobalPlayer tempPlayer = GetTemoraryPlayerFromId(tempPlayerDefinitionList[i].ID);
			if(tempPlayer != null)
			{
				tempPlayer.LoadValuesFromDefinition(tempPlayerDefinitionList[i]);
			}
			else
			{
				Country playerCountry = tempPlayerDefinitionList[i].PlayerCountry;
				GlobalPlayer newTempPlayer = AddNewTemporaryGlobalPlayerWithId(tempPlayerDefinitionList[i].ID, playerCountry.id);
				newTempPlayer.LoadValuesFromDefinition(tempPlayerDefinitionList[i]);
			}
		}
		// Empties the source's list once it has been merged.
		tempPlayerDefinitionList.Clear();
		
		for(int i = 0; i < Gplayers.Count; i++)
		{
			
			Gplayers[i].LoadValuesNextPass();
		}

		for(int i = 0; i < gplayersFullyLoaded.Count; i++)
		{
			gplayersFullyLoaded[i].Country.LoadFlag(null);
		}
		
		for(int i = 0; i < gplayersFullyLoaded.Count; i++)
		{
			gplayersFullyLoaded[i].InitializeNuclearPotential();
			gplayersFullyLoaded[i].GenerateNewAI(gplayersFullyLoaded[i].PlayerLiberator);
			gplayersFullyLoaded[i].StartNew();
			gplayersFullyLoaded[i].OnStart(true);
			gplayersFullyLoaded[i].OnStartLate();
			GlobalManager.Instance.CurrentEnvironment.OnNewPlayer(gplayersFullyLoaded[i]);
		}

		savedGiveProvinceOperations.Clear();
		for(int i = 0; i < giveOperationCopy.Count; i++)
		{
			GiveProvinceOperation operation = new GiveProvinceOperation(giveOperationCopy[i]);
			SavedGiveProvinceOperations.Add(operation);
			operation.Load(this);
		}

		// Runs backwards so that removing a player does not skip the next one.
		for(int i = Gplayers.Count - 1; i >= 0; i--)
		{
			GlobalPlayer player = Gplayers[i];
			if(player == null)
			{
				Gplayers.RemoveAt(i);
				continue;
			}
			if(player.Provinces.Count == 0)
			{
				GlobalManager.Instance.Countries.RemoveGlobalPlayer(player);
				continue;
			}
			if(player.CapialProvince != null)
			{
				ProvinceOnMap capitalProvinceOnMap = player.CapialProvince;
				if(capitalProvinceOnMap.PlayerProv != null)
				{
					capitalProvinceOnMap.PlayerProv.Owner = player;
				}
			}
			else
			{
				// A player with no capital gets its first province on the map as the capital.
				player.CapialProvince = player.ProvincesOnMap[0];
				PlayerProvince province = player.CapialProvince.PlayerProv;
				if(province != null)
				{
					province.Owner = player;
				}
			}
		}

		NorthBorderLevelToUse = source.NorthBorderLevelToUse;
		WorldBorders.Instance.SetNorthBorderLevel(NorthBorderLevelToUse);
		// Ranks are rebuilt after the pruning, so removed players are not ranked.
		CalculateScoreRank();
	}

	/// <summary>
	/// Second load step after LoadValues: each player matched by ID reloads its values from its
	/// definition, rioters, core provinces and custom flag, then core province info and economy
	/// growth are recomputed for all players.
	/// </summary>
	public void LoadPlayerValues()
	{
		for(int i = 0; i < PlayerDefinitionsList.Count; i++)
		{
			GlobalPlayer player = GetPlayerFromId(PlayerDefinitionsList[i].ID);
			if(player != null)
			{
				player.LoadValuesFromDefinition(PlayerDefinitionsList[i]);
				player.LoadRioters();
				player.Country.FillCoreProvinces();
				if(player.Country.haveCustomFlag)
				{
					player.Country.LoadFlag(null);
				}
				player.RecoverEmptyMapProvinces();
			}
		}
		LoadCoreProvincesInfo();

		ForceCalculateEconomyDevelopment();
	}

	public void ForceCalculateEconomyDevelopment()
	{
		for(int i = 0; i < Gplayers.Count; i++)
		{
			GlobalPlayer player = Gplayers[i];
			player.Economy.GDP.UpdateGDP(true);
			player.Economy.GDP.UpdateGdpGrow();
			player.Population.CalculatePopulationGrow();
		}
	}

	public void LoadCoreProvincesInfo()
	{
		for(int i = 0; i < Gplayers.Count; i++)
		{
			GlobalPlayer player = Gplayers[i];
			player.Country.UpdateCoreProvincesInfo();
		}
	}

	#region Saving/Loading
	/// <summary>
	/// Keys are named, so write order does not matter here, but each count must equal the number of
	/// indexed entries, since the deserialization constructor reads indexes 0 to count minus one.
	/// The human player and scenario ids come from the GlobalManager, which must have them set.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		GlobalManager manager = GlobalManager.Instance;
		info.AddValue(CountriesProvider.HUMAN_PLAYER, manager.Player.ID);
		
		info.AddValue(CountriesProvider.SCENARIO_ID, manager.Scenario.id);

		int playerOnMapCount = Gplayers.Count;
		
		info.AddValue(CountriesProvider.PLAYERS_COUNT, playerOnMapCount);
		info.AddValue(CountriesProvider.MAGIC_NUMBER, countryIdMagicNr);
		for(int i = 0; i < playerOnMapCount; i++)
		{
			GlobalPlayer player = Gplayers[i];
			GlobalPlayerDefinition playerDefinition = new GlobalPlayerDefinition();
			player.CopyValuesToDefinition(playerDefinition);
			info.AddValue(string.Format(CountriesProvider.PLAYER_INFO, i.ToString()), playerDefinition);
		}
		
		int tempPlayerOnMapCount = TemoraryPlayers.Count;
		
		info.AddValue(CountriesProvider.TEMP_PLAYERS_COUNT, tempPlayerOnMapCount);
		info.AddValue(CountriesProvider.TEMP_MAGIC_NUMBER, temporaryCountryIdMagicNr);
		for(int i = 0; i < tempPlayerOnMapCount; i++)
		{
			GlobalPlayer player = TemoraryPlayers[i];
			GlobalPlayerDefinition playerDefinition = new GlobalPlayerDefinition();
			player.CopyValuesToDefinition(playerDefinition);
			info.AddValue(string.Format(CountriesProvider.TEMP__PLAYER_INFO, i.ToString()), playerDefinition);
		}
		
		int giveProvinceOpsCount = SavedGiveProvinceOperations.Count;
		info.AddValue(CountriesProvider.GIVE_PROVINCE_OP_NR, giveProvinceOpsCount);
		
		for(int i = 0; i < giveProvinceOpsCount; i++)
		{
			info.AddValue(string.Format(CountriesProvider.GIVE_PROVINCE_OP, i.ToString()), SavedGiveProvinceOperations[i]);
		}

		info.AddValue(CountriesProvider.NORTH_BORDER_LEVEL, WorldBorders.Instance.CurrentNorthBorderLevel);
	}
	
	/// <summary>
	/// Read order must match SaveObject exactly: human ID, scenario id, player count, ID counter,
	/// player definitions, temporary count and counter, temporary definitions, operations, north
	/// border level. Operations are appended to the existing list without clearing it first.
	/// </summary>
	public void LoadObject(BinaryReader reader)
	{
		SerializedHummanPlayerID = reader.ReadInt32();
		
		SerializedCurrentScenarioID = reader.ReadString();
		
		int gplayerCount = reader.ReadInt32();
		
		countryIdMagicNr = reader.ReadInt32();

		DeserializedPlayerDefinitions.Clear();
		for(int i = 0; i < gplayerCount; i++)
		{
			GlobalPlayerDefinition newPlayerDefinition = new GlobalPlayerDefinition();
			newPlayerDefinition.LoadObject(reader);
			DeserializedPlayerDefinitions.Add(newPlayerDefinition);
		}
		
		int tempPlayerCount = reader.ReadInt32();
		temporaryCountryIdMagicNr = reader.ReadInt32();
		
		DeserializedTempPlayerDefinitions.Clear();
		for(int i = 0; i < tempPlayerCount; i++)
		{
			GlobalPlayerDefinition newPlayerDefinition = new GlobalPlayerDefinition();
			newPlayerDefinition.LoadObject(reader);
			DeserializedTempPlayerDefinitions.Add(newPlayerDefinition);
		}
		
		int giveProvinceOperationsCount = reader.ReadInt32();
		for(int i = 0; i < giveProvinceOperationsCount; i++)
		{
			GiveProvinceOperation giveOperation = new GiveProvinceOperation();
			giveOperation.LoadObject(reader);
			SavedGiveProvinceOperations.Add(giveOperation);
		}

		NorthBorderLevelToUse = reader.ReadInt32();
	}
	
	/// <summary>
	/// Writes in the order LoadObject reads; note the player count comes before the ID counter,
	/// while the temporary counter follows its count.
	/// </summary>
	public void SaveObject(BinaryWriter writer)
	{
		writer.Write(GlobalManager.Instance.Player.ID);
		writer.Write(GlobalManager.Instance.Scenario.id);
		writer.Write(Gplayers.Count);
		writer.Write(countryIdMagicNr);
		for(int i = 0; i < Gplayers.Count; i++)
		{
			GlobalPlayerDefinition playerDefinition = new GlobalPlayerDefinition();
			Gplayers[i].CopyValuesToDefinition(playerDefinition);
			playerDefinition.SaveObject(writer);
		}
		
		int tempPlayerOnMapCount = TemoraryPlayers.Count;
		
		writer.Write(tempPlayerOnMapCount);
		writer.Write(temporaryCountryIdMagicNr);
		for(int i = 0; i < tempPlayerOnMapCount; i++)
		{
			GlobalPlayerDefinition tempPlayerDefinition = new GlobalPlayerDefinition();
			TemoraryPlayers[i].CopyValuesToDefinition(tempPlayerDefinition);
			tempPlayerDefinition.SaveObject(writer);
		}
		
		int giveProvinceOperationsCount = SavedGiveProvinceOperations.Count;
		writer.Write(giveProvinceOperationsCount);
		for(int i = 0; i < giveProvinceOperationsCount; i++)
		{
			SavedGiveProvinceOperations[i].SaveObject(writer);
		}

		writer.Write(WorldBorders.Instance.CurrentNorthBorderLevel);
	}
	#endregion
}
