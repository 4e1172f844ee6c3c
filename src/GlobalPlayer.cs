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
	/// <summary>
	/// The parameters exist as soon as the player is instantiated; CountriesProvider writes the
	/// start values right after Instantiate.
	/// </summary>
	private void Awake()
	{
		CreateParameters();
	}

	/// <summary>
	/// Builds every parameter from the ParameterProvider definitions. Economy control comes before
	/// the tax rate (the tax limits read it), and each parameter registers itself through
	/// AddParameterMapping.
	/// </summary>
	private void CreateParameters()
	{
		ParameterProvider provider = GlobalManager.Instance.ParametersProvider;

		ScorePoints = (PlayerScorePoints)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_SCORE, this);
		ActionPoints = (PlayerActionPoints)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_ACTION_POINTS, this);
		Population = (PlayerPopulation)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_POPULATION, this);
		BadBoy = (PlayerWarmonger)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_WARMONGER, this);
		WarExhaustion = (PlayerWarExhaustion)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_WAR_EXHAUSTION, this);

		Economy = new GlobalPlayerEconomy();
		EconomyControl = (PlayerEconomyControl)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_ECONOMY_CONTROL, this);
		Economy.Money = (PlayerMoney)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_MONEY, this);
		Economy.Debt = (PlayerDebt)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_DEBT, this);
		Economy.GDP = (PlayerGDP)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_GDP, this);
		Economy.NaturalResources = (PlayerResources)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_RESOURCES, this);
		Economy.Unemployment = (PlayerUnemployment)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_UNEMPLOYMENT, this);
		Economy.TaxRate = (PlayerTaxes)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_TAX_RATE, this);
		Economy.HDI = (PlayerHDI)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_HDI, this);
		Economy.ExportEffiency = (PlayerTrade)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_TRADE, this);
		Economy.StockExchange = (PlayerStockExchange)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_STOCK_EXCHANGE, this);
		Economy.EconomicDevelopment = (PlayerEconomicDevelopment)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_ECONOMIC_DEVELOPMENT, this);

		Control = (PlayerPersonalControl)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_PERSONAL_CONTROL, this);
		Militarism = (PlayerMilitarism)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_MILITARISM, this);
		PoliticSystemValue = (PlayerPoliticSystem)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_POLITIC_SYSTEM, this);

		Army = new Army();
		Army.PlayerOwner = this;
		Army.ArmyPower = (PlayerArmyPower)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_ARMY_POWER, this);
		Army.ArmyCosts = (PlayerArmyCosts)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_ARMY_COSTS, this);

		RelationModificators = (PlayerRelation)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_RELATION, this);
		TotalUnhappy = (PlayerUnhappy)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_UNHAPPY, this);
		CustomSettings = (PlayerCustomSettings)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS, this);
		NuclearPotential = (PlayerNuclearPotential)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_NUCLEAR_POTENTIAL, this);
		Programs = (PlayerPrograms)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_PROGRAMS, this);
		Buildings = (PlayerBuildings)provider.GetParameter(ParameterProvider.ParameterMappingType.PLAYER_BUILDINGS, this);
	}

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

	/// <summary>
	/// Gives the country's provinces (Country.provinces) a runtime container each, linked to its
	/// map province, and takes Country.capitalProvince as the capital.
	/// </summary>
	private void LoadProvincesFromCountry()
	{
		WorldDataProvider worldData = GlobalManager.Instance.WorldData;
		for(int i = 0; i < Country.provinces.Count; i++)
		{
			Province province = worldData.GetProvince(Country.provinces[i].nameID);
			if(province == null || GetProvince(province.id) != null)
			{
				continue;
			}
			PlayerProvince playerProvince = new PlayerProvince();
			playerProvince.Load(province);
			province.ProvinceContainer = playerProvince;
			ProvinceOnMap provinceOnMap = worldData.MapContextView.GetMapProvinceFromId(province.id);
			if(provinceOnMap != null)
			{
				provinceOnMap.PlayerProv = playerProvince;
			}
			playerProvince.InstanceOnMap = provinceOnMap;
			playerProvince.Owner = this;
			AddPlayerProvince(playerProvince);
		}

		PlayerProvince capital = GetProvince(Country.capitalProvince);
		if(capital != null)
		{
			CapialProvince = capital.InstanceOnMap;
		}
	}

	/// <summary>
	/// Adds the province to this player's lists; the country's province list follows, as saves
	/// rebuild the provinces from it. The owner is set by the callers that hand the province over
	/// (a terror side holds its province while the country keeps owning it).
	/// </summary>
	public void AddPlayerProvince(PlayerProvince province)
	{
		if(!Country.ProvinceInCountry(province.Prov.id))
		{
			Country.provinces.Add(new Country.NameIndex(province.Prov.id));
		}
		if(!provinces.Contains(province))
		{
			provinces.Add(province);
		}
		if(!provincesOnMap.Contains(province.InstanceOnMap))
		{
			provincesOnMap.Add(province.InstanceOnMap);
		}
		if(OnProvinceGet != null)
		{
			OnProvinceGet(province);
		}
	}

	/// <summary>
	/// Takes a province nobody owns (its container, or a new one loaded from the definition).
	/// </summary>
	public void AddUnownedProvince(Province province, bool notify)
	{
		PlayerProvince playerProvince = province.ProvinceContainer;
		if(playerProvince == null)
		{
			playerProvince = new PlayerProvince();
			playerProvince.Load(province);
			province.ProvinceContainer = playerProvince;
			ProvinceOnMap provinceOnMap = GlobalManager.Instance.WorldData.MapContextView.GetMapProvinceFromId(province.id);
			if(provinceOnMap != null)
			{
				provinceOnMap.PlayerProv = playerProvince;
			}
			playerProvince.InstanceOnMap = provinceOnMap;
		}
		playerProvince.Owner = this;
		AddPlayerProvince(playerProvince);
		AfterChangeProvinceNumber();
		if(notify)
		{
			GlobalManager.Instance.Countries.NotifyOnNewProvinceUnlocked(playerProvince);
		}
	}

	public void AddProvinceToCountryCore(PlayerProvince province)
	{
		Country.AddCoreProvince(province, province.Owner);
	}

	/// <summary>
	/// Totals of the provinces: population, GDP (each province truncated, as PlayerGDP.UpdateGDP
	/// does), GDP per capita and natural resources; then the static unrest of the provinces.
	/// </summary>
	public void AfterChangeProvinceNumber()
	{
		float population = 0;
		int gdp = 0;
		int resources = 0;
		for(int i = 0; i < provinces.Count; i++)
		{
			population += provinces[i].Population;
			gdp += (int)provinces[i].GDP;
			resources += provinces[i].Resources;
		}
		Population.ParameterValue = (int)population;
		Economy.GDP.ParameterValue = gdp;
		Economy.GDP.SetGDPPerCapita((float)Economy.GDP.ParameterValue / Population.ParameterValue);
		Economy.NaturalResources.ParameterValue = resources;
		CalculateStaticUnhappy();
	}

	/// <summary>
	/// Players owning a map province that borders one of ours over land.
	/// </summary>
	public void UpdateNeighbours()
	{
		neighboursList.Clear();
		for(int i = 0; i < provincesOnMap.Count; i++)
		{
			if(provincesOnMap[i] == null)
			{
				continue;
			}
			List<ProvinceOnMap> landNeighbours = provincesOnMap[i].LandNeigbors;
			for(int j = 0; j < landNeighbours.Count; j++)
			{
				if(landNeighbours[j] == null || landNeighbours[j].PlayerProv == null)
				{
					continue;
				}
				GlobalPlayer neighbour = landNeighbours[j].PlayerProv.Owner;
				if(neighbour != null && neighbour != this && !neighboursList.Contains(neighbour))
				{
					neighboursList.Add(neighbour);
				}
			}
		}
	}

	/// <summary>
	/// The other player's provinces that border one of this player's provinces over land.
	/// </summary>
	public List<PlayerProvince> GetProvincesAdjacentTo(GlobalPlayer other)
	{
		List<PlayerProvince> result = new List<PlayerProvince>();
		for(int i = 0; i < other.Provinces.Count; i++)
		{
			ProvinceOnMap provinceOnMap = other.Provinces[i].InstanceOnMap;
			if(provinceOnMap == null)
			{
				continue;
			}
			for(int j = 0; j < provinceOnMap.LandNeigbors.Count; j++)
			{
				ProvinceOnMap neighbour = provinceOnMap.LandNeigbors[j];
				if(neighbour != null && neighbour.PlayerProv != null && neighbour.PlayerProv.Owner == this)
				{
					result.Add(other.Provinces[i]);
					break;
				}
			}
		}
		return result;
	}

	public bool HasAdjacentProvinces(GlobalPlayer other)
	{
		return GetProvincesAdjacentTo(other).Count > 0;
	}
	#endregion

	#region Start
	/// <summary>
	/// Called once the start values are written: the political system follows them.
	/// </summary>
	public void StartNew()
	{
		GetPoliticSystem();
		MonthWhenWillBeVoting = GlobalManager.Instance.timer.GetCurentTimeInMonths() + PoliticSystem.votingFrequency;
	}

	/// <summary>
	/// With loadProvinces the provinces come from the Country definition (a scenario country or a
	/// loaded one); a created country has been given its province already. Then the totals, and
	/// the daily update.
	/// </summary>
	public void OnStart(bool loadProvinces)
	{
		if(loadProvinces)
		{
			LoadProvincesFromCountry();
		}
		AfterChangeProvinceNumber();
		GlobalManager.Instance.timer.AddObjectToUpdate(this, TimerLoop.Type.DaylyCountryUpdate);
	}

	/// <summary>
	/// After every player has its provinces: development level (and its HDI part) from the GDP
	/// per capita, and the trade relations with every other player.
	/// </summary>
	public void OnStartLate()
	{
		Economy.EconomicDevelopment.CheckEdLevel();
		Economy.ExportEffiency.SetupStartRelation();
	}

	/// <summary>
	/// The projects listed for the country start as implemented.
	/// </summary>
	public void ImplementDefaultProjects()
	{
		ImplementProjectsOnStart(Country.implementedProjects);
	}

	/// <summary>
	/// Activates the listed projects (those already active are left as they are), then logs the
	/// ones that run without a required project or beside a forbidden one.
	/// </summary>
	public void ImplementProjectsOnStart(List<string> projects)
	{
		for(int i = 0; i < projects.Count; i++)
		{
			Programs.UnlockProjectOnStart(projects[i], true);
		}
		for(int i = 0; i < projects.Count; i++)
		{
			Programs.VerifyProjectLog(projects[i]);
		}
	}

	public void InitializeNuclearPotential()
	{
		NuclearPotential.InitializeNuclearPotential();
	}

	/// <summary>
	/// The main culture is the first of the country's current cultures.
	/// </summary>
	public Culture GetCulture()
	{
		return Country.CurrentCultures[0];
	}

	public Civilization GetCivilization()
	{
		return GetCulture().CurrentCivilization;
	}

	/// <summary>
	/// Recomputes the static unrest (foreign culture or civilization) of every province.
	/// </summary>
	public void CalculateStaticUnhappy()
	{
		for(int i = 0; i < provinces.Count; i++)
		{
			provinces[i].SetStaticUnheappy();
		}
	}

	/// <summary>
	/// The political system value is the mean of the three system parameters; the system is the
	/// one with the highest minimum level that value reaches.
	/// </summary>
	public void GetPoliticSystem()
	{
		VotingRules voting = GlobalManager.Instance.voting;
		int value = Round((EconomyControl.ParameterValueClamped + Control.ParameterValueClamped + Militarism.ParameterValueClamped) / 3f);
		PoliticSystem system = null;
		for(int i = 0; i < voting.politicSystems.Count; i++)
		{
			PoliticSystem candidate = voting.politicSystems[i];
			if(candidate.minPolSystemLevel <= value && (system == null || candidate.minPolSystemLevel > system.minPolSystemLevel))
			{
				system = candidate;
			}
		}
		PoliticSystem = system;
		CurrentPoliticalSystem = system.type;
		PoliticSystemValue.ParameterValue = value;
		PoliticSystemValue.CalculateModificators();
	}
	#endregion

	#region Block, war and relations
	public bool InWar { get { return runningWars.Count > 0; } }

	/// <summary>
	/// The members of this player's block, or only this player when it is in none.
	/// </summary>
	public List<GlobalPlayer> PlayersInBlock
	{
		get
		{
			if(MemberOfBlock != null)
			{
				return MemberOfBlock.PlayersInBlock;
			}
			return new List<GlobalPlayer>() { this };
		}
	}

	/// <summary>
	/// The leader of this player's block, or this player when it is in none.
	/// </summary>
	public GlobalPlayer LeaderOfBlock
	{
		get
		{
			if(MemberOfBlock != null)
			{
				return MemberOfBlock.Leader;
			}
			return this;
		}
	}

	public bool IsJoiningToBlockAvailable()
	{
		return GlobalManager.Instance.timer.GetCurentTime() >= DayWhenJoiningToBlockWillBeAvailable;
	}

	public float RelationWith(GlobalPlayer other)
	{
		return GlobalManager.Instance.relations.GetPlayerRelation(this, other);
	}

	/// <summary>
	/// Map distance between this player's capital and the other player's capital.
	/// </summary>
	public float GetDistanceToCapital(GlobalPlayer other)
	{
		return Vector3.Distance(CapialProvince.Pos, other.CapialProvince.Pos);
	}
	#endregion

	#region Daily update
	/// <summary>
	/// The country loop's daily tick: programs and projects (their monthly upkeep included),
	/// buildings under construction, the army's recruitment, each province's unrest step and weather, then the national
	/// unrest. On the first day of a month the monthly update follows.
	/// </summary>
	public void Tick()
	{
		Timer timer = GlobalManager.Instance.timer;
		int currDay = timer.GetCurentTime();
		Programs.Update();
		Buildings.Update();
		Army.Update();
		for(int i = 0; i < provinces.Count; i++)
		{
			provinces[i].UpdateProvinceUnhappy();
			provinces[i].UpdateActualWeather(currDay);
		}
		TotalUnhappy.UpdateUnhappy();
		if(timer.CurrDayIsLastInTheMonth)
		{
			MonthUpdate();
		}
		HandleElections();
	}

	/// <summary>
	/// Warmonger and war exhaustion decay by their monthly amounts, then the month's economy.
	/// </summary>
	private void MonthUpdate()
	{
		BadBoy.WarmongerDecreaseUpdate();
		WarExhaustion.DecreaseWarLoses();
		MonthEconomyUpdate();
	}

	/// <summary>
	/// The month's money balance (less the stock exchange incomes), score growth and action-point balance are booked; then the industry
	/// requirement flags and GDP growth, the GDP compounding (with the development tier), the debt's
	/// share of GDP, unemployment, the population growth rate, the natural resources and the political
	/// targets are refreshed.
	/// </summary>
	private void MonthEconomyUpdate()
	{
		// The stock exchange incomes are paid by the exchanges themselves (StockExchangeManager.Tick).
		Economy.Money.ParameterValue += Economy.Money.GetMoneyBillanse() - Economy.StockExchange.EstimatedMoneyIncome - Economy.Money.GetStockExchangeMembersIncome();
		ScorePoints.ParameterValue += ScorePointsGrow;
		ActionPoints.ParameterValue += ActionPoints.GetActionPointsIncome() - ActionPoints.GetActionPointsExpenses();

		Economy.CalculateGrow();
		Economy.GDP.CalculateValue();
		Economy.DebtPercentage = (float)Economy.Debt.ParameterValue / Economy.GDP.ParameterValue;
		Economy.ExportEffiency.CalculateValue();
		Economy.Unemployment.UpdateUmployedLevel();
		Population.CalculatePopulationGrow();
		Economy.NaturalResources.UpdateResources();
		EconomyControl.CalculateValue();
		Control.CalculateValue();
		Militarism.CalculateValue();
	}

	/// <summary>
	/// Called when the warmonger value changes: the approved resolutions that pick their targets
	/// by conditions check this player again.
	/// </summary>
	public void UpdateResolutions()
	{
		GlobalManager.Instance.resolutionsManager.UpdateResolutionsForTarget(this);
	}

	/// <summary>
	/// The score points of the owned provinces, before the timeline multiplier (block bonuses
	/// built from it are multiplied when read).
	/// </summary>
	public int GetScoreFromProvinces()
	{
		int score = 0;
		for(int i = 0; i < provinces.Count; i++)
		{
			score += provinces[i].Prov.scorePoints;
		}
		return score;
	}
	#endregion

	#region Not implemented yet
	/// <summary>
	/// The score the month's end adds.
	/// </summary>
	public int ScorePointsGrow { get { return GetCalculatedScoreGrowth(null); } }

	/// <summary>
	/// A country created from a province: the scenario's starting money and action points, the
	/// liberator's tax rate, unemployment and system parameters (and the political system they
	/// give), the scenario's default army, its nuclear potential and an AI.
	/// </summary>
	public void SetupNewPlayer(GlobalPlayer liberator)
	{
		Scenario scenario = GlobalManager.Instance.Scenario;
		Economy.Money.SetStartValue(scenario.startingMoney);
		ActionPoints.SetStartValue(scenario.startingActionPoints);
		Economy.SetIndustryLevel(Country.startingIndustryProfile, true);
		if(liberator != null)
		{
			Economy.TaxRate.SetStartValue(liberator.Economy.TaxRate.FloatValue);
			Economy.Unemployment.SetStartValue(liberator.Economy.Unemployment.ParameterValue);
			EconomyControl.SetStartValue(liberator.EconomyControl.ParameterValue);
			Control.SetStartValue(liberator.Control.ParameterValue);
			Militarism.SetStartValue(liberator.Militarism.ParameterValue);
		}
		GetPoliticSystem();
		// Country.Setup writes the same default army into Country.army after this call.
		Army.AddStartingUnits(scenario.defaultArmy);
		InitializeNuclearPotential();
		GenerateNewAI(liberator);
	}

	/// <summary>
	/// A country created from a province with given settings: its points, economy, system
	/// parameters (and the political system they give) and army, as a scenario country starts, its
	/// nuclear potential and an AI.
	/// </summary>
	public void SetupNewPlayer(Country defaultSettings)
	{
		Scenario scenario = GlobalManager.Instance.Scenario;
		Economy.Money.SetStartValue(defaultSettings.overwritePointsSettings ? defaultSettings.startingMoney : scenario.startingMoney);
		ActionPoints.SetStartValue(defaultSettings.overwritePointsSettings ? defaultSettings.startingActionPoints : scenario.startingActionPoints);
		Economy.SetIndustryLevel(defaultSettings.startingIndustryProfile, true);
		Economy.TaxRate.SetStartValue(defaultSettings.taxingRate);
		Economy.Debt.SetStartValue(defaultSettings.startingDebt);
		Economy.Unemployment.SetStartValue(defaultSettings.unemployedRate);
		EconomyControl.SetStartValue(defaultSettings.economyControl);
		Control.SetStartValue(defaultSettings.control);
		Militarism.SetStartValue(defaultSettings.militarism);
		GetPoliticSystem();
		Army.AddStartingUnits(defaultSettings.army);
		InitializeNuclearPotential();
		GenerateNewAI(null);
	}
	/// <summary>
	/// The country leaves the game: its wars end without a peace treaty, its riot goes with it, its
	/// war fire goes out and it no longer ticks.
	/// </summary>
	public void Die()
	{
		NoneExist = true;
		List<War> wars = new List<War>(runningWars);
		for(int i = 0; i < wars.Count; i++)
		{
			wars[i].WarEnd(true);
			GlobalManager.Instance.war.EndWar(wars[i]);
		}
		if(RiotPlayer != null)
		{
			RemoveRiot();
		}
		if(WarParticleEffect != null && ParticleManager.Instance != null)
		{
			ParticleManager.Instance.RemoveEffect(WarParticleEffect);
			WarParticleEffect = null;
		}
		GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, TimerLoop.Type.DaylyCountryUpdate);
	}
	/// <summary>
	/// A created country is run by the scenario's default AI profile, when the scenario has an AI
	/// manager and a default profile.
	/// </summary>
	public void GenerateNewAI(GlobalPlayer liberator)
	{
		AIManager ai = GlobalManager.Instance.AI;
		if(ai == null)
		{
			return;
		}
		AIBehaviourObject behaviour = ai.GetDefaultBehaviour();
		if(behaviour != null)
		{
			ai.SetAIBehaviour(Country.id, behaviour, true, this);
		}
	}
	/// <summary>
	/// Called once the AI manager has made its AIs: of the AIs made for this player (the human's
	/// AI settings), the one the save names by its index becomes its AIController (the first in a
	/// new game; none for an index out of range).
	/// </summary>
	public void LoadAiComponents()
	{
		List<AIPlayer> ownAis = GlobalManager.Instance.AI.aiPlayers.FindAll(ai => ai.Player == this);
		if (ownAis.Count > 0)
		{
			AIController = humanPlayerAiControllerIndex >= 0 && humanPlayerAiControllerIndex < ownAis.Count ? ownAis[humanPlayerAiControllerIndex] : null;
		}
	}

	private int humanPlayerAiControllerIndex;

	/// <summary>
	/// The riot player saved with this player is one of the temporary players, which exist once
	/// the countries are loaded.
	/// </summary>
	public void LoadRioters()
	{
		if(loadedDefinition != null && loadedDefinition.RiotId >= 0)
		{
			RiotPlayer = GlobalManager.Instance.Countries.GetTemoraryPlayerFromId(loadedDefinition.RiotId);
		}
	}
	/// <summary>
	/// Ends this country's riot: the rebels' province comes back to this country and the temporary
	/// rebel country and its AI are removed.
	/// </summary>
	public void RemoveRiot()
	{
		GlobalPlayer riot = RiotPlayer;
		RiotPlayer = null;
		if(riot == null)
		{
			return;
		}
		List<PlayerProvince> riotProvinces = new List<PlayerProvince>(riot.Provinces);
		for(int i = 0; i < riotProvinces.Count; i++)
		{
			riot.GiveProvinceToOtherPlayer(this, riotProvinces[i], true, false, false, false);
		}
		if(riot.AIController != null)
		{
			GlobalManager.Instance.AI.RemoveAI(riot.AIController);
		}
		GlobalManager.Instance.Countries.RemoveTemporaryGlobalPlayer(riot);
	}

	/// <summary>
	/// The older positional save of the player (CountriesProvider.SaveState/LoadState): its
	/// definition, as the current save writes it.
	/// </summary>
	public void SaveState(BinaryWriter writer)
	{
		GlobalPlayerDefinition definition = new GlobalPlayerDefinition();
		CopyValuesToDefinition(definition);
		definition.SaveObject(writer);
	}

	public void LoadState(BinaryReader reader)
	{
		GlobalPlayerDefinition definition = new GlobalPlayerDefinition();
		definition.LoadObject(reader);
		LoadValuesFromDefinition(definition);
		LoadValuesNextPass();
	}

	/// <summary>
	/// The definition a save writes: this player's own parameter objects and values.
	/// </summary>
	public void CopyValuesToDefinition(GlobalPlayerDefinition definition)
	{
		definition.ID = ID;
		definition.ScorePoints = ScorePoints;
		definition.ActionPoints = ActionPoints;
		definition.Population = Population;
		definition.CurrentPoliticalSystem = CurrentPoliticalSystem;
		definition.DayWhenJoiningToBlockWillBeAvailable = DayWhenJoiningToBlockWillBeAvailable;
		definition.EconomyControl = EconomyControl;
		definition.Control = Control;
		definition.Militarism = Militarism;
		definition.CustomSettings = CustomSettings;
		definition.NuclearPotential = NuclearPotential;
		definition.PoliticSystemValue = PoliticSystemValue;
		definition.MonthWhenWillBeVoting = MonthWhenWillBeVoting;
		definition.BadBoy = BadBoy;
		definition.WarExhaustion = WarExhaustion;
		definition.TotalUnhappy = TotalUnhappy;
		definition.HaveCoreProvinceInOtherCountry = HaveCoreProvinceInOtherCountry;
		definition.OtherCountryHaveCoreProvineInIt = OtherCountryHaveCoreProvineInIt;
		definition.Army = Army;
		definition.ArmyPower = Army.ArmyPower;
		definition.ArmyCosts = Army.ArmyCosts;
		definition.Economy = Economy;
		definition.IsHumanPlayer = IsHumanPlayer;
		definition.IsTemporaryPlayer = IsTemporaryPlayer;
		definition.IsRiotPlayer = IsRiotPlayer;
		definition.ShouldReactElections = ShouldReactElections;
		definition.CurIndustryLevelToAP = CurIndustryLevelToAP;
		definition.Programs = Programs;
		definition.NoneExist = NoneExist;
		definition.IsGameFinished = IsGameFinished;
		definition.Money = Economy.Money;
		definition.Debt = Economy.Debt;
		definition.GDP = Economy.GDP;
		definition.NaturalResources = Economy.NaturalResources;
		definition.ExportEffiency = Economy.ExportEffiency;
		definition.IndustryLevelResourcesMeets = Economy.IndustryLevelResourcesMeets;
		definition.IndustryLevelHDIMeets = Economy.IndustryLevelHDIMeets;
		definition.Unemployment = Economy.Unemployment;
		definition.TaxRate = Economy.TaxRate;
		definition.ProjectMoneyCost = Economy.ProjectMoneyCost;
		definition.ProjectAPCost = Economy.ProjectAPCost;
		definition.EconomicDevelopment = Economy.EconomicDevelopment;
		definition.HDI = Economy.HDI;
		definition.StockExchange = Economy.StockExchange;
		definition.CurIndustryLevelToGDP = Economy.CurIndustryLevelToGDP;
		definition.DebtPercentage = Economy.DebtPercentage;
		definition.CurrentIndustryLevel = (int)Economy.CurrentIndustryLevel.type;
		definition.PlayerCountry = Country;
		definition.PlayerLiberatorId = PlayerLiberator != null ? PlayerLiberator.ID : PlayerLiberatorId;
		definition.WasRelationSetToLiberator = WasRelationSetToLiberator;
		definition.PlayerOldOwnerId = PlayerOldOwner != null ? PlayerOldOwner.ID : -1;
		definition.ChangedFlagId = ChangedFlagId ?? string.Empty;
		definition.Provinces = new List<PlayerProvince>(provinces);
		definition.RiotId = RiotPlayer != null ? RiotPlayer.ID : -1;
		definition.HumanPlayerAiControllerIndex = GlobalManager.Instance.AI != null && AIController != null ? GlobalManager.Instance.AI.aiPlayers.FindAll(ai => ai.Player == this).IndexOf(AIController) : -1;
	}

	/// <summary>
	/// Set by LoadValuesFromDefinition, for the passes that need every player loaded first
	/// (LoadRioters, LoadValuesNextPass).
	/// </summary>
	private GlobalPlayerDefinition loadedDefinition;

	/// <summary>
	/// Takes the saved values: the country, the saved provinces (taken from whoever holds them
	/// now), then each parameter from its saved counterpart.
	/// </summary>
	public void LoadValuesFromDefinition(GlobalPlayerDefinition definition)
	{
		loadedDefinition = definition;
		humanPlayerAiControllerIndex = definition.HumanPlayerAiControllerIndex;
		IsTemporaryPlayer = definition.IsTemporaryPlayer;
		IsRiotPlayer = definition.IsRiotPlayer;
		NoneExist = definition.NoneExist;
		IsGameFinished = definition.IsGameFinished;
		ChangedFlagId = definition.ChangedFlagId;
		CurrentPoliticalSystem = definition.CurrentPoliticalSystem;
		DayWhenJoiningToBlockWillBeAvailable = definition.DayWhenJoiningToBlockWillBeAvailable;
		MonthWhenWillBeVoting = definition.MonthWhenWillBeVoting;
		ShouldReactElections = definition.ShouldReactElections;
		CurIndustryLevelToAP = definition.CurIndustryLevelToAP;
		HaveCoreProvinceInOtherCountry = definition.HaveCoreProvinceInOtherCountry;
		OtherCountryHaveCoreProvineInIt = definition.OtherCountryHaveCoreProvineInIt;
		PlayerLiberatorId = definition.PlayerLiberatorId;
		WasRelationSetToLiberator = definition.WasRelationSetToLiberator;
		if(Country != definition.PlayerCountry)
		{
			Country.LoadValues(definition.PlayerCountry, this);
		}

		WorldDataProvider worldData = GlobalManager.Instance.WorldData;
		for(int i = 0; i < definition.Provinces.Count; i++)
		{
			PlayerProvince saved = definition.Provinces[i];
			Province province = worldData.GetProvince(saved.SavedProvinceID);
			if(province == null)
			{
				continue;
			}
			PlayerProvince live = province.ProvinceContainer;
			if(live == null)
			{
				AddUnownedProvince(province, false);
				live = province.ProvinceContainer;
			}
			else if(live.Owner != this)
			{
				if(live.Owner != null)
				{
					live.Owner.Provinces.Remove(live);
					live.Owner.ProvincesOnMap.Remove(live.InstanceOnMap);
				}
				live.Owner = this;
				AddPlayerProvince(live);
			}
			live.LoadValues(saved);
		}

		Economy.IndustryLevelResourcesMeets = definition.IndustryLevelResourcesMeets;
		Economy.IndustryLevelHDIMeets = definition.IndustryLevelHDIMeets;
		Economy.ProjectMoneyCost = definition.ProjectMoneyCost;
		Economy.ProjectAPCost = definition.ProjectAPCost;
		Economy.CurIndustryLevelToGDP = definition.CurIndustryLevelToGDP;
		Economy.DebtPercentage = definition.DebtPercentage;
		Economy.SetIndustryLevel((IndustryLevel.Type)definition.CurrentIndustryLevel, true);

		ScorePoints.LoadValues(definition);
		ActionPoints.LoadValues(definition);
		Population.LoadValues(definition);
		EconomyControl.LoadValues(definition);
		Control.LoadValues(definition);
		Militarism.LoadValues(definition);
		CustomSettings.LoadValues(definition);
		NuclearPotential.LoadValues(definition);
		PoliticSystemValue.LoadValues(definition);
		BadBoy.LoadValues(definition);
		WarExhaustion.LoadValues(definition);
		TotalUnhappy.LoadValues(definition);
		Economy.Money.LoadValues(definition);
		Economy.Debt.LoadValues(definition);
		Economy.GDP.LoadValues(definition);
		Economy.NaturalResources.LoadValues(definition);
		Economy.ExportEffiency.LoadValues(definition);
		Economy.Unemployment.LoadValues(definition);
		Economy.TaxRate.LoadValues(definition);
		Economy.EconomicDevelopment.LoadValues(definition);
		Economy.HDI.LoadValues(definition);
		Economy.StockExchange.LoadValues(definition);
		// The loaded army takes the place of the current one, with this player's army power and
		// costs, which take their saved values.
		PlayerArmyPower armyPower = Army.ArmyPower;
		PlayerArmyCosts armyCosts = Army.ArmyCosts;
		Army = definition.Army;
		Army.PlayerOwner = this;
		armyPower.LoadValues(definition, Army);
		armyCosts.LoadValues(definition, Army);
		Programs.LoadValues(definition);
	}

	/// <summary>
	/// Once every player has its values: the projects of the programs' second pass and the links
	/// to the other players. Without values loaded since the last pass it does nothing.
	/// </summary>
	public void LoadValuesNextPass()
	{
		if(loadedDefinition == null)
		{
			return;
		}
		Programs.LoadValuesSecondPass(loadedDefinition);
		CountriesProvider countries = GlobalManager.Instance.Countries;
		PlayerLiberator = countries.GetPlayerFromId(loadedDefinition.PlayerLiberatorId);
		PlayerOldOwner = countries.GetPlayerFromId(loadedDefinition.PlayerOldOwnerId);
		loadedDefinition = null;
	}

	/// <summary>
	/// Links each province and its map province again where the load left a link empty.
	/// </summary>
	public void RecoverEmptyMapProvinces()
	{
		MapContextView map = GlobalManager.Instance.WorldData.MapContextView;
		for(int i = 0; i < provinces.Count; i++)
		{
			PlayerProvince province = provinces[i];
			if(province.InstanceOnMap == null)
			{
				province.InstanceOnMap = map.GetMapProvinceFromId(province.Prov.id);
			}
			if(province.InstanceOnMap == null)
			{
				continue;
			}
			if(province.InstanceOnMap.PlayerProv == null)
			{
				province.InstanceOnMap.PlayerProv = province;
			}
			if(!provincesOnMap.Contains(province.InstanceOnMap))
			{
				provincesOnMap.Add(province.InstanceOnMap);
			}
		}
	}

	/// <summary>
	/// Effects' GDP, shared equally by the provinces; the totals follow.
	/// </summary>
	public void AddGDP(int value)
	{
		for(int i = 0; i < provinces.Count; i++)
		{
			provinces[i].GDP += (float)value / provinces.Count;
		}
		AfterChangeProvinceNumber();
	}

	/// <summary>
	/// Effects' population, shared equally by the provinces; the totals follow.
	/// </summary>
	public void AddPopulation(int value)
	{
		for(int i = 0; i < provinces.Count; i++)
		{
			provinces[i].Population += (float)value / provinces.Count;
		}
		AfterChangeProvinceNumber();
	}

	/// <summary>
	/// Effects' unrest, added to every province's current unrest.
	/// </summary>
	public void AddUnhappy(float value)
	{
		for(int i = 0; i < provinces.Count; i++)
		{
			provinces[i].CurrentUnhappy += value;
		}
	}
	public void AddScorePoints(int value) { ScorePoints.ParameterValue += value; }

	/// <summary>
	/// The month's score growth: the provinces' points and the own stock exchange's score income
	/// (both with the timeline multiplier), the block leader's integration bonus, then the bonus of
	/// the score rank. With a tooltip element it also fills that element's lines.
	/// </summary>
	public int GetCalculatedScoreGrowth(UpperMenuElement tooltip)
	{
		GlobalManager manager = GlobalManager.Instance;
		int fromProvinces = Mathf.CeilToInt(GetScoreFromProvinces() * manager.Countries.ScoreTimelineMultiplier);
		int fromStockExchange = Economy.StockExchange.EstimatedScoreIncome;
		int fromBlock = Mathf.CeilToInt(ScorePoints.ScoreBlockIntegrationBonus);
		int growth = fromProvinces + fromStockExchange + fromBlock;
		int fromRank = manager.RankingManager.GetScoreModifierByRank(CurrentScoreRank, growth);

		if(tooltip != null)
		{
			tooltip.AddTooltipLine((int)UpperMenuScore.IconTypes.provinceGrowth, fromProvinces);
			tooltip.AddTooltipLine((int)UpperMenuScore.IconTypes.StockExchange, fromStockExchange);
			tooltip.AddTooltipLine((int)UpperMenuScore.IconTypes.blockIntegrationPoints, fromBlock);
			tooltip.AddTooltipLine((int)UpperMenuScore.IconTypes.scoreFromScoreRank, fromRank);
		}

		return growth + fromRank;
	}

	/// <summary>
	/// A province can leave the country when the country owns it and it is not the capital.
	/// </summary>
	public bool CanGiveProvince(string provinceId)
	{
		PlayerProvince province = GetProvince(provinceId);
		return province != null && !province.IsCapitalProvince;
	}

	/// <summary>
	/// A province of the other country can be taken when it borders one of this country's
	/// provinces over land.
	/// </summary>
	public bool CanTakeProvinces(string provinceId, GlobalPlayer from)
	{
		return from != null && GetProvincesAdjacentTo(from).Exists(province => province.Prov.id == provinceId);
	}

	/// <summary>
	/// Hands the province over. updateNeighbours refreshes the neighbours and land borders at once
	/// (a bulk transfer does it once at its end); saveTransfer records the transfer for saves (a
	/// load replaying the records passes false). A country left without provinces is removed.
	/// </summary>
	public void GiveProvinceToOtherPlayer(GlobalPlayer to, PlayerProvince province, bool updateNeighbours, bool b, bool c, bool saveTransfer)
	{
		bool wasCapital = province.IsCapitalProvince;
		provinces.Remove(province);
		provincesOnMap.Remove(province.InstanceOnMap);
		Country.provinces.RemoveAll(index => index.nameID == province.Prov.id);
		if(OnProvinceGive != null)
		{
			OnProvinceGive(province);
		}
		province.Owner = to;
		to.AddPlayerProvince(province);
		to.AfterChangeProvinceNumber();

		CountriesProvider countries = GlobalManager.Instance.Countries;
		if(saveTransfer)
		{
			countries.AddGiveProvinceOperation(new CountriesProvider.GiveProvinceOperation(ID, to.ID, province.Prov.id));
		}
		if(updateNeighbours)
		{
			countries.UpdateNeighbours();
			GlobalManager.Instance.relations.UpdateLandBorders = true;
			GlobalManager.Instance.WorldData.MapContextView.DrawContext();
		}

		if(provinces.Count == 0)
		{
			countries.RemoveGlobalPlayer(this);
			return;
		}
		if(wasCapital)
		{
			CapialProvince = provinces[0].InstanceOnMap;
		}
		AfterChangeProvinceNumber();
	}

	/// <summary>
	/// Annexation: every province goes to the other country, the capital last.
	/// </summary>
	public void GiveAllProvincesToPlayer(GlobalPlayer to)
	{
		List<PlayerProvince> toGive = new List<PlayerProvince>(provinces);
		toGive.Sort((first, second) => first.IsCapitalProvince.CompareTo(second.IsCapitalProvince));
		for(int i = 0; i < toGive.Count; i++)
		{
			GiveProvinceToOtherPlayer(to, toGive[i], false, false, false, true);
		}
		GlobalManager.Instance.Countries.UpdateNeighbours();
		GlobalManager.Instance.relations.UpdateLandBorders = true;
		GlobalManager.Instance.WorldData.MapContextView.DrawContext();
	}

	/// <summary>
	/// A province's culture changed: separatism, which follows the cultures, is told, as when a
	/// culture joins the country (PlayerCustomSettings.AddCultureToCountry).
	/// </summary>
	public void NotifyProvinceCultureChanged(PlayerProvince province)
	{
		if(GlobalManager.Instance.Separatism != null)
		{
			GlobalManager.Instance.Separatism.OnCountryCultureChanged();
		}
	}
	/// <summary>
	/// A province's culture is acceptable when it is one of the country's cultures.
	/// </summary>
	public bool CheckIfCultureIsAcceptable(PlayerProvince province)
	{
		return Country.CultureInCountry(province.Prov.CurrentCulture);
	}

	/// <summary>
	/// One of the country's cultures, or null when it has none.
	/// </summary>
	public Culture GetRandomAcceptableCulture()
	{
		List<Culture> cultures = Country.CurrentCultures;
		if(cultures.Count == 0)
		{
			return null;
		}
		return cultures[UnityEngine.Random.Range(0, cultures.Count)];
	}

	/// <summary>
	/// An own province of an unacceptable culture takes one of the country's cultures.
	/// </summary>
	public void ChangeProvinceCultureToAcceptable(string provinceId)
	{
		PlayerProvince province = GetProvince(provinceId);
		if(province != null && !CheckIfCultureIsAcceptable(province))
		{
			Culture culture = GetRandomAcceptableCulture();
			if(culture != null)
			{
				province.ChangeCulture(culture);
			}
		}
	}

	/// <summary>
	/// The system the player had before its last change (null when none was set).
	/// </summary>
	public PoliticSystem PreviousPoliticSystem { get; private set; }

	/// <summary>
	/// Whether the events before the coming elections were already rolled.
	/// </summary>
	public bool ElectionEventsAlreadyRandomized { get; set; }

	public void SetPreviousPoliticSystem(PoliticSystem system)
	{
		PreviousPoliticSystem = system;
	}

	/// <summary>
	/// Recomputes the targets the next elections move the three system parameters towards (war
	/// and the other conditions changed).
	/// </summary>
	public void RefreshPoliticSystemParameters()
	{
		EconomyControl.CalculateValue();
		Control.CalculateValue();
		Militarism.CalculateValue();
	}

	/// <summary>
	/// Systems that ban elections may revoke the whole result.
	/// </summary>
	public bool CanRevokeAllVotingResult
	{
		get { return PoliticSystem.electionInfluence == PoliticSystem.ElectionInfluence.BanElection; }
	}

	/// <summary>
	/// Systems that ban parameters may revoke the change of one parameter.
	/// </summary>
	public bool CanRevokeOneParameterVotingResult
	{
		get { return PoliticSystem.electionInfluence == PoliticSystem.ElectionInfluence.BanParameter; }
	}

	/// <summary>
	/// Daily: the events before elections are rolled once DaysBeforeElections days before the
	/// voting month; from the voting month on (after the month's targets are computed) the player
	/// has to react: the human gets the voting window, a computer player's ElectionsHandler reacts.
	/// </summary>
	private void HandleElections()
	{
		GlobalManager gm = GlobalManager.Instance;
		Timer timer = gm.timer;
		if(!ElectionEventsAlreadyRandomized && timer.GetDaysToGivenMonth(MonthWhenWillBeVoting) <= gm.events.DaysBeforeElections)
		{
			ElectionEventsAlreadyRandomized = true;
			gm.events.HandlePlayerBeforeElections(this);
		}
		if(!ShouldReactElections && timer.GetCurentTimeInMonths() >= MonthWhenWillBeVoting)
		{
			ShouldReactElections = true;
			if(IsHumanPlayer)
			{
				UnityUiRoot.Instance.VotingWindow.Show(this);
			}
		}
	}

	/// <summary>
	/// Settles the elections: each system parameter moves by its change in this election, except
	/// the revoked one (none for All). Revoking fires the political system's ignore event (voting
	/// or parameter). Then the system follows the new values and the next voting month is set.
	/// </summary>
	public void ApplyVotingResults(VotingRules.ParametersTypeForRevoke revoke)
	{
		VotingRules voting = GlobalManager.Instance.voting;
		ShouldReactElections = false;
		ElectionEventsAlreadyRandomized = false;
		if(revoke == VotingRules.ParametersTypeForRevoke.All)
		{
			voting.PlayerIgnoredVoting(this);
		}
		else
		{
			if(revoke != VotingRules.ParametersTypeForRevoke.EconomyControl)
			{
				EconomyControl.ApplyVotingResult();
			}
			if(revoke != VotingRules.ParametersTypeForRevoke.PersonalControl)
			{
				Control.ApplyVotingResult();
			}
			if(revoke != VotingRules.ParametersTypeForRevoke.Militarism)
			{
				Militarism.ParameterValue += Militarism.GetParameterChangeInNextElection();
			}
			if(revoke != VotingRules.ParametersTypeForRevoke.None)
			{
				voting.PlayerIgnoredParameter(this);
			}
		}
		PoliticSystem before = PoliticSystem;
		GetPoliticSystem();
		if(PoliticSystem != before)
		{
			SetPreviousPoliticSystem(before);
		}
		MonthWhenWillBeVoting = GlobalManager.Instance.timer.GetCurentTimeInMonths() + PoliticSystem.votingFrequency;
	}

	/// <summary>
	/// Adds value to this country's success modifier of the operation (a ProgramId), creating it
	/// on first use; SpyOperation.GetChanceToFailUseByPlayer adds it to the fail chance.
	/// </summary>
	public void ChangeSpyOperationModifier(string operationName, int value)
	{
		OperationSuccessMod mod = operationSucessMods.Find(m => m.operationName == operationName);
		if (mod == null)
		{
			mod = new OperationSuccessMod();
			mod.operationName = operationName;
			operationSucessMods.Add(mod);
		}
		mod.succesMod += value;
	}
	#endregion
}
