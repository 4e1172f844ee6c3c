/*
 * GlobalManager is a singleton that persists across scene loads and builds and owns the game's
 * manager objects. Awake starts CustomAwake, which replaces any earlier instance, waits for
 * LoadingManager, creates the shared services, and then calls SetScenarioManagers to create the
 * per-scenario managers from the current Scenario's prefabs. SceneWasLoadTo maps a loaded-scene
 * state to a gameStage and the start-up work that state needs. SetScenario records a target
 * scenario, ChangeScenario rebuilds the managers for it, and StartActualGame initializes them and
 * starts the timer. Autosave choice and first-time flags are kept in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Managment;
using Realpolitiks.Separatism;
using TMPro;
using UnityEngine;

public class GlobalManager : MonoBehaviour
{
	/// <summary>
	/// Stage of the session, assigned by SceneWasLoadTo and by StartActualGame once the timer is
	/// running.
	/// </summary>
	public enum GameStage
	{
		mainMenu = 0,
		loadingGame = 1,
		chooseCountry = 2,
		actualyGame = 3,
		emptyLoadScene = 4
	}

	/// <summary>
	/// PlayerPrefs key for the index into autosaveSettingsList; ChangeAutosaveSettings and
	/// LoadAutosaveSetting write the same text as a literal.
	/// </summary>
	private const string AUTOSAVE_SETTINGS_INDEX = "AUTOSAVE_SETTINGS";

	/// <summary>
	/// PlayerPrefs key for a first-time flag; OnApplicationQuit resets it to 0 through
	/// EndFirstTimeGame.
	/// </summary>
	public const string FIRST_TIME = "FIRST_TIME";

	public const string FIRST_RUN = "FIRST_RUN";

	/// <summary>
	/// CustomAwake forces this to false on every platform except the Windows and macOS editors.
	/// </summary>
	[SerializeField]
	private bool enableDebugLog = true;

	/// <summary>
	/// Makes IsRunningOnMobile return true on any platform, for example to spawn the mobile
	/// tutorial prefab; IsRunningOnMobileStatic ignores it.
	/// </summary>
	public bool isSimulateRunningOnMobile;

	public Font guiFont;

	public Material guiFontMaterial;

	/// <summary>
	/// Used only when the current language supplies no ProvinceFontAsset of its own.
	/// </summary>
	public TMP_FontAsset defaultProvinceFontAsset;

	public TMP_SpriteAsset defaultSpritesInTextAtlas;

	/// <summary>
	/// Scale applied to the sprite atlas when the current language does not set its own scale.
	/// </summary>
	public float defaultSpritesInTextScale = 2.8f;

	private TMP_FontAsset provinceFontAsset;

	private TMP_SpriteAsset spritesInTextAtlas;

	public GameObject dataPrafab;

	/// <summary>
	/// Replaced in SetScenarioManagers with a fresh copy of the current Scenario's gameData.
	/// </summary>
	[HideInInspector]
	public GameData data;

	/// <summary>
	/// CustomAwake instantiates one object per prefab here, so scenarious[i] always comes from
	/// scenariousPrafab[i].
	/// </summary>
	public GameObject[] scenariousPrafab;

	[HideInInspector]
	public Scenario[] scenarious;

	[SerializeField]
	private GameObject soundManager;

	public GlobalPlayer gPlayerPrefab;

	public ProvinceName provinceNamePrefab;

	public NewProvinceWidget mapProvinceNamePrefab;

	public GameObject guiEditorPrafab;

	[HideInInspector]
	public GUILayoutEditor guiEditor;

	/// <summary>
	/// Passed to GameSaver; several managers are released from its update loops before they are
	/// destroyed, and StartActualGame calls Run on it.
	/// </summary>
	public Timer timer;

	public CameraController camSelector;

	public StartMenu startMenu;

	public GameSaver saver;

	/// <summary>
	/// Combined with Application.dataPath when the GameSaver is built in CustomAwake.
	/// </summary>
	[SerializeField]
	private string autosaveFileName = "Autosave";

	public Modificators modificators;

	public bool enableAutosave = true;

	public int autoSaveDuration = 60;

	public GameObject notificationCenterPrefab;

	[HideInInspector]
	public NotificationCenter notificationCenter;

	private StockExchangeManager stockExchange;

	[HideInInspector]
	public RelationManager relations;

	public GameObject programsPrafab;

	[HideInInspector]
	public ProgramManager programs;

	[HideInInspector]
	public BlockManager blocks;

	[HideInInspector]
	public WorldEconomy economy;

	[HideInInspector]
	public VotingRules voting;

	[HideInInspector]
	public WarManager war;

	[HideInInspector]
	public RiotManager riot;

	/// <summary>
	/// Rebuilt from the scenario's prefabs in SetScenarioManagers; GetTerrorismManagersFromDlcs
	/// appends more, and GetTerrorismManger looks entries up by UniqueId.
	/// </summary>
	[HideInInspector]
	public List<TerrorismManager> terrorism;

	[HideInInspector]
	public EventManager events;

	[HideInInspector]
	public TaskManager tasks;

	public GameObject AIPrafab;

	[HideInInspector]
	public AIManager AI;

	[Space]
	public GameObject resolutionsManagerPrafab;

	[HideInInspector]
	public ResolutionsManager resolutionsManager;

	[Space]
	public GameObject tutorialsPrefab;

	public GameObject tutorialsPrefabForMobile;

	[HideInInspector]
	public TutorialManager tutorials;

	[Space]
	[SerializeField]
	private ParameterProvider parametersProvider;

	[SerializeField]
	private GameObject languageManager;

	public GameScene mainMenuScene;

	public GameScene gameScene;

	public GameScene emptyScene;

	[HideInInspector]
	public GameStage gameStage = GameStage.mainMenu;

	private string curGameScene;

	private int curScene;

	/// <summary>
	/// Index into scenarious of the scenario whose managers are live; it starts at 0, so
	/// CustomAwake builds the managers of the first scenario.
	/// </summary>
	private int currScenario;

	/// <summary>
	/// Set by SetScenario and applied only when ChangeScenario runs.
	/// </summary>
	private int targetScenario;

	/// <summary>
	/// Stays null until SetScenario finds a match; StartActualGame then still calls ChangeScenario,
	/// which does nothing while targetScenario equals currScenario.
	/// </summary>
	private string targetScenarioId;

	[SerializeField]
	private PlayerInfoProvider playerInfo;

	[SerializeField]
	private GameObject eventStarter;

	[SerializeField]
	private UiWaitingScreen waitingScreen;

	[SerializeField]
	private CheatManager cheats;

	[SerializeField]
	private DemoOptions demoOptions;

	[SerializeField]
	private List<AutosaveSettings> autosaveSettingsList = new List<AutosaveSettings>();

	private GlobalPlayer player;

	private WorldDataProvider worldData;

	private CountriesProvider countries;

	/// <summary>
	/// Assigned in CustomAwake before its first yield.
	/// </summary>
	private static GlobalManager instance;

	public TMP_FontAsset ProvinceFontAsset
	{
		get
		{
			return provinceFontAsset;
		}
	}

	public TMP_SpriteAsset SpritesInTextAtlas
	{
		get
		{
			return spritesInTextAtlas;
		}
	}

	public SoundsManager SoundManager { get; private set; }

	public StockExchangeManager StockExchange
	{
		get
		{
			return stockExchange;
		}
	}

	public NuclearWarheadsManager WarheadsManager { get; private set; }

	public EnvironmentManager CurrentEnvironment { get; private set; }

	public GlobalFundingManager FundingManager { get; private set; }

	public BuildingsManager Buildings { get; private set; }

	public ScoreRankingManager RankingManager { get; private set; }

	public ParameterProvider ParametersProvider
	{
		get
		{
			return parametersProvider;
		}
		set
		{
			parametersProvider = value;
		}
	}

	public CheatManager Cheats
	{
		get
		{
			return cheats;
		}
	}

	public DemoOptions DemoOptions
	{
		get
		{
			return demoOptions;
		}
	}

	public List<AutosaveSettings> AutosaveSettingsList
	{
		get
		{
			return autosaveSettingsList;
		}
	}

	public AutosaveSettings CurrentAutosaveSettings { get; set; }

	public int CurrentAutosaveIndex { get; set; }

	public TerrorismManagerSaver TerrorismSaver { get; set; }

	/// <summary>
	/// Returns null when currScenario is past the end of scenarious.
	/// </summary>
	public Scenario Scenario
	{
		get
		{
			if (currScenario < scenarious.Length)
			{
				return scenarious[currScenario];
			}
			return null;
		}
	}

	public GameData Data
	{
		get
		{
			return data;
		}
	}

	public WorldDataProvider WorldData
	{
		get
		{
			return worldData;
		}
	}

	public CountriesProvider Countries
	{
		get
		{
			return countries;
		}
	}

	public PlayerInfoProvider PlayerInfo
	{
		get
		{
			return playerInfo;
		}
	}

	public GlobalPlayer Player
	{
		get
		{
			return player;
		}
	}

	public static GlobalManager Instance
	{
		get
		{
			return instance;
		}
	}

	public SeparatismManager Separatism { get; private set; }

	public bool EnableDebugLog
	{
		get
		{
			return enableDebugLog;
		}
	}

	/// <summary>
	/// Setup runs as a coroutine so it can wait for LoadingManager. Instance is set before that
	/// wait, so code reading it meanwhile sees WorldData, Countries and the scenario managers still
	/// null.
	/// </summary>
	private void Awake()
	{
		StartCoroutine(CustomAwake());
	}

	private IEnumerator CustomAwake()
	{
		// Destroys the older instance's object immediately so only the newest manager survives.
		if (Instance != null)
		{
			DestroyImmediate(Instance.gameObject);
		}
		instance = this;
		// Polls once per frame until LoadingManager exists; everything below runs only after that.
		while (LoadingManager.Instance == null)
		{
			yield return new WaitForEndOfFrame();
		}
		// Keeps this object alive through scene loads, together with the managers attached under
		// it by SetAsChild.
		DontDestroyOnLoad(this);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.runInBackground = true;
		// Reads the stored autosave index before the GameSaver is created.
		LoadAutosaveSetting();
		saver = new GameSaver(timer, Application.dataPath, autosaveFileName);
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			enableDebugLog = false;
		}
		if (terrorism == null)
		{
			terrorism = new List<TerrorismManager>();
		}
		TerrorismSaver = new TerrorismManagerSaver();
		GameObject gameObject = null;
		// Replaces the serialized reference with its own clone, so ParametersProvider refers to
		// the copy from here on.
		ParametersProvider = UnityEngine.Object.Instantiate(parametersProvider);
		ParametersProvider.LoadLocalization();
		SetAsChild(ParametersProvider.transform);
		Language currLanguage = LanguageManager.Instance.GetCurrLanguage();
		if (currLanguage.ProvinceFontAsset != null)
		{
			provinceFontAsset = currLanguage.ProvinceFontAsset;
		}
		else
		{
			provinceFontAsset = defaultProvinceFontAsset;
		}
		spritesInTextAtlas = defaultSpritesInTextAtlas;
		// Rescales the shared sprite atlas with the language's own scale if it has one, otherwise
		// with defaultSpritesInTextScale (2.8 unless changed in the inspector).
		if (currLanguage.SpritesInTextHaveScale)
		{
			currLanguage.ScaleFontAsset(spritesInTextAtlas, currLanguage.SpritesInTextScale);
		}
		else
		{
			currLanguage.ScaleFontAsset(spritesInTextAtlas, defaultSpritesInTextScale);
		}
		// Filled in prefab order so that indices from SetScenario and currScenario line up with
		// scenariousPrafab.
		scenarious = new Scenario[scenariousPrafab.Length];
		for (int i = 0; i < scenariousPrafab.Length; i++)
		{
			gameObject = UnityEngine.Object.Instantiate(scenariousPrafab[i]);
			scenarious[i] = gameObject.GetComponent<Scenario>();
			SetAsChild(gameObject.transform);
		}
		gameObject = UnityEngine.Object.Instantiate(guiEditorPrafab);
		guiEditor = gameObject.GetComponent<GUILayoutEditor>();
		SetAsChild(gameObject.transform);
		gameObject = UnityEngine.Object.Instantiate(resolutionsManagerPrafab);
		resolutionsManager = gameObject.GetComponent<ResolutionsManager>();
		// OnStart runs before the object is parented under this manager.
		resolutionsManager.OnStart();
		SetAsChild(gameObject.transform);
		gameObject = UnityEngine.Object.Instantiate(notificationCenterPrefab);
		notificationCenter = gameObject.GetComponent<NotificationCenter>();
		SetAsChild(gameObject.transform);
		if (soundManager != null)
		{
			gameObject = UnityEngine.Object.Instantiate(soundManager);
			SoundManager = gameObject.GetComponent<SoundsManager>();
			SetAsChild(gameObject.transform);
		}
		else
		{
			Debug.LogWarningFormat("Sound Manager prefab not set in {0} [GlobalManager]", name);
		}
		if (tutorialsPrefab != null)
		{
			GameObject tutorialsToSpawn = tutorialsPrefab;
			// The mobile prefab is used only when the game runs on mobile (or simulates it) and
			// the mobile prefab is assigned; otherwise the desktop prefab is spawned.
			if (IsRunningOnMobile() && tutorialsPrefabForMobile != null)
			{
				tutorialsToSpawn = tutorialsPrefabForMobile;
			}
			gameObject = UnityEngine.Object.Instantiate(tutorialsToSpawn);
			tutorials = gameObject.GetComponent<TutorialManager>();
			SetAsChild(gameObject.transform);
		}
		if (eventStarter != null)
		{
			gameObject = UnityEngine.Object.Instantiate(eventStarter);
			SetAsChild(gameObject.transform);
		}
		// Needs scenarious filled first, because SetScenarioManagers reads every manager prefab
		// from Scenario; WorldDataProvider and CountriesProvider are created only after it.
		SetScenarioManagers();
		worldData = new WorldDataProvider(this);
		countries = new CountriesProvider();
		// The DLC manager is optional; when present it is told the scenario index and sets up its
		// elements.
		if (DLC.DlcManager.instance != null)
		{
			DLC.DlcManager.instance.SetScenario(currScenario);
			DLC.DlcManager.instance.SetDlcElements();
		}
	}

	/// <summary>
	/// Clears the world, country and relation data and drops the references.
	/// </summary>
	private void OnDestroy()
	{
		if (worldData != null)
		{
			worldData.Clear();
		}
		worldData = null;
		if (countries != null)
		{
			countries.Clear();
		}
		countries = null;
		if (relations != null)
		{
			relations.Clear();
		}
		relations = null;
	}

	/// <summary>
	/// Parents a spawned object under this manager so it shares its lifetime across scene loads.
	/// </summary>
	private void SetAsChild(Transform trans)
	{
		trans.parent = base.transform;
	}

	/// <summary>
	/// Returns the first manager whose UniqueId matches, or null when none does.
	/// </summary>
	public TerrorismManager GetTerrorismManger(string id)
	{
		return terrorism.Find((TerrorismManager obj) => obj.UniqueId == id);
	}

	public bool IsRunningOnMobile()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || isSimulateRunningOnMobile;
	}

	/// <summary>
	/// Same check as IsRunningOnMobile but without the simulation flag, which a static method
	/// cannot read.
	/// </summary>
	public static bool IsRunningOnMobileStatic()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	/// <summary>
	/// For each manager the old instance, if any, is released and destroyed, and a new one is
	/// instantiated from the current Scenario's prefab and parented here. Object.Destroy only takes
	/// effect at the end of the frame, so some old instances are also unparented at once and their
	/// fields set to null. Managers registered with the timer are released from their loop type
	/// first, so the timer stops updating them.
	/// </summary>
	private void SetScenarioManagers()
	{
		GameObject gameObject = null;
		if (data != null)
		{
			UnityEngine.Object.Destroy(data.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.gameData.gameObject);
		data = gameObject.GetComponent<GameData>();
		SetAsChild(gameObject.transform);
		if (programs != null)
		{
			UnityEngine.Object.Destroy(programs.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.ProgramProjectManger.gameObject);
		programs = gameObject.GetComponent<ProgramManager>();
		SetAsChild(gameObject.transform);
		// The program manager starts before Scenario.OnStart runs.
		programs.OnStart();
		Scenario.OnStart();
		if (AI != null)
		{
			UnityEngine.Object.Destroy(AI.gameObject);
		}
		// A scenario may have no AI prefab, which is why callers check AI for null.
		if (Scenario.AiManager != null)
		{
			gameObject = UnityEngine.Object.Instantiate(Scenario.AiManager);
			AI = gameObject.GetComponent<AIManager>();
			AI.CurrScenario = Scenario;
			SetAsChild(gameObject.transform);
		}
		if (relations != null)
		{
			UnityEngine.Object.Destroy(relations.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.RelationManager);
		relations = gameObject.GetComponent<RelationManager>();
		SetAsChild(gameObject.transform);
		if (blocks != null)
		{
			timer.ReleaseObjectToUpdate(blocks, BlockManager.timerLoopType);
			UnityEngine.Object.Destroy(blocks.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.BlockManager);
		blocks = gameObject.GetComponent<BlockManager>();
		SetAsChild(gameObject.transform);
		if (economy != null)
		{
			timer.ReleaseObjectToUpdate(economy, WorldEconomy.timerLoopType);
			UnityEngine.Object.Destroy(economy.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.WorldEconomy);
		economy = gameObject.GetComponent<WorldEconomy>();
		SetAsChild(gameObject.transform);
		if (voting != null)
		{
			UnityEngine.Object.Destroy(voting.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.VotingRules);
		voting = gameObject.GetComponent<VotingRules>();
		SetAsChild(gameObject.transform);
		if (war != null)
		{
			UnityEngine.Object.Destroy(war.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.WarManager);
		war = gameObject.GetComponent<WarManager>();
		SetAsChild(gameObject.transform);
		if (riot != null)
		{
			UnityEngine.Object.Destroy(riot.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.RiotManager);
		riot = gameObject.GetComponent<RiotManager>();
		SetAsChild(gameObject.transform);
		if (FundingManager != null)
		{
			UnityEngine.Object.Destroy(FundingManager.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.GlobalFundingManagerPrefab);
		FundingManager = gameObject.GetComponent<GlobalFundingManager>();
		SetAsChild(gameObject.transform);
		if (Buildings != null)
		{
			UnityEngine.Object.Destroy(Buildings.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.BuildingsManagerPrefab);
		Buildings = gameObject.GetComponent<BuildingsManager>();
		SetAsChild(gameObject.transform);
		// Every terrorism manager is removed, including any added by GetTerrorismManagersFromDlcs,
		// so those have to be added again after a scenario change.
		for (int i = 0; i < terrorism.Count; i++)
		{
			TerrorismManager terrorismManager = terrorism[i];
			if (terrorismManager != null)
			{
				timer.ReleaseObjectToUpdate(terrorismManager, TerrorismManager.timerLoopType);
				UnityEngine.Object.Destroy(terrorismManager.gameObject);
			}
		}
		terrorism.Clear();
		List<GameObject> terrorismPrefabs = Scenario.TerrorismManager;
		for (int j = 0; j < terrorismPrefabs.Count; j++)
		{
			gameObject = UnityEngine.Object.Instantiate(terrorismPrefabs[j]);
			TerrorismManager component = gameObject.GetComponent<TerrorismManager>();
			terrorism.Add(component);
			SetAsChild(gameObject.transform);
		}
		if (events != null)
		{
			timer.ReleaseObjectToUpdate(events, EventManager.timerLoopType);
			UnityEngine.Object.Destroy(events.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.EventManager);
		events = gameObject.GetComponent<EventManager>();
		SetAsChild(gameObject.transform);
		if (tasks != null)
		{
			timer.ReleaseObjectToUpdate(tasks, TaskManager.timerLoopType);
			UnityEngine.Object.Destroy(tasks.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.TaskManager);
		tasks = gameObject.GetComponent<TaskManager>();
		SetAsChild(gameObject.transform);
		// The old stock exchange is released before it is destroyed, and the new one is started
		// before it is parented.
		if (stockExchange != null)
		{
			StockExchange.ReleaseManager();
			UnityEngine.Object.Destroy(stockExchange.gameObject);
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.StockExchange);
		stockExchange = gameObject.GetComponent<StockExchangeManager>();
		stockExchange.OnStart();
		SetAsChild(gameObject.transform);
		if (WarheadsManager != null)
		{
			WarheadsManager.DisposeManager();
			WarheadsManager.transform.SetParent(null);
			UnityEngine.Object.Destroy(WarheadsManager.gameObject);
			WarheadsManager = null;
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.WarheadsManager);
		WarheadsManager = gameObject.GetComponent<NuclearWarheadsManager>();
		SetAsChild(gameObject.transform);
		if (CurrentEnvironment != null)
		{
			CurrentEnvironment.ReleaseManager();
			CurrentEnvironment.transform.SetParent(null);
			UnityEngine.Object.Destroy(CurrentEnvironment.gameObject);
			CurrentEnvironment = null;
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.EnvironmentManagerPrefab);
		CurrentEnvironment = gameObject.GetComponent<EnvironmentManager>();
		SetAsChild(gameObject.transform);
		if (RankingManager != null)
		{
			RankingManager.transform.SetParent(null);
			// The ranking manager is released from the DailyUpdate loop.
			timer.ReleaseObjectToUpdate(RankingManager, TimerLoop.Type.DailyUpdate);
			UnityEngine.Object.Destroy(RankingManager.gameObject);
			RankingManager = null;
		}
		gameObject = UnityEngine.Object.Instantiate(Scenario.ScoreRankingManagerPrefab);
		RankingManager = gameObject.GetComponent<ScoreRankingManager>();
		SetAsChild(gameObject.transform);
		if (Separatism != null)
		{
			Separatism.ReleaseManager();
			Separatism.transform.SetParent(null);
			UnityEngine.Object.Destroy(Separatism.gameObject);
			Separatism = null;
		}
		// Separatism is optional per scenario and is instantiated straight from its component
		// prefab.
		if (Scenario.Separatism != null)
		{
			Separatism = UnityEngine.Object.Instantiate(Scenario.Separatism);
			SetAsChild(Separatism.transform);
		}
	}

	/// <summary>
	/// Gathers the TerrorismManagers prefabs of every available DLC element into one list, then
	/// instantiates and appends each one. Nothing is cleared first, so each call adds another set.
	/// It relies on DlcManager.instance being present.
	/// </summary>
	public void GetTerrorismManagersFromDlcs()
	{
		DLC.DlcElements[] availableDlcElements = DLC.DlcManager.instance.GetAvailableDlcElements();
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < availableDlcElements.Length; i++)
		{
			list.AddRange(availableDlcElements[i].TerrorismManagers);
		}
		for (int j = 0; j < list.Count; j++)
		{
			GameObject terrorismObject = UnityEngine.Object.Instantiate(list[j]);
			TerrorismManager component = terrorismObject.GetComponent<TerrorismManager>();
			terrorism.Add(component);
			SetAsChild(terrorismObject.transform);
		}
	}

	/// <summary>
	/// For the main menu it starts the menu music. For choosing a country it starts a new save and
	/// may switch scenario; a loadScenarioId that matches no scenario, a fake one or the current
	/// one leaves the target unchanged. For a loaded game it prepares the saver, loads the entry
	/// and starts the game. The empty load scene only forwards to the game scene, with the save if
	/// one is given. In every case the ambient sound is then reset with an empty name.
	/// </summary>
	public void SceneWasLoadTo(LoadingManager.ScenesLoadState stage, GameSaver.SaveEntry saveToLoad, string loadScenarioId = null)
	{
		if (stage == LoadingManager.ScenesLoadState.MainMenu)
		{
			StartCoroutine(StartMenuMusic());
			gameStage = GameStage.mainMenu;
		}
		else if (stage == LoadingManager.ScenesLoadState.NewGameChooseCountry)
		{
			gameStage = GameStage.chooseCountry;
			saver.NewGame();
			StartCoroutine(UpdateProvinces());
			if (loadScenarioId != null)
			{
				SetScenario(loadScenarioId);
				ChangeScenario();
			}
		}
		else if (stage == LoadingManager.ScenesLoadState.LoadGame)
		{
			gameStage = GameStage.loadingGame;
			saver.NewGame(true);
			saver.LoadGameAfterSceneChange(saveToLoad);
			StartCoroutine(FixMusicVol());
			StartActualGame(true);
			StartCoroutine(UpdateProvinces());
		}
		else if (stage == LoadingManager.ScenesLoadState.EmptyLoadScene)
		{
			if (saveToLoad != null)
			{
				LoadingManager.Instance.GoToGameSceneAndLoad(saveToLoad);
			}
			else
			{
				LoadingManager.Instance.GoToGameScene();
			}
		}
		SoundsManager soundManager = Instance.SoundManager;
		if (soundManager != null)
		{
			soundManager.PlayAmbitentSound(string.Empty, true);
		}
	}

	/// <summary>
	/// Waits one real-time second, then re-applies the current music volume.
	/// </summary>
	private IEnumerator FixMusicVol()
	{
		yield return new WaitForSecondsRealtime(1f);
		SoundManager.SetMusicVolume(SoundManager.GetMusicVolume());
	}

	/// <summary>
	/// Uses real time, so the half-second delay passes even when the game time scale is 0. After
	/// it, the map icons are refreshed if the map view exists.
	/// </summary>
	private IEnumerator UpdateProvinces()
	{
		yield return new WaitForSecondsRealtime(0.5f);
		if (WorldData != null && WorldData.MapContextView != null)
		{
			WorldData.MapContextView.UpdateIconsOnMap(true);
		}
	}

	/// <summary>
	/// Polls every frame until the sound manager, its active playlist and its master audio instance
	/// all exist, then switches to menu music.
	/// </summary>
	private IEnumerator StartMenuMusic()
	{
		yield return new WaitForEndOfFrame();
		while (SoundManager == null || SoundManager.Playlist == null || !SoundManager.Playlist.isActiveAndEnabled || SoundManager.MasterAudioInstance == null || SoundManager.Playlist == null)
		{
			yield return new WaitForEndOfFrame();
		}
		SoundManager.SwitchToMenuMusic();
	}

	/// <summary>
	/// Both flags are written as 0, so IsFirstTimeGame returns false on the next launch unless
	/// SetFirstTimeGame sets them to 1 again.
	/// </summary>
	private void OnApplicationQuit()
	{
		EndFirstTimeGame("FIRST_TIME");
		EndFirstTimeGame("FIRST_RUN");
		AnalyticsFields.ApplicationQuitEvent();
	}

	/// <summary>
	/// Only a pause during actual play on mobile does anything: on iPhone the game is autosaved at
	/// once and then waits two seconds; on other mobile platforms it just yields.
	/// </summary>
	private IEnumerator OnApplicationPause(bool pause)
	{
		if (saver != null && gameStage == GameStage.actualyGame && IsRunningOnMobile() && pause)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				saver.InstantAutoSaveGame();
				yield return new WaitForSeconds(2f);
			}
			else
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Keeps the IsHumanPlayer flag on a single player: the previous one is cleared before the new
	/// one is set. Passing the current player does nothing.
	/// </summary>
	public void SetMainPlayer(GlobalPlayer gp)
	{
		if (gp != player)
		{
			if (player != null)
			{
				player.IsHumanPlayer = false;
			}
			player = gp;
			player.IsHumanPlayer = true;
		}
	}

	/// <summary>
	/// Picks the first scenario that is not fake, has this id and is not the current one. If none
	/// matches, both target fields keep their earlier values.
	/// </summary>
	public void SetScenario(string id)
	{
		for (int i = 0; i < scenarious.Length; i++)
		{
			Scenario scenario = scenarious[i];
			if (!scenario.isFakeSceneario && scenario.id == id && Scenario != scenario)
			{
				targetScenarioId = id;
				targetScenario = i;
				break;
			}
		}
	}

	/// <summary>
	/// Steps through the list with wrap-around and saves the new index. With 3 entries, index 2 and
	/// side 1 gives 3, which wraps to 0; index 0 and side -1 gives -1, which wraps to 2. Any side
	/// of 0 or less steps backward. If nothing was selected yet, it selects index 0 and returns
	/// without saving.
	/// </summary>
	private void ChangeAutosaveSettings(int side)
	{
		if (AutosaveSettingsList.Count == 0)
		{
			return;
		}
		if (CurrentAutosaveSettings == null)
		{
			CurrentAutosaveIndex = 0;
			CurrentAutosaveSettings = AutosaveSettingsList[CurrentAutosaveIndex];
			return;
		}
		if (side > 0)
		{
			CurrentAutosaveIndex++;
			if (CurrentAutosaveIndex >= AutosaveSettingsList.Count)
			{
				CurrentAutosaveIndex = 0;
			}
		}
		else
		{
			CurrentAutosaveIndex--;
			if (CurrentAutosaveIndex < 0)
			{
				CurrentAutosaveIndex = AutosaveSettingsList.Count - 1;
			}
		}
		CurrentAutosaveSettings = AutosaveSettingsList[CurrentAutosaveIndex];
		PlayerPrefs.SetInt("AUTOSAVE_SETTINGS", CurrentAutosaveIndex);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A missing key is written as 0. A stored index outside the list leaves
	/// CurrentAutosaveSettings as it was, which is null at startup, while CurrentAutosaveIndex
	/// keeps the stored value.
	/// </summary>
	public void LoadAutosaveSetting()
	{
		if (!PlayerPrefs.HasKey("AUTOSAVE_SETTINGS"))
		{
			CurrentAutosaveIndex = 0;
			PlayerPrefs.SetInt("AUTOSAVE_SETTINGS", CurrentAutosaveIndex);
		}
		else
		{
			CurrentAutosaveIndex = PlayerPrefs.GetInt("AUTOSAVE_SETTINGS");
		}
		if (AutosaveSettingsList.Count > 0 && CurrentAutosaveIndex >= 0 && CurrentAutosaveIndex < AutosaveSettingsList.Count)
		{
			CurrentAutosaveSettings = AutosaveSettingsList[CurrentAutosaveIndex];
		}
	}

	public void NextAutosaveSettings()
	{
		ChangeAutosaveSettings(1);
	}

	public void PreviousAutosaveSettings()
	{
		ChangeAutosaveSettings(-1);
	}

	/// <summary>
	/// Returns early, with gameStage unchanged, when a non-tutorial scenario does not allow the
	/// player's country under the demo options. Otherwise it switches to the target scenario first,
	/// so the managers it initializes belong to that scenario. It then builds the GUI, runs the
	/// timer and marks the stage as actual play. Separatism setup and first-day events happen only
	/// for new games.
	/// </summary>
	public void StartActualGame(bool isLoadGame = false)
	{
		if (!Scenario.isTutorial && !DemoOptions.IsCountryAvailable(Player.Country.id, Scenario.id))
		{
			return;
		}
		if (targetScenarioId != Scenario.id)
		{
			ChangeScenario();
		}
		AnalyticsFields.NotifyNewGameStart(Instance);
		WarheadsManager.InitializeManager();
		CurrentEnvironment.OnStart();
		Instance.StockExchange.OpenDefaultStock(isLoadGame);
		if (AI != null)
		{
			AI.InitializeAI(Scenario, Countries, isLoadGame);
		}
		for (int i = 0; i < terrorism.Count; i++)
		{
			terrorism[i].TryToActivate(Player);
		}
		if (UnityUiRoot.Instance != null)
		{
			UnityUiRoot.Instance.SpawnActualGameGUI();
		}
		if (DLC.DlcManager.instance != null)
		{
			DLC.DlcManager.instance.SpawnAdditionalGUI();
		}
		if (Separatism != null && !isLoadGame)
		{
			Separatism.InitManager(false);
		}
		if (notificationCenter != null)
		{
			notificationCenter.NotifyAfterLoad();
		}
		// The camera moves to the player's capital before the timer starts.
		camSelector.SelectProvince(Player.CapialProvince, 0.5f);
		Player.NuclearPotential.NotifyAfterLoad();
		CurrentEnvironment.ActivateCurrentStateAfterLoad();
		if (tasks != null)
		{
			tasks.CreateAdditionalTasks();
		}
		if (Buildings != null)
		{
			Buildings.SpawnMenu();
		}
		timer.Run();
		Scenario.RunStartEffects();
		gameStage = GameStage.actualyGame;
		camSelector.SetTarget(Player.CapialProvince.Pos);
		SoundManager.SwitchToPeaceGamplayMusic();
		Countries.SimpleSortScoreRank();
		if (!isLoadGame)
		{
			events.TriggerFirstDayEvents();
		}
		SoundsManager soundManager = Instance.SoundManager;
		if (soundManager != null)
		{
			soundManager.PlayAmbitentSound(soundManager.NormalAmbientSound, true);
		}
		AnalyticsFields.OnCountryChange(Player.Country.id);
	}

	public int GetScenarioIndex()
	{
		return currScenario;
	}

	/// <summary>
	/// Rebuilds every scenario manager and resets world, country, relation, block, event, ranking
	/// and funding state, but only when the target differs from the current scenario or forceLoad
	/// is set. forceLoad is also passed on to Countries.ClearScenario. After the rebuild, the human
	/// player is restored from the serialized player id when that id resolves to a player.
	/// </summary>
	public void ChangeScenario(bool forceLoad = false)
	{
		if (currScenario != targetScenario || forceLoad)
		{
			currScenario = targetScenario;
			SetScenarioManagers();
			WorldData.ClearScenario();
			WarheadsManager.InitializeManager();
			CurrentEnvironment.OnStart();
			Countries.ClearScenario(forceLoad);
			relations.ClearScenario();
			blocks.ClearScenario();
			events.StartNew();
			RankingManager.StartNewManager(true);
			FundingManager.OnStart();
			WorldData.MapContextView.SetContext(MapContextView.ContexView.POLITIC);
			DLC.DlcManager.instance.SetScenario(currScenario);
			GlobalPlayer playerFromId = Countries.GetPlayerFromId(Countries.SerializedHummanPlayerID);
			if (playerFromId != null)
			{
				Instance.SetMainPlayer(playerFromId);
			}
			if (WorldBorders.Instance != null)
			{
				// Applies the new scenario's northern border limit to the map borders, if they
				// exist.
				WorldBorders.Instance.SetNorthBorderLevel(Scenario.northBorderLimit);
			}
		}
	}

	/// <summary>
	/// The first call with a new key writes 0 and returns true. Later calls return true only while
	/// the stored value is 1, which SetFirstTimeGame writes and EndFirstTimeGame resets.
	/// </summary>
	public bool IsFirstTimeGame(string firstTimeKey)
	{
		if (!PlayerPrefs.HasKey(firstTimeKey))
		{
			PlayerPrefs.SetInt(firstTimeKey, 0);
			return true;
		}
		return PlayerPrefs.GetInt(firstTimeKey) == 1;
	}

	public void SetFirstTimeGame(string firstTimeKey)
	{
		PlayerPrefs.SetInt(firstTimeKey, 1);
	}

	public void EndFirstTimeGame(string firstTimeKey)
	{
		PlayerPrefs.SetInt(firstTimeKey, 0);
	}
}
