/*
 * Keeps one player's state for a single province: population, GDP, resources, the parts of
 * unhappiness, stock exchange income, weather, terrain, climate, and the built and in-progress
 * buildings. Load(Province) seeds a new instance from the global province definition, scales it by
 * the game start multipliers and rolls a climate, weather and terrain. Saving can go through
 * ISerializable (GetObjectData and the deserialization constructor) or a BinaryWriter/BinaryReader
 * pair; both write the same fields in the same order. Loading only stores IDs; LoadValues later
 * copies a loaded instance into a live one and turns those IDs into world objects. Unhappiness is
 * built by SetStaticUnheappy and CalculateUnhappy, summed in TotalUnhappyTarget, and moved toward
 * that target step by step in UpdateProvinceUnhappy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Prowincja należąca do gracza. Zawiera informacje na temat statystyk i ważności kultur oraz populacji gracza na danej prowincji 
/// </summary>
[Serializable()]
public class PlayerProvince : iSaver, ISerializable
{
	/// <summary>
	/// Upper clamp bound used by the GDP setter; the lower bound comes from the world economy.
	/// </summary>
	public const float MAX_GDP_VALUE = 1000000;
	/// <summary>
	/// Upper clamp bound used by the Population setter.
	/// </summary>
	public const float MAX_POPULATION_VALUE = 1000000;
    public string name;
    Province prov;//Tutaj odnosimy się do globalnej definicji prowincji!

    GlobalPlayer owner;
    ProvinceOnMap instanceOnMap;

    /// <summary>
    /// Static, so every province shares one cached economy reference; it is filled lazily by
    /// WorldEconmyManager and reset to null by Clear.
    /// </summary>
    static WorldEconomy worldEconmyManager;

    [SerializeField]
    float population = 10;
    [SerializeField]
    float gdp = 10;
	/// <summary>
	/// Null means no separatism, and both separatism modifiers then count as 0.
	/// </summary>
	Realpolitiks.Separatism.ProvinceSeparatism separatism;
    /// <summary>
    /// Dynamic unhappiness from taxes, control, unemployment, politics and war, rebuilt on each
    /// CalculateUnhappy call; it is not saved.
    /// </summary>
    [SerializeField]
    float unhappy;

    /// <summary>
    /// Sum of the culture and civilization penalties, set in SetStaticUnheappy; the two fields
    /// below keep those parts apart for display.
    /// </summary>
    [SerializeField]
    float unhappyStatic;
    [SerializeField]
    float unhappyDifferentCulture;
    [SerializeField]
    float unhappyDifferentCivilization;

    [SerializeField]
    float unhappyAdditional;

    /// <summary>
    /// The value actually applied to the province; it moves toward TotalUnhappyTarget only in
    /// limited steps.
    /// </summary>
    [SerializeField]
    float currentUnhappy;

    [SerializeField]
    int resources = 10;

    int stockExchangeIncome = 0;

    /// <summary>
    /// Game day at or after which UpdateActualWeather rolls a new weather; it starts at 0, so the
    /// first call always rolls.
    /// </summary>
    int dayWhenWeatherWillBeUpdated;

    /// <summary>
    /// Weather IDs read by the load paths; LoadValues reads them from the loaded source and turns
    /// them into weathersToChoose.
    /// </summary>
    List<string> weathersToChooseIds = new List<string>();
    List<Weather> weathersToChoose = new List<Weather>();
    /// <summary>
    /// Province ID read on load; LoadValues uses it on the loaded source to find the global
    /// Province.
    /// </summary>
    string savedProvinceID = string.Empty;
    /// <summary>
    /// Like the other *Id fields below, this is set only by the two load paths and read only from
    /// the source object in LoadValues.
    /// </summary>
    string currWeatherId;
    Weather currWeather;

    string currClimatId;
    Climate climat;

    string currTerrainId;
    Terrain actualTerrain;

    string savedCultureId = string.Empty;

	#region Save cons

	/// <summary>
	/// Key strings for SerializationInfo; renaming any of them makes saves written with the old key
	/// unreadable.
	/// </summary>
	const string ID = "ID";
	const string NAME = "NAME";
	const string POPULATION = "POPULATION";
	const string PROV_GDP = "PROV_GDP";

    const string UNHAPPY_STATIC = "UNHAPPY_STATIC";
    const string UNHAPPY_DIF_CULT = "UNHAPPY_DIF_CULT";
    const string UNHAPPY_DIF_CIV = "UNHAPPY_DIF_CIV";
    const string UNHAPPY_ADDITIONAL = "UNHAPPY_ADDITIONAL";

    const string UNHAPPY_CURRENT = "UNHAPPY_CURRENT";

    const string RESOURCES = "RESOURCES";
    const string STOCK_EXCHANGE = "STOCK_EXCHANGE";

    const string DAY_WHEN_WEATHER_UPDATE = "DAY_WHEN_WEATHER_UPDATE";

    const string CUR_WEATHER = "CUR_WEATHER";
    const string CUR_TERRAIN = "CUR_TERRAIN";
    const string CUR_CLIMAT = "CUR_CLIMAT";

    const string CURRENT_CULTURE = "CURRENT_CULTURE";

    
    const string WEATHER_NR = "WEATHER_NR";

    /// <summary>
    /// Format for per-entry weather keys, filled with the list index: entry 2 is stored as
    /// "WEATHER2".
    /// </summary>
    const string WEATHER = "WEATHER{0}";

	#endregion;

    public PlayerProvince() : base()
    {
    }

    /// <summary>
    /// Reads values in the same key set that GetObjectData writes. The result holds only IDs and
    /// plain numbers (prov, weather, terrain and climate stay null), so it is meant to be passed as
    /// the source to LoadValues. Field initializers have already run, so the weather ID list exists
    /// before it is filled.
    /// </summary>
    public PlayerProvince(SerializationInfo info, StreamingContext context)
    {
		savedProvinceID = info.GetString(ID);
		name = info.GetString(NAME);
		population = info.GetSingle(POPULATION);
		gdp = info.GetSingle(PROV_GDP);
        unhappyStatic = info.GetSingle(UNHAPPY_STATIC);
        unhappyDifferentCulture = info.GetSingle(UNHAPPY_DIF_CULT);
        unhappyDifferentCivilization = info.GetSingle(UNHAPPY_DIF_CIV);
        unhappyAdditional = info.GetSingle(UNHAPPY_ADDITIONAL);
        currentUnhappy = info.GetSingle(UNHAPPY_CURRENT);
		resources = info.GetInt32(RESOURCES);

        stockExchangeIncome = info.GetInt32(STOCK_EXCHANGE);

        dayWhenWeatherWillBeUpdated = info.GetInt32(DAY_WHEN_WEATHER_UPDATE);

        // PROVINCE_SCORE is declared further down with the building keys.
        SavedProvinceScore = info.GetInt32(PROVINCE_SCORE);

        currWeatherId = info.GetString(CUR_WEATHER);
        currTerrainId = info.GetString(CUR_TERRAIN);
        currClimatId = info.GetString(CUR_CLIMAT);

        savedCultureId = info.GetString(CURRENT_CULTURE);

        int weatherLenght = info.GetInt32(WEATHER_NR);
        for (int i = 0; i < weatherLenght; i++)
        {
            string id = info.GetString(string.Format(WEATHER, i.ToString()));
            weathersToChooseIds.Add(id);
        }

        // Processes are read before finished buildings, matching the order GetObjectData writes
        // them in.
        LoadBuildingsProcess(info);
        LoadBuildings(info);
    }

    #region Properties

    public Province Prov
    {
        get
        {
            return prov;
        }

        set
        {
            prov = value;
        }
    }

    public GlobalPlayer Owner
    {
        get
        {
            return owner;
        }

        set
        {
            owner = value;
        }
    }

    public ProvinceOnMap InstanceOnMap
    {
        get
        {
            return instanceOnMap;
        }

        set
        {
            instanceOnMap = value;
        }
    }

    /// <summary>
    /// Lazy getter that pulls the economy from GlobalManager the first time it is needed, so the
    /// Population and GDP setters need GlobalManager.Instance.economy to exist.
    /// </summary>
    WorldEconomy WorldEconmyManager
    {
        get
        {
            if (worldEconmyManager == null)
            {
                worldEconmyManager = GlobalManager.Instance.economy;
            }
            return worldEconmyManager;
        }
    }

	public Realpolitiks.Separatism.ProvinceSeparatism Separatism
	{
		get
		{
			return separatism;
		}

		set
		{
			separatism = value;
		}
	}

	public float Population
    {
        get
        {
            return population;
        }

        set
        {
            // Clamped between the economy's minimum and MAX_POPULATION_VALUE; for example, with a
            // minimum of 100, setting 50 stores 100 and setting 2,000,000 stores 1,000,000.
            // LoadValues and the load paths write the field directly and skip this clamp.
            population = Mathf.Clamp(value, WorldEconmyManager.provinceMinPopulationValue, MAX_POPULATION_VALUE);
        }
    }

    public float GDP
    {
        get
        {
            return gdp;
        }

        set
        {
            // Clamped between the economy's minimum GDP and MAX_GDP_VALUE, like Population.
            gdp = Mathf.Clamp(value, WorldEconmyManager.provinceMinGDPValue, MAX_GDP_VALUE);
        }
    }

    public float UnhappyStatic
    {
        get
        {
            return unhappyStatic;
        }

        set
        {
            unhappyStatic = value;
        }
    }

    public float UnhappyDifferentCulture
    {
        get
        {
            return unhappyDifferentCulture;
        }

        private set
        {
            unhappyDifferentCulture = value;
        }
    }

    public float UnhappyDifferentCivilization
    {
        get
        {
            return unhappyDifferentCivilization;
        }

        private set
        {
            unhappyDifferentCivilization = value;
        }
    }

    public float UnhappyAdditional
    {
        get
        {
            return unhappyAdditional;
        }

        set
        {
            unhappyAdditional = value;
        }
    }

	public float SeparatismLevelAnxiety
	{
		get
		{
			if (Separatism != null)
			{
				return Separatism.GetAnxietyModifier();
			}
			return 0;
		}
	}

	public float CultureConversionProcess
	{
		get
		{
			if (Separatism != null)
			{
				return Separatism.GetConversionModifier();
			}
			return 0;
		}
	}

    public float TotalUnhappyTarget
    {
        get
        {
            // Sums the static, dynamic, additional and separatism parts plus the owner's
            // country-wide extra, then clamps to [-1, 1]; for example, 0.15 + 0.3 + 0 + 0.1 + 0 +
            // 0.05 = 0.6. It needs a non-null Owner, since Owner.TotalUnhappy is read
            // unconditionally.
            return Mathf.Clamp(UnhappyStatic + unhappy + UnhappyAdditional + SeparatismLevelAnxiety + CultureConversionProcess + Owner.TotalUnhappy.AdditionalUnhappy, -1f, 1f);
        }
    }

    public float CurrentUnhappy
    {
        get
        {
            return currentUnhappy;
        }

        set
        {
            // Setter range is [-1, 1], while UpdateProvinceUnhappy clamps the field directly to
            // [0, 1].
            currentUnhappy = Mathf.Clamp(value, -1f, 1f);
        }
    }

    public int Resources
    {
        get
        {
            return resources;
        }
        set
        {
            // Negative input is stored as 0.
            resources = Mathf.Max(0, value);
        }
    }

	public int SavedProvinceScore
	{
		// Set only when loading; LoadValues copies it onto the global province's scorePoints, and
		// saving writes prov.scorePoints, not this property.
		get; private set;
	}

    /// <summary>
    /// Czy interesująca nas prowincja jest również stolicą
    /// </summary>
    [SerializeField]
    public bool IsCapitalProvince
    {
        get
        {
            if (Owner == null)
            {
                return false;
            }
            // Reference comparison with the owner's capital map object, so it depends on
            // InstanceOnMap having been assigned.
            return Owner.CapialProvince == instanceOnMap;
        }
    }

    /// <summary>
    /// Ile dodatkowych pieniędzy da prowincja stolicy dla danego Stock Exchange
    /// </summary>
    public int StockExchangeIncome
    {
        get
        {
            return stockExchangeIncome;
        }
        set
        {
            // Written for every owned province by CalculateStockExchange; negative values become
            // 0.
            stockExchangeIncome = Mathf.Max(0, value);
        }
    }

    public string SavedProvinceID
    {
        get
        {
            return savedProvinceID;
        }
    }

    public Weather CurrWeather
    {
        get
        {
            return currWeather;
        }
    }

    public Terrain ActualTerrain
    {
        get
        {
            return actualTerrain;
        }
    }

    public string SavedCultureId
    {
        get
        {
            return savedCultureId;
        }

        set
        {
            savedCultureId = value;
        }
    }

    #endregion

    #region Building Process/Variables
    /// <summary>
    /// Finished buildings; at most one entry per building ID while entries come through
    /// CanStartBuilding.
    /// </summary>
    List<ProvinceBuilding> buildingsList = new List<ProvinceBuilding>();
    public List<ProvinceBuilding> BuildingsList
    {
        get
        {
            return buildingsList;
        }
    }
    /// <summary>
    /// Buildings under construction; CanStartBuilding refuses a new one while this list has any
    /// entry, so normally it holds at most one.
    /// </summary>
    List<ProvinceBuildingProcess> buildingProcessList = new List<ProvinceBuildingProcess>();
    public List<ProvinceBuildingProcess> BuildingProcessList
    {
        get
        {
            return buildingProcessList;
        }
    }
    #endregion 

    /// <summary>
    /// Detaches the province from its owner, map object and separatism, and empties both building
    /// lists. Resetting the static economy cache affects every province; the next access to
    /// WorldEconmyManager fetches it again.
    /// </summary>
    public void Clear()
    {
        this.Owner = null;
        this.instanceOnMap = null;

        worldEconmyManager = null;
        separatism = null;
        buildingsList.Clear();
        buildingProcessList.Clear();
    }

    public void Load(Province province)
    {
        GameStartData others = GlobalManager.Instance.Data.others;

        prov = province;

        // Goes through the clamping setters, so the base values times the start multipliers are
        // still kept inside the economy limits.
        Population = province.population * others.provincePopulationMultiplayer;
        GDP = province.baseGDP * others.provinceGdpMultiplayer;

        // The economy multiplier is cast to int before multiplying, so 1.5 counts as 1 and 0.5
        // makes the resources 0.
        Resources = province.resources * (int)GlobalManager.Instance.economy.resourcesInProvinceMultiplayer;

        //Klimat
        climat = GlobalManager.Instance.WorldData.GetClimate(prov.climateID);
        if (climat == null)
        {
            Debug.Log("Province " + prov.id + " haven't any climat");
            // Falls back to the first climate in the game data so that weather selection below
            // always has a climate.
            climat = GlobalManager.Instance.Data.climates[0];
        }
        // Day 0 is always at or past the default update day, so this picks a first weather and
        // schedules the next change.
        UpdateActualWeather(0);
        // Runs after prov is set, because the terrain roll reads prov's terrain lists.
        SetRandomPorvinceTerrain();

        name = Prov.interialName;
    }

	public void StartNew()
	{
	}

    public bool CanStartBuilding(ProvinceBuilding buildingDefinition, bool ignoreCosts = false)
    {
        return CanStartBuilding(this.Owner, buildingDefinition, ignoreCosts);
    }

    /// <summary>
    /// A building is refused if the definition or player is missing, the building already exists or
    /// is in progress, the player lacks its project, or any other construction is running in this
    /// province. Only then are costs checked, unless ignoreCosts is true.
    /// </summary>
    public bool CanStartBuilding(GlobalPlayer player, ProvinceBuilding buildingDefinition, bool ignoreCosts = false)
    {
        if (buildingDefinition == null || player == null || IsBuildingActive(buildingDefinition.BuildingId) || IsBuildingInProcess(buildingDefinition.BuildingId) || buildingDefinition.IsMissingProject(player))
        {
            return false;
        }

        if (this.BuildingProcessList.Count > 0)
        {
            return false;
        }

        if (!ignoreCosts)
        {
            return buildingDefinition.CanAfford(player);
        }
        else
        {
            return true;
        }
    }

    public bool IsBuildingActive(string buildingId)
    {
        ProvinceBuilding building = this.GetBuilding(buildingId);
        return !(building == null);
    }

    public bool IsBuildingInProcess(string buildingId)
    {
        ProvinceBuildingProcess buildingInProcess = this.GetBuildingInProcess(buildingId);
        return !(buildingInProcess == null);
    }

    public ProvinceBuilding GetBuilding(string buildingId)
    {
        // List.Find returns null when no entry matches, which IsBuildingActive treats as not
        // built.
        ProvinceBuilding building = this.BuildingsList.Find((ProvinceBuilding obj) => { return obj.BuildingId == buildingId; });
        return building;
    }

    public ProvinceBuildingProcess GetBuildingInProcess(string buildingId)
    {
        // Matches on the definition held by each process; null means nothing with that ID is in
        // progress.
        return this.BuildingProcessList.Find((ProvinceBuildingProcess obj) => { return obj.BuildingDefinition.BuildingId == buildingId; });
    }

    public void SaveState(BinaryWriter bw)
    {
    }

    public void LoadState(BinaryReader br)
    {

    }

    /// <summary>
    /// Rebuilds the culture and civilization penalties from scratch. Each applies when the owner's
    /// country does not contain the province's current culture or civilization; for example,
    /// penalties of 0.1 and 0.05 both applying give unhappyStatic 0.15. If any guarded reference is
    /// null, nothing changes and the previous values stay.
    /// </summary>
    public void SetStaticUnheappy()
    {
        if (prov != null && GlobalManager.Instance != null && GlobalManager.Instance.relations != null && Owner != null)
        {
			unhappyStatic = 0;
            UnhappyDifferentCulture = 0;
            UnhappyDifferentCivilization = 0;
			Culture cult = prov.CurrentCulture;
			Civilization civ = prov.CurrentCivilization;
			RelationManager relations = GlobalManager.Instance.relations;
			if (!Owner.Country.CultureInCountry(cult))
			{
                float difCulture = Owner.TotalUnhappy.DifferentCultureUnhappyValue;
				unhappyStatic += difCulture;
                UnhappyDifferentCulture += difCulture;
			}
			if (!Owner.Country.CivilizationInCountry(civ))
			{
                float difCiv = Owner.TotalUnhappy.DifferentCivilizationUnhappyValue;
                unhappyStatic += difCiv;
                UnhappyDifferentCivilization += difCiv;
            }
		}
    }

    /// <summary>
    /// Rebuilds the dynamic part from the owner's tax rate, control, unemployment above the
    /// development level's threshold, political dissent and war exhaustion. It needs a non-null
    /// Owner. It returns the stored CurrentUnhappy, not the value just computed; the new part takes
    /// effect through TotalUnhappyTarget.
    /// </summary>
    public float CalculateUnhappy()
    {
        unhappy = GlobalManager.Instance.economy.GetUnheappyModFromTaxes(Owner.Economy.TaxRate.FloatValue);
        unhappy += GlobalManager.Instance.voting.GetUnheappyMod(Owner.Control.ParameterValueClamped);

        if (Owner.Economy.Unemployment.ParameterValue > Owner.Economy.EconomicDevelopment.EDLevel.hightUnemployesLevel)
        {
            unhappy += GlobalManager.Instance.economy.hightUneployesUnheappyMod;
        }

        unhappy += Owner.PoliticSystem.populationDissent;
        unhappy += GlobalManager.Instance.war.GetWarExhaustionToUnhappyModifier(Owner);

        return CurrentUnhappy;
    }

    public void UpdateProvinceUnhappy()
    {
        GameStartData others = GlobalManager.Instance.Data.others;
        // The change happens only on ticks where the timer hits the configured period, so
        // unhappiness drifts at a fixed pace instead of jumping.
        if (GlobalManager.Instance.timer.IsIntervalueHit(others.unhappyChangeLimitTimePeroid) && Owner != null)
        {
            float remainingValue = TotalUnhappyTarget - currentUnhappy;
            // The step is the remaining distance, capped at the per-period limit and keeping its
            // sign. With target 0.5, current 0.2 and a limit of 0.1, the step is +0.1 and current
            // becomes 0.3; with a distance of 0.04 the step is the full 0.04.
            float currentLimitationStepValue = Mathf.Sign(remainingValue) * Mathf.Min(Mathf.Abs(remainingValue), others.unhappyChangeOverPeroid);
            currentUnhappy += currentLimitationStepValue;
            currentUnhappy = Mathf.Clamp01(currentUnhappy);
        }
    }

    public string GetPopulationStr()
    {
        // Shows population divided by 100 with no decimals; for example, 12345 becomes "123".
        return (population * 0.01f).ToString("F0");
    }

    public string GetUnheappyStr()
    {
        // Shows unhappiness as a whole percentage; for example, 0.257 becomes "26%".
        return (CurrentUnhappy * 100f).ToString("F0") + "%";
    }

    public void UpdateActualWeather(int currDay)
    {
        if (currDay >= dayWhenWeatherWillBeUpdated)
        {
            // Unity's int Random.Range excludes the maximum, so the interval runs from min to max
            // minus 1 days.
            int daysToUpdate = UnityEngine.Random.Range(GlobalManager.Instance.Data.others.daysBetweenWeaterChangesMin, GlobalManager.Instance.Data.others.daysBetweenWeaterChangesMax);
            dayWhenWeatherWillBeUpdated = currDay + daysToUpdate;
            CheckForWeater();
        }
    }

    /// <summary>
    /// Collects the climate's weathers whose month range includes the current month (both ends
    /// included) and picks one at random. At least one entry must cover the month; with none,
    /// indexing the empty list throws. It needs climat to be set.
    /// </summary>
    void CheckForWeater()
    {
        int currProvinceMonth = GlobalManager.Instance.timer.GetCurentMonth();

        weathersToChoose.Clear();

        for (int i = 0; i < climat.weatherData.Count; i++)
        {
            if (currProvinceMonth >= climat.weatherData[i].startTime && currProvinceMonth <= climat.weatherData[i].endTime)
            {
                weathersToChoose.Add(climat.weatherData[i].currentWeather);
            }
        }
        currWeather = weathersToChoose[UnityEngine.Random.Range(0, weathersToChoose.Count)];
    }

    /// <summary>
    /// Updates the global province's culture ID, culture object and civilization first, then has
    /// the owner react and recompute static unhappiness, so Owner must not be null.
    /// </summary>
    public void ChangeCulture(Culture newCulture)
	{
        Prov.cultureID = newCulture.id;
        Prov.CurrentCulture = newCulture;
		Prov.CurrentCivilization = newCulture.CurrentCivilization;
        Owner.NotifyProvinceCultureChanged(this);
        Owner.CalculateStaticUnhappy();
    }

    /// <summary>
    /// Picks a terrain by weighted chance: participation weights add up until the running total
    /// passes a random value in [0, 1]. With weights 0.3 and 0.7 and a roll of 0.5, the total is
    /// 0.3 after the first entry and 1.0 after the second, so the second terrain wins. If the
    /// weights never pass the roll, actualTerrain keeps its previous value.
    /// </summary>
    public void SetRandomPorvinceTerrain()
    {
        string terrainId = string.Empty;
        float checkedValue = UnityEngine.Random.value;
        float currValue = 0;

        // A single terrain is used directly, without rolling.
        if (prov.Terrains.Count == 1)
        {
            actualTerrain = prov.Terrains[0];
            return;
        }

        for (int i = 0; i < prov.terrainTypes.Count; i++)
        {
            currValue += prov.terrainTypes[i].participation;
            if (currValue > checkedValue)
            {
                terrainId = prov.terrainTypes[i].terrainID;
                break;
            }
        }
        if (terrainId != string.Empty)
        {
            actualTerrain = GlobalManager.Instance.WorldData.GetTerrain(terrainId);
        }
    }

    /// <summary>
    /// Returns the current terrain's modifier entry for this unit and side, or null if there is
    /// none. It needs ActualTerrain to be set.
    /// </summary>
    public Terrain.UnitBattleModifier GetTerrainModifierForUnits(string unitId, bool asAttacker)
    {
        List<Terrain.UnitBattleModifier> battleModifiers = null;
        if (asAttacker)
        {
            battleModifiers = this.ActualTerrain.attackerBattleModyfier;
        }
        else
        {
            battleModifiers = this.ActualTerrain.defenderBattleModyfier;
        }

        Terrain.UnitBattleModifier currentModifier = battleModifiers.Find((Terrain.UnitBattleModifier modifier) => { return modifier.unitID == unitId; });
        return currentModifier;
    }

    /// <summary>
    /// Like the terrain lookup, but uses the current weather's lists, so CurrWeather must be set.
    /// </summary>
    public Terrain.UnitBattleModifier GetWeatherModifierForUnits(string unitId, bool asAttacker)
    {
        List<Terrain.UnitBattleModifier> battleModifiers = null;
        if (asAttacker)
        {
            battleModifiers = this.CurrWeather.attackerBattleModyfier;
        }
        else
        {
            battleModifiers = this.CurrWeather.defenderBattleModyfier;
        }

        Terrain.UnitBattleModifier currentModifier = battleModifiers.Find((Terrain.UnitBattleModifier modifier) => { return modifier.unitID == unitId; });
        return currentModifier;
    }

    /// <summary>
    /// Uses the global province's most common terrain instead of the rolled one.
    /// </summary>
    public Terrain.UnitBattleModifier GetMostCommonTerrainModifierForUnits(string unitId, bool asAttacker)
    {
        List<Terrain.UnitBattleModifier> battleModifiers = null;
        if (asAttacker)
        {
            battleModifiers = this.Prov.MostCommonTerrain.attackerBattleModyfier;
        }
        else
        {
            battleModifiers = this.Prov.MostCommonTerrain.defenderBattleModyfier;
        }

        Terrain.UnitBattleModifier currentModifier = battleModifiers.Find((Terrain.UnitBattleModifier modifier) => { return modifier.unitID == unitId; });
        return currentModifier;
    }

    /// <summary>
    /// Domyślnie dostajemy pieniążki ze stockexchange, atrakcja musi być większa niż 0
    /// </summary>
    /// <param name="stockOwner"></param>
    /// <param name="attracionFactorValue"></param>
    /// <returns></returns>
    public int CalculateStockExchange(GlobalPlayer stockOwner, out float attracionFactorValue, bool isCapital = true)
    {
        // Only the owner's capital earns stock exchange income; any other province returns 0 and
        // leaves the stored incomes as they are.
        if (InstanceOnMap != Owner.CapialProvince)
        {
            attracionFactorValue = 0;
            return 0;
        }
        PlayerStockExchange ownerPlayerExchange = Owner.Economy.StockExchange;
        PlayerStockExchange sessionOwnerPlayerExchange = stockOwner.Economy.StockExchange;

        float atrakcja;
        // Looks up how attractive stockOwner's exchange is in the owner's exchange attraction
        // table; a missing entry counts as 0.
        Dictionary<PlayerStockExchange, StockExchangeAttractionContainer> dict = ownerPlayerExchange.AttractionFactors;
        if (dict.ContainsKey(stockOwner.Economy.StockExchange))
        {
            atrakcja = dict[stockOwner.Economy.StockExchange].AttractionFactorValue;
        }
        else
        {
            atrakcja = 0;
        }

        // Income equals owner GDP times this exchange's share of the global attraction times the
        // GDP participation rate, rounded down. For example, GDP 1000, attraction 20 out of 100
        // (0.2) and participation 0.5 give 100. Negative shares count as 0.
        float attracionFactor = atrakcja / ownerPlayerExchange.GlobalStockAttraction;
        if (attracionFactor < 0)
        {
            attracionFactor = 0;
        }
        int finalValue = 0;
        float gdpParticype = ownerPlayerExchange.StockManager.GdpParticipationToMoney;
        int ownerGdp = Owner.Economy.GDP.ParameterValue;
        finalValue = Mathf.FloorToInt(ownerGdp * attracionFactor * gdpParticype);
        finalValue = Mathf.Clamp(finalValue, 0, int.MaxValue);

        // Stores the same income in every province of the owner, not only the capital.
        for (int i = 0; i < Owner.Provinces.Count; i++)
        {
            Owner.Provinces[i].StockExchangeIncome = finalValue;
        }

        attracionFactorValue = attracionFactor;
        return finalValue;
    }

	/// <summary>
	/// Copies saved state from a loaded instance into this live one. It sets numbers directly,
	/// bypassing the setter clamps, and resolves the saved weather, terrain, climate, province and
	/// culture IDs. An ID that resolves to null keeps the current value. Owner must already be set,
	/// because ChangeCulture and the notification loop use it.
	/// </summary>
	public void LoadValues(PlayerProvince source)
	{
		name = source.name;
		population = source.population;
		gdp = source.gdp;

        unhappyStatic = source.unhappyStatic;
        unhappyDifferentCulture = source.unhappyDifferentCulture;
        unhappyDifferentCivilization = source.unhappyDifferentCivilization;
        unhappyAdditional = source.unhappyAdditional;

        currentUnhappy = source.currentUnhappy;

		resources = source.resources;
        stockExchangeIncome = source.stockExchangeIncome;
        dayWhenWeatherWillBeUpdated = source.dayWhenWeatherWillBeUpdated;

        SavedCultureId = source.SavedCultureId;

        WorldDataProvider provider = GlobalManager.Instance.WorldData;
        Weather currWeather = provider.GetWeather(source.currWeatherId);
        if (currWeather != null)
        {
            this.currWeather = currWeather;
        }
        Terrain currTerrain = provider.GetTerrain(source.currTerrainId);
        if (currTerrain != null)
        {
            actualTerrain = currTerrain;
        }
        Climate currClimat = provider.GetClimate(source.currClimatId);
        if (currClimat != null)
        {
            climat = currClimat;
        }

        // Weather IDs that no longer exist are dropped, so the list can come back shorter than it
        // was saved.
        weathersToChoose.Clear();
        for (int i = 0; i < source.weathersToChooseIds.Count; i++)
        {
            Weather weather = provider.GetWeather(source.weathersToChooseIds[i]);
            if (weather != null)
            {
                weathersToChoose.Add(weather);
            }
        }

        Province currProvince = GlobalManager.Instance.WorldData.GetProvince(source.savedProvinceID);
        if (currProvince != null)
        {
            prov = currProvince;
			// The saved score is applied only when the province ID resolves.
			this.SavedProvinceScore = source.SavedProvinceScore;
			prov.scorePoints = SavedProvinceScore;
		}

		Culture cult = provider.GetCulture(SavedCultureId);
        if (cult != null)
        {
			ChangeCulture(cult);
		}

        BuildingProcessList.Clear();
        BuildingsList.Clear();
        // Takes the source's building objects themselves instead of making copies, and then points
        // each process at this province.
        BuildingProcessList.AddRange(source.BuildingProcessList);
        BuildingsList.AddRange(source.BuildingsList);
        for (int i = 0; i < BuildingProcessList.Count; i++)
        {
            BuildingProcessList[i].TargetProvince = this;
            if (Owner.IsHumanPlayer)
            {
                GlobalManager.Instance.notificationCenter.PushNotification(new ProvinceBuildingNotification(BuildingProcessList[i]));
            }
        }
    }

    #region Serialize/Deserialize
    /// <summary>
    /// Writes every value under fixed keys. It needs prov, the current weather, terrain, climate
    /// and culture to be non-null, since their IDs are read without checks.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		// Serialize the object data.
		info.AddValue(ID, prov.id); 
		info.AddValue(NAME, this.name);
		info.AddValue(POPULATION, this.population);
		info.AddValue(PROV_GDP, this.gdp);
        info.AddValue(UNHAPPY_STATIC, this.unhappyStatic);
        info.AddValue(UNHAPPY_DIF_CULT, this.unhappyDifferentCulture);
        info.AddValue(UNHAPPY_DIF_CIV, this.unhappyDifferentCivilization);
        info.AddValue(UNHAPPY_ADDITIONAL, this.unhappyAdditional);
        info.AddValue(UNHAPPY_CURRENT, currentUnhappy);
		info.AddValue(RESOURCES, this.resources);

        info.AddValue(STOCK_EXCHANGE, this.stockExchangeIncome);

        info.AddValue(DAY_WHEN_WEATHER_UPDATE, this.dayWhenWeatherWillBeUpdated);

        info.AddValue(PROVINCE_SCORE, prov.scorePoints);

        info.AddValue(CUR_WEATHER, this.currWeather.id);
        info.AddValue(CUR_TERRAIN, this.actualTerrain.id);
        info.AddValue(CUR_CLIMAT, this.climat.id);

        info.AddValue(CURRENT_CULTURE, Prov.CurrentCulture.id);

        // The count is written first, so the reader knows how many indexed keys to read.
        info.AddValue(WEATHER_NR, weathersToChoose.Count);
        for (int i = 0; i < weathersToChoose.Count; i++)
        {
            info.AddValue(string.Format(WEATHER, i.ToString()), weathersToChoose[i].id);
        }

        // Processes go before buildings, the same order the deserialization constructor reads them
        // in.
        SaveProcessList(info);
        SaveBuildingsList(info);
    }

    /// <summary>
    /// This method is called during loading or start new game, importans are starting variables for new game. OBJECT WILL BE LOADED FROM THIS METHOD
    /// </summary>
    internal void LoadObject(BinaryReader reader)
    {
        // Reads in exactly the order SaveObject writes; any added, removed or reordered field must
        // change both methods together, or every later value is misread.
        savedProvinceID = reader.ReadString();
        name = reader.ReadString();
        population = reader.ReadSingle();
        gdp = reader.ReadSingle();

        unhappyStatic = reader.ReadSingle();
        unhappyDifferentCulture = reader.ReadSingle();
        unhappyDifferentCivilization = reader.ReadSingle();

        unhappyAdditional = reader.ReadSingle();
        currentUnhappy = reader.ReadSingle();
        resources = reader.ReadInt32();

        stockExchangeIncome = reader.ReadInt32();

        dayWhenWeatherWillBeUpdated = reader.ReadInt32();

        SavedProvinceScore = reader.ReadInt32();

        currWeatherId = reader.ReadString();
        currTerrainId = reader.ReadString();
        currClimatId = reader.ReadString();

        savedCultureId = reader.ReadString();

        int weatherLenght = reader.ReadInt32();
        for (int i = 0; i < weatherLenght; i++)
        {
            string id = reader.ReadString();
            weathersToChooseIds.Add(id);
        }

        // Processes come before buildings, matching SaveObject.
        LoadBuildingsProcess(reader);
        LoadBuildings(reader);
    }

    /// <summary>
    /// Binary twin of GetObjectData, with the same needs for non-null references and the same field
    /// order as LoadObject.
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {
        writer.Write(prov.id);
        writer.Write(this.name);
        writer.Write(this.population);
        writer.Write(this.gdp);
        writer.Write(this.unhappyStatic);

        writer.Write(this.unhappyDifferentCulture);
        writer.Write(this.unhappyDifferentCivilization);

        writer.Write(this.unhappyAdditional);

        writer.Write(currentUnhappy);
        writer.Write(this.resources);
        writer.Write(this.stockExchangeIncome);

        writer.Write(this.dayWhenWeatherWillBeUpdated);
        writer.Write(prov.scorePoints);

        writer.Write(currWeather.id);
        writer.Write(actualTerrain.id);
        writer.Write(climat.id);

        writer.Write(Prov.CurrentCulture.id);

        writer.Write(weathersToChoose.Count);
        for (int i = 0; i < weathersToChoose.Count; i++)
        {
            writer.Write(weathersToChoose[i].id);
        }

        SaveProcessList(writer);
        SaveBuildingsList(writer);
    }

    /// <summary>
    /// Writes a count, then one building ID and time-to-end pair per process, which
    /// LoadBuildingsProcess(BinaryReader) reads back.
    /// </summary>
    void SaveProcessList(BinaryWriter writer)
    {
        int processLenght = BuildingProcessList.Count;
        writer.Write(processLenght);
        for (int i = 0; i < processLenght; i++)
        {
            string indexStr = i.ToString();
            ProvinceBuildingProcess process = BuildingProcessList[i];

            writer.Write(process.BuildingDefinition.BuildingId);
            writer.Write(process.TimeToEnd);
        }
    }

    /// <summary>
    /// Keyed version: a count, then PROCESS_ID_i and PROCESS_TIME_TO_END_i for each index i.
    /// </summary>
    void SaveProcessList(SerializationInfo info)
    {

        int processLenght = BuildingProcessList.Count;
        info.AddValue(BUILDING_PROCESS_COUNT, processLenght);
        for (int i = 0; i < processLenght; i++)
        {
            string indexStr = i.ToString();
            ProvinceBuildingProcess process = BuildingProcessList[i];

            info.AddValue(string.Format(PROCESS_ID, indexStr), process.BuildingDefinition.BuildingId);
            info.AddValue(string.Format(PROCESS_TIME_TO_END, indexStr), process.TimeToEnd);
        }
    }

    /// <summary>
    /// Writes a count followed by one building ID per finished building.
    /// </summary>
    void SaveBuildingsList(BinaryWriter writer)
    {
        int buildingsLenght = BuildingsList.Count;
        writer.Write(buildingsLenght);
        for (int i = 0; i < buildingsLenght; i++)
        {
            string indexStr = i.ToString();
            ProvinceBuilding building = BuildingsList[i];
            writer.Write(building.BuildingId);
        }
    }

    /// <summary>
    /// Keyed version: a count, then BUILDING_ID_i for each index i.
    /// </summary>
    void SaveBuildingsList(SerializationInfo info)
    {
        int buildingsLenght = BuildingsList.Count;
        info.AddValue(BUILDINGS_COUNT, buildingsLenght);
        for (int i = 0; i < buildingsLenght; i++)
        {
            string indexStr = i.ToString();
            ProvinceBuilding building = BuildingsList[i];
            info.AddValue(string.Format(BUILDING_ID, indexStr), building.BuildingId);
        }
    }

    #endregion Serialize/Deserialize

    #region Building Consts

    const string PROVINCE_SCORE = "PROVINCE_SCORE";

    const string BUILDING_PROCESS_COUNT = "BUILDING_PROCESS_COUNT";
    const string PROCESS_ID = "PROCESS_ID_{0}";
    const string PROCESS_TIME_TO_END = "PROCESS_TIME_TO_END_{0}";

    /// <summary>
    /// The key string itself is what saves store, so it must stay as it is for existing saves to
    /// load.
    /// </summary>
    const string BUILDINGS_COUNT = "BUILDINGS_COUNT_COUNT";
    const string BUILDING_ID = "BUILDING_ID_{0}";

    #endregion Building Consts

    #region Buildings

    /// <summary>
    /// Rebuilds finished buildings as new instances from the building manager's definitions; IDs
    /// the manager no longer knows are skipped without error.
    /// </summary>
    void LoadBuildings(SerializationInfo info)
    {
        BuildingsList.Clear();
        int buildingsLenght = info.GetInt32(BUILDINGS_COUNT);
        BuildingsManager buildingManager = GlobalManager.Instance.Buildings;
        for (int i = 0; i < buildingsLenght; i++)
        {
            string indexStr = i.ToString();
            string buildingId = info.GetString(string.Format(BUILDING_ID, indexStr));

            ProvinceBuilding definition = buildingManager.GetBuilding(buildingId);
            if (definition != null)
            {
                ProvinceBuilding building = new ProvinceBuilding(definition);
                BuildingsList.Add(building);
            }
        }
    }

    /// <summary>
    /// Binary twin of the keyed loader; it must read the same count-then-IDs layout that
    /// SaveBuildingsList(BinaryWriter) writes.
    /// </summary>
    void LoadBuildings(BinaryReader reader)
    {
        BuildingsList.Clear();
        int buildingsLenght = reader.ReadInt32();
        BuildingsManager buildingManager = GlobalManager.Instance.Buildings;
        for (int i = 0; i < buildingsLenght; i++)
        {
            string buildingId = reader.ReadString();
            ProvinceBuilding definition = buildingManager.GetBuilding(buildingId);
            if (definition != null)
            {
                ProvinceBuilding building = new ProvinceBuilding(definition);
                BuildingsList.Add(building);
            }
        }
    }

    /// <summary>
    /// Recreates each construction process from its definition and restores its remaining time.
    /// CalculateProgress is called after TimeToEnd is set so that the progress matches the restored
    /// time. Unknown IDs are still read from the stream but then dropped, which keeps the stream in
    /// step.
    /// </summary>
    void LoadBuildingsProcess(BinaryReader reader)
    {
        BuildingProcessList.Clear();
        int processLenght = reader.ReadInt32();
        BuildingsManager buildingManager = GlobalManager.Instance.Buildings;
        for (int i = 0; i < processLenght; i++)
        {
            string indexStr = i.ToString();

            string processId = reader.ReadString();
            int timeToEnd = reader.ReadInt32();

            ProvinceBuilding definition = buildingManager.GetBuilding(processId);
            if (definition != null)
            {
                ProvinceBuildingProcess actualProcess = new ProvinceBuildingProcess(definition, this);
                actualProcess.TimeToEnd = timeToEnd;
                actualProcess.CalculateProgress();
                BuildingProcessList.Add(actualProcess);
            }
        }
    }

    /// <summary>
    /// Keyed twin of the binary process loader, with the same rebuild, progress recalculation and
    /// skipping of unknown IDs.
    /// </summary>
    void LoadBuildingsProcess(SerializationInfo info)
    {

        BuildingProcessList.Clear();
        int processLenght = info.GetInt32(BUILDING_PROCESS_COUNT);
        BuildingsManager buildingManager = GlobalManager.Instance.Buildings;
        for (int i = 0; i < processLenght; i++)
        {
            string indexStr = i.ToString();
            string processId = info.GetString(string.Format(PROCESS_ID, indexStr));
            int timeToEnd = info.GetInt32(string.Format(PROCESS_TIME_TO_END, indexStr));

            ProvinceBuilding definition = buildingManager.GetBuilding(processId);
            if (definition != null)
            {
                ProvinceBuildingProcess actualProcess = new ProvinceBuildingProcess(definition, this);
                actualProcess.TimeToEnd = timeToEnd;
                actualProcess.CalculateProgress();
                BuildingProcessList.Add(actualProcess);
            }
        }
    }

    #endregion Buildings
}
