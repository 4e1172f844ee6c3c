using System;
using System.Collections.Generic;
using Realpolitiks.Separatism;
using UnityEngine;

/// <summary>
/// One playable scenario: its start date and settings, its countries and the prefabs of the
/// managers GlobalManager creates for it.
/// </summary>
public class Scenario : MonoBehaviour
{
	public enum HistoricRelationType
	{
		Friend,
		Enemy
	}

	/// <summary>
	/// A starting relation between two countries, by country id.
	/// </summary>
	[Serializable]
	public class HistoricRelation
	{
		public string firstCountry = string.Empty;

		public string secondCountry = string.Empty;

		public HistoricRelationType relationType;

		public bool overrideRelation;

		public float cutomRelation;
	}

	/// <summary>
	/// A further list of countries to choose from on the choose-country screen.
	/// </summary>
	[Serializable]
	public class AdditionalCountriesToChoose
	{
		public string id = string.Empty;

		public string nameKey = string.Empty;

		public bool selectFirstSpecialScenario;

		/// <summary>
		/// The ids of the countries of this list.
		/// </summary>
		public List<string> countries = new List<string>();

		public string NameText
		{
			get { return LanguageManager.Instance.GetValue(nameKey); }
		}
	}

	/// <summary>
	/// A flag a program may give a country, by id.
	/// </summary>
	[Serializable]
	public class FlagToChange
	{
		public string id = string.Empty;

		public Sprite flag;
	}

	public string id = string.Empty;

	public string scenarioName = string.Empty;

	public string scenarioNameKey = string.Empty;

	public Sprite scenarioGraphic;

	public bool isTutorial;

	public bool isFakeSceneario;

	public int startDay;

	public int startMonth;

	public int startYear;

	public int startingMoney;

	public int startingActionPoints;

	public int startingWarheads;

	public int northBorderLimit;

	public GameData gameData;

	public ProjectsDataBase projectsAsset;

	public List<Country> countries = new List<Country>();

	public List<StartingBlock> startingBlocks = new List<StartingBlock>();

	public List<Country.SelectedUnit> defaultArmy = new List<Country.SelectedUnit>();

	public List<string> defaultProjects = new List<string>();

	public List<HistoricRelation> countriesForHistoricalRelation = new List<HistoricRelation>();

	/// <summary>
	/// The ids of the countries offered first on the choose-country screen.
	/// </summary>
	public List<string> countriesToChoose = new List<string>();

	public List<AdditionalCountriesToChoose> additionalCountriesToChoose = new List<AdditionalCountriesToChoose>();

	/// <summary>
	/// The id of the additional list that the NGO add-on's button shows.
	/// </summary>
	[SerializeField]
	private string addOnCountriesListId = string.Empty;

	public List<FlagToChange> flagsToChange = new List<FlagToChange>();

	/// <summary>
	/// Effects given to the human player when the actual game begins.
	/// </summary>
	public List<EffectValue> startEffects = new List<EffectValue>();

	public float defaultHistoricFriendRelation;

	public float defaultHistoricEnemyRelation;

	[SerializeField]
	private List<string> aiNamesForDefaultProjects = new List<string>();

	[SerializeField]
	private EndGameSettings gameEndSettings = new EndGameSettings();

	[SerializeField]
	private AnimationCurve scoreTimelineMultiplier;

	[SerializeField]
	private CustomProvinceSettings customProvinceSettings;

	[SerializeField]
	private bool disableAiResolutions;

	[SerializeField]
	private bool countriesCanBeSelectedOnlyFromSugestList;

	[SerializeField]
	private ProgramManager programProjectManger;

	[SerializeField]
	private GameObject aiManager;

	[SerializeField]
	private GameObject relationManager;

	[SerializeField]
	private GameObject blockManager;

	[SerializeField]
	private GameObject worldEconomy;

	[SerializeField]
	private GameObject votingRules;

	[SerializeField]
	private GameObject warManager;

	[SerializeField]
	private GameObject riotManager;

	[SerializeField]
	private GameObject globalFundingManagerPrefab;

	[SerializeField]
	private GameObject buildingsManagerPrefab;

	[SerializeField]
	private List<GameObject> terrorismManager = new List<GameObject>();

	[SerializeField]
	private GameObject eventManager;

	[SerializeField]
	private GameObject taskManager;

	[SerializeField]
	private GameObject stockExchange;

	[SerializeField]
	private GameObject warheadsManager;

	[SerializeField]
	private GameObject environmentManagerPrefab;

	[SerializeField]
	private GameObject scoreRankingManagerPrefab;

	[SerializeField]
	private SeparatismManager separatism;

	/// <summary>
	/// -1 for countriesToChoose, else the index in additionalCountriesToChoose.
	/// </summary>
	private int currCountriesListIndex = -1;

	public List<string> AiNamesForDefaultProjects { get { return aiNamesForDefaultProjects; } }

	public EndGameSettings GameEndSettings { get { return gameEndSettings; } }

	public AnimationCurve ScoreTimelineMultiplier { get { return scoreTimelineMultiplier; } }

	public CustomProvinceSettings CustomProvinceSettings { get { return customProvinceSettings; } }

	public bool DisableAiResolutions { get { return disableAiResolutions; } }

	public bool CountriesCanBeSelectedOnlyFromSugestList { get { return countriesCanBeSelectedOnlyFromSugestList; } }

	public ProgramManager ProgramProjectManger { get { return programProjectManger; } }

	public GameObject AiManager { get { return aiManager; } }

	public GameObject RelationManager { get { return relationManager; } }

	public GameObject BlockManager { get { return blockManager; } }

	public GameObject WorldEconomy { get { return worldEconomy; } }

	public GameObject VotingRules { get { return votingRules; } }

	public GameObject WarManager { get { return warManager; } }

	public GameObject RiotManager { get { return riotManager; } }

	public GameObject GlobalFundingManagerPrefab { get { return globalFundingManagerPrefab; } }

	public GameObject BuildingsManagerPrefab { get { return buildingsManagerPrefab; } }

	public List<GameObject> TerrorismManager { get { return terrorismManager; } }

	public GameObject EventManager { get { return eventManager; } }

	public GameObject TaskManager { get { return taskManager; } }

	public GameObject StockExchange { get { return stockExchange; } }

	public GameObject WarheadsManager { get { return warheadsManager; } }

	public GameObject EnvironmentManagerPrefab { get { return environmentManagerPrefab; } }

	public GameObject ScoreRankingManagerPrefab { get { return scoreRankingManagerPrefab; } }

	public SeparatismManager Separatism { get { return separatism; } }

	/// <summary>
	/// Whether the scenario has further country lists to choose from.
	/// </summary>
	public bool HaveAdditionalCountries
	{
		get { return additionalCountriesToChoose.Count > 0; }
	}

	/// <summary>
	/// Called by GlobalManager after GameData and the ProgramManager of this scenario exist:
	/// the choose-country screen starts with the first countries list.
	/// </summary>
	public void OnStart()
	{
		ResetCountriesList();
	}

	/// <summary>
	/// Applies the scenario's start effects to the human player when the actual game begins.
	/// </summary>
	public void RunStartEffects()
	{
		GlobalPlayer player = GlobalManager.Instance.Player;
		for (int i = 0; i < startEffects.Count; i++)
		{
			startEffects[i].AppyCreate(player, null, null, scenarioName);
		}
	}

	/// <summary>
	/// The scenario's country with this id, or null.
	/// </summary>
	public Country GetCountry(string countryId)
	{
		return countries.Find((Country country) => country.id == countryId);
	}

	public string GetStartingBlockName(string startingBlockId)
	{
		return startingBlocks.Find((StartingBlock block) => block.id == startingBlockId).BlockNameText;
	}

	/// <summary>
	/// The ids of the countries offered on the choose-country screen now.
	/// </summary>
	public List<string> GetCurrentCountriesList()
	{
		if (currCountriesListIndex < 0)
		{
			return countriesToChoose;
		}
		return additionalCountriesToChoose[currCountriesListIndex].countries;
	}

	/// <summary>
	/// The settings of the additional list shown now, or null while the first list is shown.
	/// </summary>
	public AdditionalCountriesToChoose GetCurrAdditionalCountriesSettings()
	{
		if (currCountriesListIndex < 0)
		{
			return null;
		}
		return additionalCountriesToChoose[currCountriesListIndex];
	}

	public void ResetCountriesList()
	{
		currCountriesListIndex = -1;
	}

	/// <summary>
	/// The next additional list; after the last one, the first list again.
	/// </summary>
	public void NextCountriesList()
	{
		currCountriesListIndex++;
		if (currCountriesListIndex >= additionalCountriesToChoose.Count)
		{
			currCountriesListIndex = -1;
		}
	}

	/// <summary>
	/// Switches to the add-on's country list.
	/// </summary>
	public void SetKoreanCrisisScenario()
	{
		int index = additionalCountriesToChoose.FindIndex((AdditionalCountriesToChoose list) => list.id == addOnCountriesListId);
		if (index < 0)
		{
			Debug.LogErrorFormat("No countries list {0} in scenario {1}", addOnCountriesListId, id);
			return;
		}
		currCountriesListIndex = index;
	}

	/// <summary>
	/// A flag sprite a program may give a country, by its id.
	/// </summary>
	public Sprite GetFlagToChange(string flagId)
	{
		FlagToChange flagToChange = flagsToChange.Find((FlagToChange flag) => flag.id == flagId);
		if (flagToChange == null)
		{
			return null;
		}
		return flagToChange.flag;
	}
}
