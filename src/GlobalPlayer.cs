using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One country in play (a clone of GlobalManager.gPlayerPrefab): identity, provinces, its
/// parameters, block and war state, and the hooks the daily tick, saving and the AI use.
/// </summary>
public class GlobalPlayer : MonoBehaviour, ITick
{
	/// <summary>
	/// Range of the system parameters (economy control, personal control, militarism); sliders
	/// and voting curves map it onto 0..1.
	/// </summary>
	public const int MIN_SYSTEM_PARAMETERS = 0;
	public const int MAX_SYSTEM_PARAMETERS = 10;

	/// <summary>
	/// Range of the political system value.
	/// </summary>
	public const int MIN_SYSTEM_VALUE = 0;
	public const int MAX_SYSTEM_VALUE = 10;

	/// <summary>
	/// Success modifier of one spy operation for this country.
	/// </summary>
	[Serializable]
	public class OperationSuccessMod
	{
		public string operationName;
		public int succesMod;
	}

	[SerializeField]
	private Sprite flagForRiots;

	private readonly Dictionary<ParameterProvider.ParameterMappingType, BaseParameter> parameters =
		new Dictionary<ParameterProvider.ParameterMappingType, BaseParameter>();

	private readonly List<PlayerProvince> provinces = new List<PlayerProvince>();
	private readonly List<ProvinceOnMap> provincesOnMap = new List<ProvinceOnMap>();
	private readonly List<War> runningWars = new List<War>();
	private readonly List<GlobalPlayer> inWarWith = new List<GlobalPlayer>();
	private readonly List<GlobalPlayer> neighboursList = new List<GlobalPlayer>();
	private readonly List<OperationSuccessMod> operationSucessMods = new List<OperationSuccessMod>();

	public event Action<PlayerProvince> OnProvinceGet;
	public event Action<PlayerProvince> OnProvinceGive;

	#region Identity and state
	public int ID { get; set; }
	public Country Country { get; set; }
	public bool IsHumanPlayer { get; set; }
	public bool IsTemporaryPlayer { get; set; }
	public bool IsRiotPlayer { get; set; }
	public bool NoneExist { get; set; }
	public bool IsGameFinished { get; set; }
	public string ChangedFlagId { get; set; }
	public AIPlayer AIController { get; set; }
	public GlobalPlayer RiotPlayer { get; set; }
	public GlobalPlayer PlayerLiberator { get; set; }
	public int PlayerLiberatorId { get; set; } = -1;
	public bool WasRelationSetToLiberator { get; set; }
	public GlobalPlayer PlayerOldOwner { get; set; }
	public Sprite FlagForRiots { get { return flagForRiots; } }
	public GameObject WarParticleEffect { get; set; }

	public PoliticSystem.Type CurrentPoliticalSystem { get; set; }
	public PoliticSystem PoliticSystem { get; private set; }
	public bool DisableSystemAutochange { get; set; }
	public int MonthWhenWillBeVoting { get; set; }
	public bool ShouldReactElections { get; set; }

	public int CurrentScoreRank { get; set; }
	public float CurIndustryLevelToAP { get; set; }

	public bool HaveCoreProvinceInOtherCountry { get; set; }
	public bool OtherCountryHaveCoreProvineInIt { get; set; }

	public Block MemberOfBlock { get; set; }
	public int DayWhenJoiningToBlockWillBeAvailable { get; set; }

	public List<War> RunningWars { get { return runningWars; } }
	public List<GlobalPlayer> InWarWith { get { return inWarWith; } }
	public List<GlobalPlayer> NeighboursList { get { return neighboursList; } }
	public List<OperationSuccessMod> OperationSucessMods { get { return operationSucessMods; } }
	#endregion

	#region Parameters
	public PlayerActionPoints ActionPoints { get; private set; }
	public PlayerPopulation Population { get; private set; }
	public GlobalPlayerEconomy Economy { get; private set; }
	public PlayerEconomyControl EconomyControl { get; private set; }
	public PlayerPersonalControl Control { get; private set; }
	public PlayerMilitarism Militarism { get; private set; }
	public PlayerCustomSettings CustomSettings { get; private set; }
	public PlayerPrograms Programs { get; private set; }
	public PlayerBuildings Buildings { get; private set; }
	public PlayerUnhappy TotalUnhappy { get; private set; }
	public PlayerWarmonger BadBoy { get; private set; }
	public PlayerWarExhaustion WarExhaustion { get; private set; }
	public PlayerNuclearPotential NuclearPotential { get; private set; }
	public PlayerPoliticSystem PoliticSystemValue { get; private set; }
	public PlayerScorePoints ScorePoints { get; private set; }
	public PlayerRelation RelationModificators { get; private set; }
	public Army Army { get; private set; }

	/// <summary>
	/// Called by every parameter constructed with this owner.
	/// </summary>
	public void AddParameterMapping(BaseParameter parameter)
	{
		parameters[parameter.PropertyMapping] = parameter;
	}

	/// <summary>
	/// The parameter registered for the mapping, or null.
	/// </summary>
	public BaseParameter GetParameter(ParameterProvider.ParameterMappingType mapping)
	{
		BaseParameter parameter;
		parameters.TryGetValue(mapping, out parameter);
		return parameter;
	}

	public static int Round(float value)
	{
		return Mathf.RoundToInt(value);
	}
	#endregion

	#region Geography
	public List<PlayerProvince> Provinces { get { return provinces; } }
	public List<ProvinceOnMap> ProvincesOnMap { get { return provincesOnMap; } }
	public ProvinceOnMap CapialProvince { get; set; }

	/// <summary>
	/// The owned province with this id, or null.
	/// </summary>
	public PlayerProvince GetProvince(string provinceId)
	{
		return provinces.Find(province => province.Prov.id == provinceId);
	}
	#endregion

	#region Not implemented yet
	public bool InWar { get { throw new NotImplementedException(); } }
	public List<GlobalPlayer> PlayersInBlock { get { throw new NotImplementedException(); } }
	public GlobalPlayer LeaderOfBlock { get { throw new NotImplementedException(); } }
	public int ScorePointsGrow { get { throw new NotImplementedException(); } }

	public void Tick() { throw new NotImplementedException(); }
	public void StartNew() { throw new NotImplementedException(); }
	public void OnStart(bool loading) { throw new NotImplementedException(); }
	public void OnStartLate() { throw new NotImplementedException(); }
	public void SetupNewPlayer(GlobalPlayer liberator) { throw new NotImplementedException(); }
	public void SetupNewPlayer(Country defaultSettings) { throw new NotImplementedException(); }
	public void Die() { throw new NotImplementedException(); }
	public void ImplementDefaultProjects() { throw new NotImplementedException(); }
	public void ImplementProjectsOnStart(List<string> projects) { throw new NotImplementedException(); }
	public void InitializeNuclearPotential() { throw new NotImplementedException(); }
	public void GenerateNewAI(GlobalPlayer liberator) { throw new NotImplementedException(); }
	public void LoadAiComponents() { throw new NotImplementedException(); }
	public void LoadRioters() { throw new NotImplementedException(); }
	public void RemoveRiot() { throw new NotImplementedException(); }

	public void SaveState(BinaryWriter writer) { throw new NotImplementedException(); }
	public void LoadState(BinaryReader reader) { throw new NotImplementedException(); }
	public void CopyValuesToDefinition(GlobalPlayerDefinition definition) { throw new NotImplementedException(); }
	public void LoadValuesFromDefinition(GlobalPlayerDefinition definition) { throw new NotImplementedException(); }
	public void LoadValuesNextPass() { throw new NotImplementedException(); }
	public void RecoverEmptyMapProvinces() { throw new NotImplementedException(); }

	public void AddGDP(int value) { throw new NotImplementedException(); }
	public void AddPopulation(int value) { throw new NotImplementedException(); }
	public void AddUnhappy(float value) { throw new NotImplementedException(); }
	public void AddScorePoints(int value) { throw new NotImplementedException(); }
	public int GetScoreFromProvinces() { throw new NotImplementedException(); }
	public int GetCalculatedScoreGrowth(UpperMenuElement tooltip) { throw new NotImplementedException(); }

	public void AddPlayerProvince(PlayerProvince province) { throw new NotImplementedException(); }
	public void AddUnownedProvince(Province province, bool notify) { throw new NotImplementedException(); }
	public void AddProvinceToCountryCore(PlayerProvince province) { throw new NotImplementedException(); }
	public void AfterChangeProvinceNumber() { throw new NotImplementedException(); }
	public bool CanGiveProvince(string provinceId) { throw new NotImplementedException(); }
	public bool CanTakeProvinces(string provinceId, GlobalPlayer from) { throw new NotImplementedException(); }
	public void GiveProvinceToOtherPlayer(GlobalPlayer to, PlayerProvince province, bool a, bool b, bool c, bool d) { throw new NotImplementedException(); }
	public void GiveAllProvincesToPlayer(GlobalPlayer to) { throw new NotImplementedException(); }
	public List<PlayerProvince> GetProvincesAdjacentTo(GlobalPlayer other) { throw new NotImplementedException(); }
	public bool HasAdjacentProvinces(GlobalPlayer other) { throw new NotImplementedException(); }
	public float GetDistanceToCapital(GlobalPlayer other) { throw new NotImplementedException(); }
	public void UpdateNeighbours() { throw new NotImplementedException(); }

	public Culture GetCulture() { throw new NotImplementedException(); }
	public Civilization GetCivilization() { throw new NotImplementedException(); }
	public void CalculateStaticUnhappy() { throw new NotImplementedException(); }
	public void NotifyProvinceCultureChanged(PlayerProvince province) { throw new NotImplementedException(); }
	public bool CheckIfCultureIsAcceptable(PlayerProvince province) { throw new NotImplementedException(); }
	public Culture GetRandomAcceptableCulture() { throw new NotImplementedException(); }
	public void ChangeProvinceCultureToAcceptable(string provinceId) { throw new NotImplementedException(); }

	public void GetPoliticSystem() { throw new NotImplementedException(); }
	public void SetPreviousPoliticSystem(PoliticSystem system) { throw new NotImplementedException(); }
	public void RefreshPoliticSystemParameters() { throw new NotImplementedException(); }
	public bool CanRevokeAllVotingResult { get { throw new NotImplementedException(); } }
	public bool CanRevokeOneParameterVotingResult { get { throw new NotImplementedException(); } }
	public void ApplyVotingResults(VotingRules.ParametersTypeForRevoke revoke) { throw new NotImplementedException(); }

	public bool IsJoiningToBlockAvailable() { throw new NotImplementedException(); }
	public float RelationWith(GlobalPlayer other) { throw new NotImplementedException(); }
	public void ChangeSpyOperationModifier(string operationName, int value) { throw new NotImplementedException(); }
	public void UpdateResolutions() { throw new NotImplementedException(); }
	#endregion
}
