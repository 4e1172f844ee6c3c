/*
 * Bundles the saved state of the game's managers into one ISerializable object keyed by fixed
 * string names. On save, GetObjectData pulls fresh state from the live GlobalManager singleton and
 * its managers rather than from this instance's properties, so the properties are filled only by
 * the deserialization constructor when a save is loaded. The keys written and read must match one
 * for one. The NGO entry is written and read only when that DLC is available. Dispose and the
 * finalizer drop every held reference.
 */
using System;
using UnityEngine;
using Realpolitiks.Blocks;
using System.Runtime.Serialization;
using DLC;
using DLC.NGO;


/// <summary>
/// Klasa przechowujaca stan w jakim znajduja sie wszystkie managery.
/// </summary>
[System.Serializable]
public class AllElementSaver : ISerializable, IDisposable  {
	
	/// <summary>
	/// These strings are the keys stored in the serialized data, so renaming one would stop
	/// existing saves from loading that entry.
	/// </summary>
	private const string TIMER = "TIMER";
	private const string COUNTRIES = "COUNTRIES";
	private const string ENVIROMENT = "ENVIROMENT";
	private const string RELATIONS = "RELATIONS";
	private const string BLOKS = "BLOKS";
	private const string TERRORISM = "TERRORISM";
	private const string RESOLUTION = "RESOLUTION";
	private const string WAR = "WAR";
	private const string RANKING = "RANKING";
	private const string TASK = "TASK";
	private const string FUNDING = "FUNDING";
	private const string EVENTS = "EVENTS";
	private const string TUTORIALS = "TUTORIALS";
	private const string NOTIFICATIONS = "NOTIFICATIONS";
	private const string SEPARATISM = "SEPARATISM";
	private const string NGO_MANAGER_STATE = "NGO_MANAGER_STATE";
	
	/// <summary>
	/// Dzialanie analogiczne do default constructora
	/// </summary>
	public AllElementSaver () {
	}
	
	/// <summary>
	/// Konstruktor do deserializacji
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	public AllElementSaver (SerializationInfo info, StreamingContext context) {
		// SerializationInfo.GetValue throws when a key is absent, so every entry read outside the
		// try block below must be present in the save.
		this.Timer = (Timer.TimeState)info.GetValue (TIMER, typeof(Timer.TimeState));
        this.Provider = (CountriesProvider)info.GetValue (COUNTRIES, typeof(CountriesProvider));
		this.Enviroment = (EnvironmentManager.EnvironmentManagerState)info.GetValue (ENVIROMENT, typeof(EnvironmentManager.EnvironmentManagerState));

		// The NGO state is read only with the DLC present, so a save made without it and loaded
		// with it hits the missing key here.
		if (DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) == true)
		{
			// Wrapping this read lets a save without the NGO entry still load: the failure is
			// logged and NgoManagerState stays null.
			try
			{
				this.NgoManagerState = (NgoManagerState)info.GetValue(NGO_MANAGER_STATE, typeof(NgoManagerState));
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("Error while reading value: {0}", e.Message));
			}
		}

		this.Blocks = (BlockManager.BlockManagerData)info.GetValue (BLOKS, typeof(BlockManager.BlockManagerData));
		this.Terrorism = (TerrorismManagerSaver)info.GetValue (TERRORISM, typeof(TerrorismManagerSaver));
		this.Resolutions = (ResolutionsManagerSaveState)info.GetValue (RESOLUTION, typeof(ResolutionsManagerSaveState));
		this.War = (WarManager.WarManagerSaveState)info.GetValue (WAR, typeof(WarManager.WarManagerSaveState));
		this.Ranking = (ScoreRankingManager.ScoreRankingSaveState)info.GetValue (RANKING, typeof(ScoreRankingManager.ScoreRankingSaveState));
		this.Tasks = (TaskManagerSaveState)info.GetValue (TASK, typeof(TaskManagerSaveState));
		this.Funding = (GlobalFundingManager.FundingManagerSaveState)info.GetValue( FUNDING, typeof( GlobalFundingManager.FundingManagerSaveState ) );
		this.Events = (EventManagerSaveState)info.GetValue( EVENTS, typeof( EventManagerSaveState ) );
		this.Tutorials = ( TutorialManager.TutorialManagerSaveState )info.GetValue( TUTORIALS, typeof( TutorialManager.TutorialManagerSaveState ) );
		this.Notifications = ( NotificationCentreSaveState )info.GetValue( NOTIFICATIONS, typeof( NotificationCentreSaveState ) );
		this.Separatism = ( Realpolitiks.Separatism.SeparatismManagerSaveState )info.GetValue( SEPARATISM, typeof( Realpolitiks.Separatism.SeparatismManagerSaveState ) );
	}
    
	/// <summary>
	/// The timer
	/// </summary>
    public Timer.TimeState Timer {
		get;
		private set;
	}
	/// <summary>
	/// The countries
	/// </summary>
    public CountriesProvider Provider {
        get;
        private set;
    }
	/// <summary>
	/// The env
	/// </summary>
	public EnvironmentManager.EnvironmentManagerState Enviroment {
		get;
		private set;
	}
	/// <summary>
	/// The blocks
	/// </summary>
	public BlockManager.BlockManagerData Blocks {
		get;
		private set;
	}
	/// <summary>
	/// The terrorism
	/// </summary>
	public TerrorismManagerSaver Terrorism {
		get;
		private set;
	}
	/// <summary>
	/// The resolutions
	/// </summary>
	public ResolutionsManagerSaveState Resolutions {
		get;
		private set;
	}
	/// <summary>
	/// The war
	/// </summary>
	public WarManager.WarManagerSaveState War {
		get;
		private set;
	}
	/// <summary>
	/// The ranking
	/// </summary>
	public ScoreRankingManager.ScoreRankingSaveState Ranking {
		get;
		private set;
	}
	/// <summary>
	/// The tasks
	/// </summary>
	public TaskManagerSaveState Tasks {
		get;
		private set;
	}
	/// <summary>
	/// Stan managera funduszy
	/// </summary>
	public GlobalFundingManager.FundingManagerSaveState Funding {
		get;
		private set;
	}
	/// <summary>
	/// Stan managera
	/// </summary>
	public EventManagerSaveState Events {
		get;
		private set;
	}
	/// <summary>
	/// Stan managera samouczka
	/// </summary>
	public TutorialManager.TutorialManagerSaveState Tutorials {
		get;
		private set;
	}
	/// <summary>
	/// Stan menagera powiadomien.
	/// </summary>
	public NotificationCentreSaveState Notifications {
		get;
		private set;
	}
	/// <summary>
	/// Stan separatyzmu u graczy.
	/// </summary>
	public Realpolitiks.Separatism.SeparatismManagerSaveState Separatism {
		get;
		private set;
	}

	/// <summary>
	/// Stays null when the DLC is unavailable or its entry could not be read, so readers must check
	/// it.
	/// </summary>
	public NgoManagerState NgoManagerState { get; private set; }
	
	/// <summary>
	/// Metoda serializacji
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	public void GetObjectData (SerializationInfo info, StreamingContext context) {
		// Every value below comes from the running managers at the moment of serialization, not
		// from this object's own properties.
		GlobalManager manager = GlobalManager.Instance;
		
		info.AddValue (TIMER, manager.timer.GetManagerSaveState ());
		info.AddValue (COUNTRIES, manager.Countries);
		info.AddValue (ENVIROMENT, manager.CurrentEnvironment.GetManagerSaveState ());
		info.AddValue (BLOKS, manager.blocks.GetManagerSaveState ());
		info.AddValue (TERRORISM, manager.TerrorismSaver);
		info.AddValue (RESOLUTION, manager.resolutionsManager.GetManagerSaveState ());
		info.AddValue (WAR, manager.war.GetManagerSaveState ());
		info.AddValue (RANKING, manager.RankingManager.GetManagerSaveState ());
		info.AddValue (TASK, manager.tasks.GetManagerSaveState ());
		info.AddValue( FUNDING, manager.FundingManager.GetManagerSaveState() );
		info.AddValue( EVENTS, manager.events.GetManagerSaveState() );
		info.AddValue( TUTORIALS, manager.tutorials.GetManagerSaveState() );
		info.AddValue( NOTIFICATIONS, manager.notificationCenter.GetSaveState() );
		// This entry is a newly constructed SeparatismManagerSaveState, not state taken from a
		// manager.
		info.AddValue( SEPARATISM, new Realpolitiks.Separatism.SeparatismManagerSaveState() );

		// Matches the condition in the deserialization constructor, so a save made without the DLC
		// has no NGO key.
		if (DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) == true)
		{
			info.AddValue( NGO_MANAGER_STATE, NgoManager.Instance.GetNgoManagerState() );
		}
	}

	/// <summary>
	/// Runs Dispose when the object is collected without an explicit Dispose call.
	/// </summary>
	~AllElementSaver () {
		this.Dispose ();
		System.GC.Collect ();
		GC.SuppressFinalize (this);
	}
	
	/// <summary>
	/// Wolnienie pamieci odwolan
	/// </summary>
	public void Dispose () {
		// Setting every property to null releases the references to the loaded states, so no
		// property of this object can be read after this call.
		this.Timer = null;
        this.Provider = null;
		this.Enviroment = null;
		this.Blocks = null;
		this.Terrorism = null;
		this.Resolutions = null;
		this.War = null;
		this.Ranking = null;
		this.Tasks = null;
		this.Funding = null;
		this.Events = null;
		this.Tutorials = null;
		this.Notifications = null;
		this.Separatism = null;
		this.NgoManagerState = null;
	}
}
