/*
 * Holds one player's full game state and saves it in two separate formats. That state includes
 * counters, flags, enum values, a set of sub-objects such as Money, Army and PlayerCountry, and a
 * province list. GetObjectData and the serialization constructor form the ISerializable pair,
 * which stores each value under a named key, so their order may differ as long as the keys match.
 * SaveObject and LoadObject write and read an unnamed positional binary stream, so both must keep
 * the same order and types. LoadObject fills existing sub-objects in place, so it needs an
 * instance built by the parameterless constructor. Both formats store the provinces as a count
 * followed by each entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using UnityEngine;

	/// <summary>
	/// Because the class implements ISerializable, the formatter calls GetObjectData to write it
	/// and the (SerializationInfo, StreamingContext) constructor to read it, instead of walking its
	/// fields.
	/// </summary>
	[Serializable]
	public class GlobalPlayerDefinition : ISerializable
	{
		/// <summary>
		/// Key names used by GetObjectData to store each value and by the serialization constructor
		/// to look it up. The string text is what gets stored, not the constant name, so editing a
		/// string means data stored under the old text can no longer be found. For example,
		/// ID_STRING stores the ID under "ID".
		/// </summary>
		private const string SCORE_POINTS = "SCORE_POINTS";
		private const string ACTION_POINTS = "ACTION_POINTS";
		private const string POPULATION = "POPULATION";
		private const string CURRENT_POLITICAL_SYSTEM = "CURRENT_POLITICAL_SYSTEM";
		/// <summary>
		/// The key text here differs from the property it stores, which is
		/// DayWhenJoiningToBlockWillBeAvailable.
		/// </summary>
		private const string ADD_TO_BLOCK_COOLDOWN = "ADD_TO_BLOCK_COOLDOWN";
		private const string ECONOMY_CONTROL = "ECONOMY_CONTROL";
		private const string CONTROL = "CONTROL";
		private const string MILITARISM = "MILITARISM";
		private const string CUSTOM_SETTINGS = "CUSTOM_SETTINGS";
		private const string NUCLEAR_POTENTIAL = "NUCLEAR_POTENTIAL";
		private const string POLITIC_SYSTEM_VALUE = "POLITIC_SYSTEM_VALUE";
		private const string MONTH_WHEN_VOTING = "MONTH_WHEN_VOTING";
		/// <summary>
		/// Stores the BadBoy property, whose type is PlayerWarmonger.
		/// </summary>
		private const string BAD_BOY = "BAD_BOY";
		private const string WAR_EXHAUSTION = "WAR_EXHAUSTION";
		/// <summary>
		/// Stores the TotalUnhappy property.
		/// </summary>
		private const string UNHAPPY = "UNHAPPY";
		private const string ID_STRING = "ID";
		private const string CORE_PROVINCE_IN_OTHER = "CORE_PROVINCE_IN_OTHER";
		private const string OTHER_CORE_IN_OUR = "OTHER_CORE_IN_OUR";
		private const string ARMY = "ARMY";
		private const string ECONOMY = "ECONOMY";
		private const string RIOT_COOLDOWN = "RIOT_COOLDOWN";
		private const string IS_HUMAN = "IS_HUMAN";
		private const string IS_TEMPORARY = "IS_TEMPORARY";
		private const string IS_RIOT = "IS_RIOT";
		private const string SHOULD_REACT = "SHOULD_REACT";
		private const string ELECTION_EVENTS_RANDOMIZED = "ELECTION_EVENTS_RANDOMIZED";
		private const string CURRENT_INDUSTRY_TO_AP = "CURRENT_INDUSTRY_TO_AP";
		private const string PROGRAMS = "PROGRAMS";
		private const string PREVIOUS_POLITICAL_SYSTEM = "PREVIOUS_POLITICAL_SYSTEM";
		private const string NONE_EXIST = "NONE_EXIST";
		private const string MONEY = "MONEY";
		private const string DEBT = "DEBT";
		private const string GDP_STRING = "GDP_STRING";
		private const string RESOURCES = "RESOURCES";
		private const string INDUSTRY_LEVEL_RESOURCES_MEETS = "INDUSTRY_LEVEL_RESOURCES_MEETS";
		private const string INDUSTRY_LEVEL_HDI_MEETS = "INDUSTRY_LEVEL_HDI_MEETS";
		private const string EXPORT_EFFICIENCY = "EXPORT_EFFICIENCY";
		private const string UNEMPLOYMENT = "UNEMPLOYMENT";
		private const string TAX_RATE = "TAX_RATE";
		private const string PROJECT_MONEY_COST = "PROJECT_MONEY_COST";
		private const string PROJECT_AP_COST = "PROJECT_AP_COST";
		private const string ECONOMIC_DEVELOPMENT = "ECONOMIC_DEVELOPMENT";
		private const string HDI_STRING = "HDI_STRING";
		private const string STOCK_EXCHANGE = "STOCK_EXCHANGE";
		private const string INDUSTRY_LEVEL_TO_GDP = "INDUSTRY_LEVEL_TO_GDP";
		private const string DEBT_PERCENTAGE = "DEBT_PERCENTAGE";
		
		private const string DAYS_FROM_PREVIOUS_MONEY_CHECK = "DAYS_FROM_PREVIOUS_MONEY_CHECK";
		private const string CURRENT_INDUSTRY_LEVEL = "CURRENT_INDUSTRY_LEVEL";
		private const string ARMY_POWER = "ARMY_POWER";
		private const string ARMY_COSTS = "ARMY_COSTS";
		private const string COUNTRY = "COUNTRY";
		private const string LIBERATOR_ID = "LIBERATOR_ID";
		private const string WAS_RELATION_SET_TO_LIBERATOR = "WAS_RELATION_SET_TO_LIBERATOR";
		private const string OLD_OWNER_ID = "OLD_OWNER_ID";
		private const string PROVINCES_NR = "PROVINCES_NR";
		/// <summary>
		/// A format pattern rather than a fixed key. String.Format fills {0} with the list index,
		/// giving "PROVINCES0", "PROVINCES1" and so on, one key per province.
		/// </summary>
		private const string PROVINCE = "PROVINCES{0}";
		/// <summary>
		/// Stores the RiotId property, not IsRiotPlayer, which uses IS_RIOT.
		/// </summary>
		private const string RIOT_PLAYER_ID = "RIOT_PLAYER_ID";
		/// <summary>
		/// Stores HumanPlayerAiControllerIndex.
		/// </summary>
		private const string HUMAN_WAR_AI_INDEX = "HUMAN_WAR_AI_INDEX";
		private const string CHANGED_FLAG_ID = "CHANGED_FLAG_ID";

		private const string IS_GAME_FINISHED = "IS_GAME_FINISHED";
		
        /// <summary>
        /// Sub-object backing fields. They are persisted only by the explicit calls in
        /// GetObjectData and SaveObject, so adding a new field here also means adding it to all
        /// four persistence methods.
        /// </summary>
        [NonSerialized]
        private PlayerScorePoints scorePoints;
        [NonSerialized]
        private PlayerActionPoints actionPoints;
        [NonSerialized]
        private PlayerPopulation population;
		[NonSerialized]
		private PlayerEconomyControl economyControl;
		[NonSerialized]
        private PlayerPersonalControl control;
        [NonSerialized]
        private PlayerMilitarism militarism;
        [NonSerialized]
        private PlayerCustomSettings customSettings;
        [NonSerialized]
        private PlayerNuclearPotential nuclearPotential;
        [NonSerialized]
        private PlayerPoliticSystem politicSystemValue;
        [NonSerialized]
        private PlayerWarmonger badBoy;
        [NonSerialized]
        private PlayerWarExhaustion warExhaustion;
        [NonSerialized]
        private PlayerUnhappy totalUnhappy;
        [NonSerialized]
        private Army army;
        [NonSerialized]
        private PlayerArmyPower armyPower;
        [NonSerialized]
        private PlayerArmyCosts armyCosts;
        [NonSerialized]
        private GlobalPlayerEconomy economy;
        [NonSerialized]
        private PlayerPrograms programs;
        /// <summary>
        /// Stored as a boxed enum by GetObjectData and as a 4-byte int by SaveObject.
        /// </summary>
        [NonSerialized]
        private PoliticSystem.Type previousPoliticSystem;

	    /// <summary>
	    /// This field initializer runs before either constructor body, so the list exists and
	    /// starts empty. The serialization constructor and LoadObject can therefore call Add on it
	    /// directly.
	    /// </summary>
	    [NonSerialized]
	    private List<PlayerProvince> provinces = new List<PlayerProvince>();

        /// <summary>
        /// Creates every sub-object that LoadObject later reads into in place. Skipping one here
        /// makes LoadObject throw NullReferenceException on that member. Int, bool and float
        /// properties keep their defaults (0, false, 0f), and ChangedFlagId stays null.
        /// </summary>
        public GlobalPlayerDefinition()
        {
            ScorePoints = new PlayerScorePoints();
            ActionPoints = new PlayerActionPoints();
            Population = new PlayerPopulation();
			EconomyControl = new PlayerEconomyControl();
			Control = new PlayerPersonalControl();
            Militarism = new PlayerMilitarism();
            CustomSettings = new PlayerCustomSettings();
            NuclearPotential = new PlayerNuclearPotential();
            PoliticSystemValue = new PlayerPoliticSystem();
            BadBoy = new PlayerWarmonger();
            WarExhaustion = new PlayerWarExhaustion();
            TotalUnhappy = new PlayerUnhappy();
            Army = new Army();
            ArmyPower = new PlayerArmyPower();
            ArmyCosts = new PlayerArmyCosts();
            Economy = new GlobalPlayerEconomy();
            Programs = new PlayerPrograms();
            Money = new PlayerMoney();
            Debt = new PlayerDebt();
            GDP = new PlayerGDP();
            NaturalResources = new PlayerResources();
            Unemployment = new PlayerUnemployment();
            TaxRate = new PlayerTaxes();
            EconomicDevelopment = new PlayerEconomicDevelopment();
            HDI = new PlayerHDI();
            StockExchange = new PlayerStockExchange();
            PlayerCountry = new Country();
        }

        /// <summary>
        /// Called by the formatter with the values GetObjectData stored. Values are fetched by key,
        /// so the read order need not follow the write order. For example,
        /// HumanPlayerAiControllerIndex is read right after ArmyCosts but written after NoneExist.
        /// A missing key makes the SerializationInfo getter throw, which aborts the load for every
        /// entry except the guarded last one.
        /// </summary>
        public GlobalPlayerDefinition( SerializationInfo info, StreamingContext context )
        {
            ID = (int)info.GetValue(ID_STRING, typeof(int));
            // Each sub-object is fetched as object and then cast. A stored value of another type
            // fails here with InvalidCastException.
            ScorePoints = (PlayerScorePoints)info.GetValue(SCORE_POINTS, typeof(object));
            ActionPoints = (PlayerActionPoints)info.GetValue(ACTION_POINTS, typeof(object));
            Population = (PlayerPopulation)info.GetValue(POPULATION, typeof(object));
            // The enum is requested by its own type, unlike PreviousPoliticSystem further down.
            CurrentPoliticalSystem = (PoliticSystem.Type)info.GetValue(CURRENT_POLITICAL_SYSTEM, typeof(PoliticSystem.Type));
            DayWhenJoiningToBlockWillBeAvailable = (int)info.GetValue(ADD_TO_BLOCK_COOLDOWN, typeof(int));
			EconomyControl = (PlayerEconomyControl)info.GetValue(ECONOMY_CONTROL, typeof(object));
			Control = (PlayerPersonalControl)info.GetValue(CONTROL, typeof(object));
            Militarism = (PlayerMilitarism)info.GetValue(MILITARISM, typeof(object));
            CustomSettings = (PlayerCustomSettings)info.GetValue(CUSTOM_SETTINGS, typeof(object));
            NuclearPotential = (PlayerNuclearPotential)info.GetValue(NUCLEAR_POTENTIAL, typeof(object));
            PoliticSystemValue = (PlayerPoliticSystem)info.GetValue(POLITIC_SYSTEM_VALUE, typeof(object));
            MonthWhenWillBeVoting = (int)info.GetValue(MONTH_WHEN_VOTING, typeof(int));
            BadBoy = (PlayerWarmonger)info.GetValue(BAD_BOY, typeof(object));
            WarExhaustion = (PlayerWarExhaustion)info.GetValue(WAR_EXHAUSTION, typeof(object));
            TotalUnhappy = (PlayerUnhappy)info.GetValue(UNHAPPY, typeof(object));
            // GetBoolean, GetInt32 and GetSingle convert the stored value to the requested
            // primitive type.
            HaveCoreProvinceInOtherCountry = info.GetBoolean(CORE_PROVINCE_IN_OTHER);
            OtherCountryHaveCoreProvineInIt = info.GetBoolean(OTHER_CORE_IN_OUR);
            Army = (Army)info.GetValue(ARMY, typeof(object));
            ArmyPower = (PlayerArmyPower)info.GetValue(ARMY_POWER, typeof(object));
            ArmyCosts = (PlayerArmyCosts)info.GetValue(ARMY_COSTS, typeof(object));
            HumanPlayerAiControllerIndex = info.GetInt32(HUMAN_WAR_AI_INDEX);
            IsGameFinished = info.GetBoolean(IS_GAME_FINISHED);
            Economy = (GlobalPlayerEconomy)info.GetValue(ECONOMY, typeof(object));
            RiotCooldown = (int)info.GetValue(RIOT_COOLDOWN, typeof(int));
            IsHumanPlayer = info.GetBoolean(IS_HUMAN);
            IsTemporaryPlayer = info.GetBoolean(IS_TEMPORARY);
            IsRiotPlayer = info.GetBoolean(IS_RIOT);
            ShouldReactElections = info.GetBoolean(SHOULD_REACT);
            ElectionEventsAlreadyRandomized = info.GetBoolean(ELECTION_EVENTS_RANDOMIZED);
            CurIndustryLevelToAP = info.GetSingle(CURRENT_INDUSTRY_TO_AP);
            Programs = (PlayerPrograms)info.GetValue(PROGRAMS, typeof(object));
            // GetObjectData stores the enum value itself. It is read back through GetInt32 and
            // cast to the enum.
            PreviousPoliticSystem = (PoliticSystem.Type)info.GetInt32(PREVIOUS_POLITICAL_SYSTEM);
            NoneExist = info.GetBoolean(NONE_EXIST);
            Money = (PlayerMoney)info.GetValue(MONEY, typeof(object));
            Debt = (PlayerDebt)info.GetValue(DEBT, typeof(object));
            GDP = (PlayerGDP)info.GetValue(GDP_STRING, typeof(object));
            NaturalResources = (PlayerResources)info.GetValue(RESOURCES, typeof(object));
            IndustryLevelResourcesMeets = info.GetBoolean(INDUSTRY_LEVEL_RESOURCES_MEETS);
            IndustryLevelHDIMeets = info.GetBoolean(INDUSTRY_LEVEL_HDI_MEETS);
            Unemployment = (PlayerUnemployment)info.GetValue(UNEMPLOYMENT, typeof(object));
            TaxRate = (PlayerTaxes)info.GetValue(TAX_RATE, typeof(object));
            ProjectMoneyCost = (int)info.GetValue(PROJECT_MONEY_COST, typeof(int));
            ProjectAPCost = (int)info.GetValue(PROJECT_AP_COST, typeof(int));
            EconomicDevelopment = (PlayerEconomicDevelopment)info.GetValue(ECONOMIC_DEVELOPMENT, typeof(object));
            HDI = (PlayerHDI)info.GetValue(HDI_STRING, typeof(object));
            StockExchange = (PlayerStockExchange)info.GetValue(STOCK_EXCHANGE, typeof(object));
            CurIndustryLevelToGDP = info.GetSingle(INDUSTRY_LEVEL_TO_GDP);
            DebtPercentage = info.GetSingle(DEBT_PERCENTAGE);
            CurrentIndustryLevel = (int)info.GetValue(CURRENT_INDUSTRY_LEVEL, typeof(int));
            // Country is requested by its concrete type instead of object.
            PlayerCountry = (Country)info.GetValue(COUNTRY, typeof(Country));
            PlayerLiberatorId = info.GetInt32(LIBERATOR_ID);
            PlayerOldOwnerId = info.GetInt32(OLD_OWNER_ID);
            ChangedFlagId = info.GetString(CHANGED_FLAG_ID);
            // The stored count decides how many indexed keys to look up. A count of 3 reads
            // PROVINCES0, PROVINCES1 and PROVINCES2.
            var provincesNr = info.GetInt32(PROVINCES_NR);

            for(int i=0; i<provincesNr; i++)
            {
                var cp = (PlayerProvince) info.GetValue(String.Format(PROVINCE, i.ToString()), typeof (PlayerProvince));
                // Appends to the list created by the field initializer, keeping the stored order.
                provinces.Add(cp);
            }
            RiotId = info.GetInt32(RIOT_PLAYER_ID);
	        // This is the only guarded lookup. GetBoolean throws when the key is absent, so data
	        // stored without this entry still loads. The error is logged and
	        // WasRelationSetToLiberator stays false.
	        try
	        {
                WasRelationSetToLiberator = info.GetBoolean(WAS_RELATION_SET_TO_LIBERATOR);
            }
            catch(Exception te)
	        {
	            Debug.LogError(te.Message);
	        }
        }

        /// <summary>
        /// Persisted as a boxed enum in the keyed format and as an int in the binary format.
        /// </summary>
        public PoliticSystem.Type CurrentPoliticalSystem { get; set; }
        /// <summary>
        /// Persisted under the ADD_TO_BLOCK_COOLDOWN key.
        /// </summary>
        public int DayWhenJoiningToBlockWillBeAvailable { get; set; }
        
        public int MonthWhenWillBeVoting { get; set; }
        /// <summary>
        /// The setter replaces the whole object. LoadObject and SaveObject act on whatever instance
        /// is set at that moment, so assigning null before either call leads to
        /// NullReferenceException. The same holds for each sub-object property below.
        /// </summary>
        public PlayerScorePoints ScorePoints
        {
            get
            {
                return scorePoints;
            }
            set
            {
                scorePoints = value;
            }
        }

        public PlayerActionPoints ActionPoints
        {
            get
            {
                return actionPoints;
            }
            set
            {
                actionPoints = value;
            }
        }

        public PlayerPopulation Population
        {
            get
            {
                return population;
            }
            set
            {
                population = value;
            }
        }

		public PlayerEconomyControl EconomyControl
		{
			get
			{
				return economyControl;
			}
			set
			{
				economyControl = value;
			}
		}

		/// <summary>
		/// Persisted under the CONTROL key.
		/// </summary>
		public PlayerPersonalControl Control
        {
            get
            {
                return control;
            }
            set
            {
                control = value;
            }
        }
        public PlayerMilitarism Militarism
        {
            get
            {
                return militarism;
            }
            set
            {
                militarism = value;
            }
        }

        public PlayerCustomSettings CustomSettings
        {
            get
            {
                return customSettings;
            }
            set
            {
                customSettings = value;
            }
        }

        public PlayerNuclearPotential NuclearPotential
        {
            get
            {
                return nuclearPotential;
            }
            set
            {
                nuclearPotential = value;
            }
        }

        public PlayerPoliticSystem PoliticSystemValue
        {
            get
            {
                return politicSystemValue;
            }
            set
            {
                politicSystemValue = value;
            }
        }

        /// <summary>
        /// Persisted under the BAD_BOY key.
        /// </summary>
        public PlayerWarmonger BadBoy
        {
            get
            {
                return badBoy;
            }
            set
            {
                badBoy = value;
            }
        }

        public PlayerWarExhaustion WarExhaustion
        {
            get
            {
                return warExhaustion;
            }
            set
            {
                warExhaustion = value;
            }
        }

        /// <summary>
        /// Persisted under the UNHAPPY key.
        /// </summary>
        public PlayerUnhappy TotalUnhappy
        {
            get
            {
                return totalUnhappy;
            }
            set
            {
                totalUnhappy = value;
            }
        }


        public Army Army
        {
            get
            {
                return army;
            }
            set
            {
                army = value;
            }
        }

        public PlayerArmyPower ArmyPower
        {
            get
            {
                return armyPower;
            }
            set
            {
                armyPower = value;
            }
        }

        public PlayerArmyCosts ArmyCosts
        {
            get
            {
                return armyCosts;
            }
            set
            {
                armyCosts = value;
            }
        }

        /// <summary>
        /// The first value in both formats.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// This bool and the next are written and read back to back in both formats.
        /// </summary>
        public bool HaveCoreProvinceInOtherCountry { get; set; }
        public bool OtherCountryHaveCoreProvineInIt { get; set; }

        /// <summary>
        /// Persisted with SaveState and LoadState rather than the SaveObject and LoadObject pair
        /// the other sub-objects use.
        /// </summary>
        public GlobalPlayerEconomy Economy
        {
            get
            {
                return economy;
            }
            set
            {
                economy = value;
            }
        }

        public int RiotCooldown { get; set; }

        /// <summary>
        /// These three flags are written one after another in the binary layout, and LoadObject
        /// reads them in the same order.
        /// </summary>
        public bool IsHumanPlayer { get; set; }
        public bool IsTemporaryPlayer { get; set; }
        public bool IsRiotPlayer { get; set; }

        public bool ShouldReactElections { get; set; }

        public bool ElectionEventsAlreadyRandomized { get; set; }
        /// <summary>
        /// Written as a 4-byte single and read back with ReadSingle.
        /// </summary>
        public float CurIndustryLevelToAP { get; set; }

        public PlayerPrograms Programs
        {
            get
            {
                return programs;
            }
            set
            {
                programs = value;
            }
        }

        /// <summary>
        /// Read by the serialization constructor through GetInt32 and by LoadObject through
        /// ReadInt32, then cast to the enum in both cases.
        /// </summary>
        public PoliticSystem.Type PreviousPoliticSystem
        {
            get
            {
                return previousPoliticSystem;
            }
            set
            {
                previousPoliticSystem = value;
            }
        }

        /// <summary>
        /// Written and read right after PreviousPoliticSystem in the binary layout.
        /// </summary>
        public bool NoneExist { get; set; }
        [NonSerialized]
        private PlayerMoney money;
        [NonSerialized]
        private PlayerDebt debt;
        [NonSerialized]
        private PlayerGDP gdp;
        [NonSerialized]
        private PlayerResources naturalResources;
        public bool IndustryLevelResourcesMeets { get; set; }
        public bool IndustryLevelHDIMeets { get; set; }
        [NonSerialized]
        private PlayerTrade exportEffiency;
        [NonSerialized]
        private PlayerUnemployment unemployment;
        [NonSerialized]
        private PlayerTaxes taxRate;
        /// <summary>
        /// These two ints are adjacent in both save paths.
        /// </summary>
        public int ProjectMoneyCost { get; set; }
        public int ProjectAPCost { get; set; }
        [NonSerialized]
        private PlayerEconomicDevelopment economicDevelopment;
        [NonSerialized]
        private PlayerHDI hdi;
        [NonSerialized]
        private PlayerStockExchange stockExchange;
        /// <summary>
        /// These two floats are written and read back to back, followed by CurrentIndustryLevel.
        /// </summary>
        public float CurIndustryLevelToGDP { get; set; }
        public float DebtPercentage { get; set; }
        public PlayerMoney Money
        {
            get
            {
                return money;
            }

            set
            {
                money = value;
            }
        }

        public PlayerDebt Debt
        {
            get
            {
                return debt;
            }

            set
            {
                debt = value;
            }
        }

        public PlayerGDP GDP
        {
            get
            {
                return gdp;
            }

            set
            {
                gdp = value;
            }
        }

        public PlayerResources NaturalResources
        {
            get
            {
                return naturalResources;
            }

            set
            {
                naturalResources = value;
            }
        }

        public PlayerTrade ExportEffiency
        {
            get
            {
                return exportEffiency;
            }

            set
            {
                exportEffiency = value;
            }
        }

        public PlayerUnemployment Unemployment
        {
            get
            {
                return unemployment;
            }

            set
            {
                unemployment = value;
            }
        }

        public PlayerTaxes TaxRate
        {
            get
            {
                return taxRate;
            }

            set
            {
                taxRate = value;
            }
        }

        public PlayerEconomicDevelopment EconomicDevelopment
        {
            get
            {
                return economicDevelopment;
            }

            set
            {
                economicDevelopment = value;
            }
        }

        public PlayerHDI HDI
        {
            get
            {
                return hdi;
            }

            set
            {
                hdi = value;
            }
        }

        public PlayerStockExchange StockExchange
        {
            get
            {
                return stockExchange;
            }

            set
            {
                stockExchange = value;
            }
        }

        /// <summary>
        /// The last plain value before PlayerCountry in both formats.
        /// </summary>
        public int CurrentIndustryLevel { get; set; }
        [NonSerialized]
        private Country playerCountry;

        /// <summary>
        /// Fetched by the serialization constructor with typeof(Country), and filled in place by
        /// LoadObject.
        /// </summary>
        public Country PlayerCountry
        {
            get
            {
                return playerCountry;
            }

            set
            {
                playerCountry = value;
            }
        }

        /// <summary>
        /// This field and wasRelationSetToLiberator back the properties below. The bool is always
        /// the final value written in both formats.
        /// </summary>
        [NonSerialized]
        private int playerLiberatorId;
        [NonSerialized]
	    private bool wasRelationSetToLiberator;

	    public int PlayerLiberatorId
        {
            get
            {
                return playerLiberatorId;
            }

            set
            {
                playerLiberatorId = value;
            }
        }

        /// <summary>
        /// Read last in both load paths inside a try block. If it cannot be read, it keeps its
        /// previous value.
        /// </summary>
        public bool WasRelationSetToLiberator
        {
            get
            {
                return wasRelationSetToLiberator;
            }

            set
            {
                wasRelationSetToLiberator = value;
            }
        }

        [NonSerialized]
	    private int playerOldOwnerId;

	    public int PlayerOldOwnerId
        {
            get
            {
                return playerOldOwnerId;
            }

            set
            {
                playerOldOwnerId = value;
            }
        }

        /// <summary>
        /// Written and read right after NoneExist in the binary layout.
        /// </summary>
        public int HumanPlayerAiControllerIndex { get; set; }

        /// <summary>
        /// The setter swaps in a new list. Both save paths take the count from it. Both load paths
        /// add to the current list rather than replacing it.
        /// </summary>
        public List<PlayerProvince> Provinces
        {
            get
            {
                return provinces;
            }

            set
            {
                provinces = value;
            }
        }

        /// <summary>
        /// Backed by riotId, declared further down. Persisted under the RIOT_PLAYER_ID key,
        /// immediately after the provinces.
        /// </summary>
        public int RiotId
        {
            get
            {
                return riotId;
            }

            set
            {
                riotId = value;
            }
        }

        /// <summary>
        /// A null value becomes an empty string after a SaveObject and LoadObject round trip.
        /// </summary>
        public string ChangedFlagId { get; set; }
        
        public bool IsGameFinished { get; set; }
        
        [NonSerialized]
        private int riotId;

        /// <summary>
        /// Reads the positional layout SaveObject writes, in exactly that order. Each sub-object
        /// reads its own bytes through its LoadObject or LoadState, so one mismatch shifts every
        /// later value. Provinces are appended, so calling this on an instance that already has
        /// provinces keeps them and adds the loaded ones.
        /// </summary>
        internal void LoadObject(BinaryReader reader)
        {
            ID = reader.ReadInt32();
            ScorePoints.LoadObject(reader);
            ActionPoints.LoadObject(reader);
            Population.LoadObject(reader);
            // The int read here is cast without any check that it matches a defined enum member.
            CurrentPoliticalSystem = (PoliticSystem.Type)reader.ReadInt32();
            DayWhenJoiningToBlockWillBeAvailable = reader.ReadInt32();
			EconomyControl.LoadObject(reader);
			Control.LoadObject(reader);
            Militarism.LoadObject(reader);
            CustomSettings.LoadObject(reader);
            NuclearPotential.LoadObject(reader);
            PoliticSystemValue.LoadObject(reader);
            MonthWhenWillBeVoting = reader.ReadInt32();
            BadBoy.LoadObject(reader);
            WarExhaustion.LoadObject(reader);
            TotalUnhappy.LoadObject(reader);
            HaveCoreProvinceInOtherCountry = reader.ReadBoolean();
            OtherCountryHaveCoreProvineInIt = reader.ReadBoolean();
            Army.LoadObject(reader);
            ArmyPower.LoadObject(reader);
            ArmyCosts.LoadObject(reader);
            // The counterpart of Economy.SaveState in SaveObject.
            Economy.LoadState(reader);
            RiotCooldown = reader.ReadInt32();
            IsHumanPlayer = reader.ReadBoolean();
            IsTemporaryPlayer = reader.ReadBoolean();
            IsRiotPlayer = reader.ReadBoolean();
            ShouldReactElections = reader.ReadBoolean();
            ElectionEventsAlreadyRandomized = reader.ReadBoolean();
            CurIndustryLevelToAP = reader.ReadSingle();
            Programs.LoadObject(reader);
            PreviousPoliticSystem = (PoliticSystem.Type)reader.ReadInt32();
            NoneExist = reader.ReadBoolean();
            // In this format these two values sit after NoneExist, mirroring SaveObject. The keyed
            // constructor reads them earlier, which is harmless only because that format is keyed.
            HumanPlayerAiControllerIndex = reader.ReadInt32();
            IsGameFinished = reader.ReadBoolean();
            Money.LoadObject(reader);
            Debt.LoadObject(reader);
            GDP.LoadObject(reader);
            NaturalResources.LoadObject(reader);
            IndustryLevelResourcesMeets = reader.ReadBoolean();
            IndustryLevelHDIMeets = reader.ReadBoolean();
            Unemployment.LoadObject(reader);
            TaxRate.LoadObject(reader);
            ProjectMoneyCost = reader.ReadInt32();
            ProjectAPCost = reader.ReadInt32();
            EconomicDevelopment.LoadObject(reader);
            HDI.LoadObject(reader);
            StockExchange.LoadObject(reader);
            CurIndustryLevelToGDP = reader.ReadSingle();
            DebtPercentage = reader.ReadSingle();
            CurrentIndustryLevel = reader.ReadInt32();
            PlayerCountry.LoadObject(reader);
            PlayerLiberatorId = reader.ReadInt32();
            PlayerOldOwnerId = reader.ReadInt32();
            // Reads the length-prefixed string BinaryWriter wrote. A null saved by SaveObject
            // comes back here as "".
            ChangedFlagId = reader.ReadString();
            // The count comes first and tells the loop how many province blocks follow.
            var provincesNr = reader.ReadInt32();

            for(int i=0; i<provincesNr; i++)
            {
                // A fresh PlayerProvince is created for each entry, because the stream carries
                // only its contents.
                var cp = new PlayerProvince();
                cp.LoadObject(reader);
                provinces.Add(cp);
            }
            RiotId = reader.ReadInt32();
            // If the stream ends before this last byte, ReadBoolean throws EndOfStreamException.
            // The catch logs it and leaves the value unchanged, which is false on a freshly
            // constructed instance.
            try
            {
                WasRelationSetToLiberator = reader.ReadBoolean();
            }
            catch (Exception te)
            {
                Debug.LogError(te.Message);
            }
        }

        /// <summary>
        /// Stores every persisted value under its key. The order here does not matter to the
        /// reader. Provinces are stored as PROVINCES_NR followed by one indexed key per entry.
        /// </summary>
        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            info.AddValue(ID_STRING, ID);
            info.AddValue(SCORE_POINTS, ScorePoints);
            info.AddValue(ACTION_POINTS, ActionPoints);
            info.AddValue(POPULATION, Population);
            // Stored as the enum itself. The reader converts PreviousPoliticSystem through
            // GetInt32, but this one by the enum type.
            info.AddValue(CURRENT_POLITICAL_SYSTEM, CurrentPoliticalSystem);
            info.AddValue(ADD_TO_BLOCK_COOLDOWN, DayWhenJoiningToBlockWillBeAvailable);
			info.AddValue(ECONOMY_CONTROL, EconomyControl);
			info.AddValue(CONTROL, Control);
            info.AddValue(MILITARISM, Militarism);
            info.AddValue(CUSTOM_SETTINGS, CustomSettings);
            info.AddValue(NUCLEAR_POTENTIAL, NuclearPotential);
            info.AddValue(POLITIC_SYSTEM_VALUE, PoliticSystemValue);
            info.AddValue(MONTH_WHEN_VOTING, MonthWhenWillBeVoting);
            info.AddValue(BAD_BOY, BadBoy);
            info.AddValue(WAR_EXHAUSTION, WarExhaustion);
            info.AddValue(UNHAPPY, TotalUnhappy);
            info.AddValue(CORE_PROVINCE_IN_OTHER, HaveCoreProvinceInOtherCountry);
            info.AddValue(OTHER_CORE_IN_OUR, OtherCountryHaveCoreProvineInIt);
            info.AddValue(ARMY, Army);
            info.AddValue(ARMY_POWER, ArmyPower);
            info.AddValue(ARMY_COSTS, ArmyCosts);
            info.AddValue(ECONOMY, Economy);
            info.AddValue(RIOT_COOLDOWN, RiotCooldown);
            info.AddValue(IS_HUMAN, IsHumanPlayer);
            info.AddValue(IS_TEMPORARY, IsTemporaryPlayer);
            info.AddValue(IS_RIOT, IsRiotPlayer);
            info.AddValue(SHOULD_REACT, ShouldReactElections);
            info.AddValue(ELECTION_EVENTS_RANDOMIZED, ElectionEventsAlreadyRandomized);
            info.AddValue(CURRENT_INDUSTRY_TO_AP, CurIndustryLevelToAP);
            info.AddValue(PROGRAMS, Programs);
            info.AddValue(PREVIOUS_POLITICAL_SYSTEM, PreviousPoliticSystem);
            info.AddValue(NONE_EXIST, NoneExist);
            info.AddValue(HUMAN_WAR_AI_INDEX, HumanPlayerAiControllerIndex);
            info.AddValue(IS_GAME_FINISHED, IsGameFinished);
            info.AddValue(MONEY, Money);
            info.AddValue(DEBT, Debt);
            info.AddValue(GDP_STRING, GDP);
            info.AddValue(RESOURCES, NaturalResources);
            info.AddValue(INDUSTRY_LEVEL_RESOURCES_MEETS, IndustryLevelResourcesMeets);
            info.AddValue(INDUSTRY_LEVEL_HDI_MEETS, IndustryLevelHDIMeets);
            info.AddValue(UNEMPLOYMENT, Unemployment);
            info.AddValue(TAX_RATE, TaxRate);
            info.AddValue(PROJECT_MONEY_COST, ProjectMoneyCost);
            info.AddValue(PROJECT_AP_COST, ProjectAPCost);
            info.AddValue(ECONOMIC_DEVELOPMENT, EconomicDevelopment);
            info.AddValue(HDI_STRING, HDI);
            info.AddValue(STOCK_EXCHANGE, StockExchange);
            info.AddValue(INDUSTRY_LEVEL_TO_GDP, CurIndustryLevelToGDP);
            info.AddValue(DEBT_PERCENTAGE, DebtPercentage);
            info.AddValue(CURRENT_INDUSTRY_LEVEL, CurrentIndustryLevel);
            info.AddValue(COUNTRY, PlayerCountry);
            info.AddValue(LIBERATOR_ID, PlayerLiberatorId);
            info.AddValue(OLD_OWNER_ID, PlayerOldOwnerId);
            info.AddValue(CHANGED_FLAG_ID, ChangedFlagId);
            // The count goes in before the entries so the reader knows how many keys to ask for.
            // Two provinces give PROVINCES_NR = 2, PROVINCES0 and PROVINCES1.
            info.AddValue(PROVINCES_NR, Provinces.Count);

            for (int i = 0; i < provinces.Count; i++)
            {
                // The index is passed as a string, so the key text is the decimal index appended
                // to "PROVINCES".
                info.AddValue(String.Format(PROVINCE, i.ToString()), provinces[i]);
            }
            info.AddValue(RIOT_PLAYER_ID, RiotId);
            // Always written here, even though the reader tolerates its absence.
            info.AddValue(WAS_RELATION_SET_TO_LIBERATOR, WasRelationSetToLiberator);
        }

        /// <summary>
        /// Writes the positional binary layout that LoadObject reads back. Order and types must
        /// mirror LoadObject line for line. Every sub-object must be non-null. A null ChangedFlagId
        /// is written as an empty string, because BinaryWriter.Write(string) rejects null.
        /// </summary>
        internal void SaveObject(BinaryWriter writer)
        {
            // The layout starts with the 4-byte ID, matching the first ReadInt32 in LoadObject.
            writer.Write(ID);
            ScorePoints.SaveObject(writer);
            ActionPoints.SaveObject(writer);
            Population.SaveObject(writer);
            // The cast is required because BinaryWriter has no enum overload. LoadObject reads it
            // back with ReadInt32.
            writer.Write((int)CurrentPoliticalSystem);
            writer.Write(DayWhenJoiningToBlockWillBeAvailable);
            EconomyControl.SaveObject(writer);
			Control.SaveObject(writer);
            Militarism.SaveObject(writer);
            CustomSettings.SaveObject(writer);
            NuclearPotential.SaveObject(writer);
            PoliticSystemValue.SaveObject(writer);
            writer.Write(MonthWhenWillBeVoting);
            BadBoy.SaveObject(writer);
            WarExhaustion.SaveObject(writer);
            TotalUnhappy.SaveObject(writer);
            writer.Write(HaveCoreProvinceInOtherCountry);
            writer.Write(OtherCountryHaveCoreProvineInIt);
            Army.SaveObject(writer);
            ArmyPower.SaveObject(writer);
            ArmyCosts.SaveObject(writer);
            // Economy writes through SaveState, which LoadObject pairs with LoadState.
            Economy.SaveState(writer);
            writer.Write(RiotCooldown);
			writer.Write(IsHumanPlayer);
            writer.Write(IsTemporaryPlayer);
            writer.Write(IsRiotPlayer);
            writer.Write(ShouldReactElections);
            writer.Write(ElectionEventsAlreadyRandomized);
            // Written as a 4-byte single.
            writer.Write(CurIndustryLevelToAP);
            Programs.SaveObject(writer);
            writer.Write((int)PreviousPoliticSystem);
            writer.Write(NoneExist);
            // These two values follow NoneExist here and in LoadObject, but not in the keyed
            // constructor.
            writer.Write(HumanPlayerAiControllerIndex);
            writer.Write(IsGameFinished);
            Money.SaveObject(writer);
            Debt.SaveObject(writer);
            GDP.SaveObject(writer);
            NaturalResources.SaveObject(writer);
            writer.Write(IndustryLevelResourcesMeets);
            writer.Write(IndustryLevelHDIMeets);
            Unemployment.SaveObject(writer);
            TaxRate.SaveObject(writer);
            writer.Write(ProjectMoneyCost);
            writer.Write(ProjectAPCost);
            EconomicDevelopment.SaveObject(writer);
            HDI.SaveObject(writer);
            StockExchange.SaveObject(writer);
            writer.Write(CurIndustryLevelToGDP);
            writer.Write(DebtPercentage);
            writer.Write(CurrentIndustryLevel);
            PlayerCountry.SaveObject(writer);
            writer.Write(PlayerLiberatorId);
            writer.Write(PlayerOldOwnerId);
            writer.Write(ChangedFlagId ?? string.Empty);
            // Each province writes its own layout with no separator or length. If PlayerProvince's
            // SaveObject and LoadObject disagree, every value read after it shifts.
            writer.Write(Provinces.Count);

            for (int i = 0; i < provinces.Count; i++)
            {
                provinces[i].SaveObject(writer);
            }
            // RiotId and then the liberator flag close the layout. LoadObject guards only the
            // flag.
            writer.Write(RiotId);
            writer.Write(WasRelationSetToLiberator);
        }
    }
