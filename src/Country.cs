/*
 * Holds one country's setup and live state: its provinces, its claimed core provinces, its
 * starting and current cultures, map colour, name, flag and starting army. SetupCountryName picks
 * the name by CountryType. Flags are built from a template whose blue, green and red pixels take
 * three chosen colours. Core claims are tracked on both sides, so UpdateCoreProvincesInfo can set
 * two flags on the owning GlobalPlayer and recalculate its militarism and control. State is saved
 * both as SerializationInfo keys and as a positional binary stream, and each writer must stay in
 * step with its reader.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.IO;

[Serializable]
public class Country : ElementForEditor, ISerializable
{
    /// <summary>
    /// Keys under which GetObjectData stores values and the serialization constructor reads them
    /// back; changing one string means data saved under the old key can no longer be read.
    /// </summary>
    private const string ID = "ID";
    private const string NAME = "NAME";
    private const string INTERNAL_NAME = "INTERNAL_NAME";
    private const string HAS_CUSTOM_NAME = "HAS_CUSTOM_NAME";
    private const string COUNTRY_SOURCE_TYPE = "COUNTRY_SOURCE_TYPE";
    private const string NEW_COUNTRY_PREFIX = "NEW_COUNTRY_PREFIX";
    private const string SOURCE_PROVINCE_ID = "SOURCE_PROVINCE_ID";
    private const string MAP_COLOR_R = "MAP_COLOR_R";
    private const string MAP_COLOR_G = "MAP_COLOR_G";
    private const string MAP_COLOR_B = "MAP_COLOR_B";
    private const string PROVINCE_NR = "PROVINCE_NR";
    /// <summary>
    /// Per-element key pattern. string.Format fills in the element index, so the first province is
    /// stored as PROVINCE_0 and the second as PROVINCE_1, and the count under PROVINCE_NR tells the
    /// reader how many to fetch.
    /// </summary>
    private const string PROVINCE = "PROVINCE_{0}";
    private const string CORE_PROVINCE_NR = "CORE_PROVINCE_NR";
    private const string CORE_PROVINCE = "CORE_PROVINCE_{0}";
    private const string START_CULTURE_NR = "START_CULTURE_NR";
    private const string START_CULTURE = "START_CULTURE_{0}";
    private const string CULTURE_NR = "CULTURE_NR";
    private const string CULTURE = "CULTURE_{0}";
    /// <summary>
    /// Despite its wording, this key stores haveCustomFlag; GetObjectData and the constructor both
    /// use it for that field.
    /// </summary>
    private const string HAVE_GENERATED_FLAG = "HAVE_GENERATED_FLAG";
    private const string FLAG_TEMPLATE = "FLAG_TEMPLATE";
    private const string FLAG_COLOR_1_R = "FLAG_COLOR_1_R";
    private const string FLAG_COLOR_1_G = "FLAG_COLOR_1_G";
    private const string FLAG_COLOR_1_B = "FLAG_COLOR_1_B";
    private const string FLAG_COLOR_2_R = "FLAG_COLOR_2_R";
    private const string FLAG_COLOR_2_G = "FLAG_COLOR_2_G";
    private const string FLAG_COLOR_2_B = "FLAG_COLOR_2_B";
    private const string FLAG_COLOR_3_R = "FLAG_COLOR_3_R";
    private const string FLAG_COLOR_3_G = "FLAG_COLOR_3_G";
    private const string FLAG_COLOR_3_B = "FLAG_COLOR_3_B";
    private const string BLUE_FLAG_COLOR_TEMPLATE = "BLUE_FLAG_COLOR_TEMPLATE";
    private const string GREEN_FLAG_COLOR_TEMPLATE = "GREEN_FLAG_COLOR_TEMPLATE";
    private const string RED_FLAG_COLOR_TEMPLATE = "RED_FLAG_COLOR_TEMPLATE";
    private const string TERRORISM_MGR_ID = "TERRORISM_MGR_ID";

    /// <summary>
    /// When true, interialName holds a user-chosen name, and SetupCountryName keeps it for original
    /// and newly created countries instead of recomputing it.
    /// </summary>
    public bool hasCustomName;
    public string interialName = string.Empty; //this var is used to store current name of country, when HasCustomName is set to true countruy name consist that variable
    public string localzationKey = string.Empty; //this var is used to get localization key, when HasCustomName is set to true this var is not used in game but is still consusts value (is used when user decide to reset country name to default)
    /// <summary>
    /// Filled by SetCountryId with the id in use before renaming; OrginalCountryId falls back to id
    /// while this is empty.
    /// </summary>
    public string orginalId=string.Empty; //this var consits orginal id for this country (that id is setup in world editor)
    public Texture2D originalFlagTex; //this is the texutre for country, this was load from file
    /// <summary>
    /// Set together with flagSprite by LoadFlag, SetFlag and GenerateFlagTexture.
    /// </summary>
    public Texture2D flagTex; //this is the texutre for country, but texture is generated based on one pixel in the texture
    //please do not remove that regions There are convience for object inspector
    #region value for terrorist
    public int monthSinceLastVoting = 6; //this value is used only fot terrorist. some nation are treaten as terrorist, because they never have time to do any elections
    #endregion
    #region values for starting point
    /// <summary>
    /// Also written by Setup for a new nation from RandomColors, seeded with the liberator's
    /// colour; saved as three floats without alpha.
    /// </summary>
    public Color colorOnMap; //is this was first load this value is load from file, but sec          must generate the rest at the same color as owner or rand color
    public int startingMoney = 100; //if this country is load as first this value will be use for first time init player money
    public int startingDebt = 10; //same as starting money in effect
    public float taxingRate=0.3f; //number from 0.0f to 1.0f, first time init tax income
    public float unemployedRate=0.1f; //number from 0.0f to 1.0f, this values describe what part of pupolation is unemployed in first time initialization
    public Sprite flagSprite; //this is flag texture form sprite that is used in game by user interface
    public int economyControl;
    public int control;
    public int militarism;
    #endregion

    #region provinces and cultures list
    public bool overwritePointsSettings;
    public int startingActionPoints;
    public IndustryLevel.Type startingIndustryProfile;
    public string capitalProvince = string.Empty;
    [HideInInspector]
    public string capitalProvinceName=string.Empty; //is not used in program only in editor to be user-friendly
    /// <summary>
    /// Lists of province ids: provinces are those the country starts with, and coreProvinces are
    /// those it claims, which AddCoreProvince and RemoveCoreFromProvince edit at runtime.
    /// </summary>
    public List<NameIndex> provinces = new List<NameIndex>();
    public List<NameIndex> coreProvinces = new List<NameIndex>();
    public List<NameIndex> cultures = new List<NameIndex>(); //starting cultures, is used to setup current cultures
    /// <summary>
    /// Rebuilt from world data by Setup and LoadValues; for a new nation it holds only the source
    /// province's culture.
    /// </summary>
    private List<Culture> currCultures = new List<Culture>();
    //this are current cultures, that are read from orginal cultures. this cultures dosn't mach country cultres they can be more numerous, and maybe they won't mach with original country setting.
    public List<Culture> CurrentCultures
    {
        get
        {
            return currCultures;
        }
    }
    #endregion

    public int warheadsOnStartup; //amount of nuclear warheads at which country start (included only if exist on start)

    //Flag created in editor
    public bool haveCustomFlag;
    /// <summary>
    /// Must be in the range 0 to count-1 of ParameterProvider.FlagTemplatesForNewCountry; LoadFlag
    /// returns without building a flag when it is outside that range.
    /// </summary>
    public int customFlagTemplateIndex;// index of teplate in canges in list in parameter provider
    public int blueFlagTemplateColourIndex;
    public int greenFlagTemplateColourIndex;
    public int redFlagTemplateColourIndex;
    /// <summary>
    /// Used to replace template pixels: colour 1 for blue pixels and for every pixel matching none
    /// of the three template colours, colour 2 for green, and colour 3 for red.
    /// </summary>
    public Color customFlagColor1 = Color.white;
    public Color customFlagColor2 = Color.white;
    public Color customFlagColor3 = Color.white;

    /// <summary>
    /// Reference colours looked for in flag templates; each template pixel is compared against them
    /// with == in the order blue, green, red.
    /// </summary>
    private static Color templateColorBlue=new Color(0, 0, 1);
    private static Color templateColorGreen= new Color(0, 1, 0);
    private static Color templateColorRed = new Color(1, 0, 0);

    /// <summary>
    /// Size in pixels of every generated flag texture and of the rectangle used for every flag
    /// sprite: 128 by 64, so building a flag visits 8192 pixels.
    /// </summary>
    private static int width=128;
    private static int height = 64;

    //Only for this version
    private int newCountryPrefixIndex = -1;
    /// <summary>
    /// For rebel and terrorist countries this province's name goes into the country name.
    /// SetCountryId also writes the previous id here.
    /// </summary>
    private string sourceProvinceId=string.Empty;
    private CountrySourceType countryType;
    public bool cantBePlayed;
    // only for editor
    private Dictionary<GlobalPlayer, List<PlayerProvince>> coreProvincesByOtherPlayers =
        new Dictionary<GlobalPlayer, List<PlayerProvince>>();

    /// <summary>
    /// Kept on the claiming side: the PlayerProvince objects of this country's cores, wherever they
    /// lie. Filled by FillCoreProvinces and AddCoreProvince.
    /// </summary>
    private List<PlayerProvince> coreProvincesInOtherPlayers =
        new List<PlayerProvince>();

    /// <summary>
    /// Skipped by the formatter, so after loading Owner is null until it is reassigned;
    /// UpdateCoreProvincesInfo returns early while it is null.
    /// </summary>
    [NonSerialized]
    private GlobalPlayer _owner;

    [SerializeField]
    private bool useCustomScenarioDescription;
    [SerializeField]
    private string customDescriptionDefaultScenario = string.Empty;
    [SerializeField]
    private string customTitleDefaultScenario = string.Empty;
    [HideInInspector]
    public bool showProjectsInEditor;
    [SerializeField]
    private List<CountryTaskManager> additionalTasks = new List<CountryTaskManager>();
    [SerializeField]
    private string additionalTasksId=string.Empty;

    public List<string> implementedProjects= new List<string>();

    //Control & Militarism
    public List<SelectedUnit> army=new List<SelectedUnit>();

    public bool ShowTasksInEditor { get; set; }

    public GlobalPlayer Owner
    {
        get
        {
            return _owner;
        }
        set
        {
            _owner = value;
        }
    }

    public string CustomDescriptionDefaultScenario
    {
        get
        {
            return customDescriptionDefaultScenario;
        }
        set
        {
            customDescriptionDefaultScenario = value;
        }
    }

    public string CustomTitleDefaultScenario
    {
        get
        {
            return customTitleDefaultScenario;
        }
        set
        {
            customTitleDefaultScenario =  value;
        }
    }

    public bool UseCustomScenarioDescription
    {
        get
        {
            return useCustomScenarioDescription;
        }
        set
        {
            useCustomScenarioDescription = value;
        }
    }

    public List<CountryTaskManager> AdditionalTasks
    {
        get
        {
            return additionalTasks;
        }
        set
        {
            additionalTasks = value;
        }
    }

    public string AdditionalTasksId
    {
        get
        {
            return additionalTasksId;
        }
        set
        {
            additionalTasksId = value;
        }
    }
    /// <summary>
    /// Starts the terrorism manager id as an empty string rather than null.
    /// </summary>
    public Country()
    {
        SourceTerrorismMangerID = string.Empty;
    }

    /// <summary>
    /// Reads the keys written by GetObjectData. SerializationInfo getters throw when a key is
    /// absent. The two try blocks therefore let data that lacks the name keys, or the three flag
    /// colour indexes, still load with defaults, while any other missing key stops deserialization.
    /// Lists are appended to, relying on the field initializers having created them empty.
    /// </summary>
    public Country(SerializationInfo info, StreamingContext context) 
    {
        id = info.GetString(ID);
        try
        {
            interialName = info.GetString(INTERNAL_NAME);
            hasCustomName = info.GetBoolean(HAS_CUSTOM_NAME);
        }
        catch(Exception ex)
        {
            // Without a stored name, the country is treated as using its localized name.
            hasCustomName = false;
            LoadLocalization();
            Debug.LogError(ex.Message + " setting default values");
        }
        
        // Stored as an int, so the numeric values of CountrySourceType must not change.
        CountryType = (Country.CountrySourceType)info.GetInt32(COUNTRY_SOURCE_TYPE);
        NewCountryPrefixIndex = info.GetInt32(NEW_COUNTRY_PREFIX);
        localzationKey = info.GetString(NAME);
        SourceProvinceId = info.GetString(SOURCE_PROVINCE_ID);
        // Alpha is not stored; the three-argument Color constructor sets it to 1.
        colorOnMap = new Color(info.GetSingle(MAP_COLOR_R), info.GetSingle(MAP_COLOR_G), info.GetSingle(MAP_COLOR_B));

        LoadList(info, provinces, PROVINCE_NR, PROVINCE);
        LoadList(info, coreProvinces, CORE_PROVINCE_NR, CORE_PROVINCE);
        LoadList(info, cultures, START_CULTURE_NR, START_CULTURE);

        int cultureNr = info.GetInt32(CULTURE_NR);
        for (int i = 0; i < cultureNr; i++)
        {
            // Each current culture is stored as a whole serialized Culture object, not as an id.
            Culture loadedCulture = (Culture)info.GetValue(string.Format(CULTURE, i), typeof(Culture));
            currCultures.Add(loadedCulture);
        }
        haveCustomFlag = info.GetBoolean(HAVE_GENERATED_FLAG);
        customFlagTemplateIndex = info.GetInt32(FLAG_TEMPLATE);
        customFlagColor1 = new Color(info.GetSingle(FLAG_COLOR_1_R), info.GetSingle(FLAG_COLOR_1_G), info.GetSingle(FLAG_COLOR_1_B));
        customFlagColor2 = new Color(info.GetSingle(FLAG_COLOR_2_R), info.GetSingle(FLAG_COLOR_2_G), info.GetSingle(FLAG_COLOR_2_B));
        customFlagColor3 = new Color(info.GetSingle(FLAG_COLOR_3_R), info.GetSingle(FLAG_COLOR_3_G), info.GetSingle(FLAG_COLOR_3_B));
        try
        {
            blueFlagTemplateColourIndex = info.GetInt32(BLUE_FLAG_COLOR_TEMPLATE);
            greenFlagTemplateColourIndex = info.GetInt32(GREEN_FLAG_COLOR_TEMPLATE);
            redFlagTemplateColourIndex = info.GetInt32(RED_FLAG_COLOR_TEMPLATE);
        }
        catch(Exception)
        {
            // Defaults used when the three indexes are absent: blue 0, green 1, red 2.
            blueFlagTemplateColourIndex = 0;
            greenFlagTemplateColourIndex = 1;
            redFlagTemplateColourIndex = 2;
        }
        SourceTerrorismMangerID = info.GetString(TERRORISM_MGR_ID);
    }

    /// <summary>
    /// Id of the TerrorismManager whose icon LoadValues uses as the flag for a temporary player;
    /// saved in both formats.
    /// </summary>
    public string SourceTerrorismMangerID
    {
        get;
        set;
    }

    public int NewCountryPrefixIndex
    {
        get
        {
            return newCountryPrefixIndex;
        }
        set
        {
            newCountryPrefixIndex = value;
        }
    }

    public CountrySourceType CountryType
    {
        get { return countryType; }
        set { countryType = value; }
    }

    public string SourceProvinceId
    {
        get
        {
            return sourceProvinceId;
        }
        set
        {
            sourceProvinceId = value;
        }
    }

    /// <summary>
    /// Example: after SetCountryId("B") on a country with id "A", this returns "A". A country that
    /// was never renamed has an empty orginalId and returns its own id.
    /// </summary>
    public string OrginalCountryId
    {
        get
        {
            if (!string.IsNullOrEmpty(orginalId))
            {
                return orginalId;
            }
            return id;
        }
    }

    /// <summary>
    /// Ignores a null, empty or unchanged id. Otherwise the old id is kept in orginalId and also
    /// copied to SourceProvinceId, replacing the province id stored there. Only the most recent
    /// previous id survives, so renaming A to B and then to C leaves orginalId as B.
    /// </summary>
    public void SetCountryId(string newId)
    {
        if(!string.IsNullOrEmpty(newId) && id!=newId)
        {
            orginalId = id;
            id = newId;
            SourceProvinceId = orginalId;
        }
    }

    /// <summary>
    /// Returns null when the list is empty.
    /// </summary>
    public CountryTaskManager GetFirstAdditionalTasks()
    {
        if(AdditionalTasks.Count>0)
        {
            return AdditionalTasks[0];
        }
        return null;
    }

    public CountryTaskManager GetAdditionalTasks()
    {
        return GetAdditionalTasks(AdditionalTasksId);
    }

    /// <summary>
    /// Returns null for a null or empty id, or when no manager's ManagerId matches; with duplicate
    /// ids the first match wins.
    /// </summary>
    public CountryTaskManager GetAdditionalTasks(string tasksId)
    {
        if(string.IsNullOrEmpty(tasksId))
        {
            return null;
        }

        CountryTaskManager mgr = AdditionalTasks.Find(obj =>
        {
            return obj.ManagerId == tasksId;
        });

        return mgr;
    }
  
    /// <summary>
    /// True when any province in coreProvincesInOtherPlayers is owned by a player other than this
    /// country's Owner, that is, when one of this country's cores lies in another country. It only
    /// reads the list.
    /// </summary>
    private bool UpdateCoreProvincesInOtherCountriesList()
    {
        bool result = coreProvincesInOtherPlayers.Find(obj =>
        {
            return obj.Owner!=Owner;
        })!=null;

        return result;
    }

    /// <summary>
    /// Prunes and queries the owner-side map. A claimant is dropped when its list is empty or its
    /// NoneExist is set. The method returns true if any remaining claimant's list holds a province
    /// that claimant does not own. Removals are gathered first because a Dictionary cannot be
    /// changed while its keys are enumerated.
    /// </summary>
    private bool UpdateCoreProvincesByOtherCountries()
    {
        List<GlobalPlayer> toRemove = new List<GlobalPlayer>();

        bool foundProvince = false;

        foreach (GlobalPlayer player in coreProvincesByOtherPlayers.Keys)
        {
            List<PlayerProvince> provinces = coreProvincesByOtherPlayers[player];
            if (provinces.Count == 0 || player.NoneExist)
            {
                toRemove.Add(player);
                continue;
            }
            
            if (provinces.Find(obj=>
            {
                return obj.Owner != player;
            })!=null)
            {
                foundProvince = true;
            }
        }

       for(int i=0; i<toRemove.Count;i++)
        {
            coreProvincesByOtherPlayers.Remove(toRemove[i]);
        }


        return foundProvince;
    }

	/// <summary>
	/// Rebuilds the claiming-side list from coreProvinces using world data, and registers each
	/// claimed province with its owner's country. Provinces without a container are skipped.
	/// Provinces whose owner is this country's Owner are still added to the list, but the guard in
	/// AddToCoreProvincesByOtherPlayers refuses a claimant equal to that country's Owner. Other
	/// countries' maps are not cleared here, so repeated calls rely on that method skipping
	/// duplicates.
	/// </summary>
	public void FillCoreProvinces(){
        WorldDataProvider provider = GlobalManager.Instance.WorldData;

        coreProvincesInOtherPlayers.Clear();

        for (int i = 0; i < coreProvinces.Count; i++)
		{
			NameIndex nameIndex = coreProvinces[i];
            Province prov = provider.GetProvince(nameIndex.nameID);
            if(prov!=null && prov.ProvinceContainer!=null)
            {
                PlayerProvince playerProvince = prov.ProvinceContainer;
                coreProvincesInOtherPlayers.Add(prov.ProvinceContainer);
                if (playerProvince.Owner!=null)
                {
                    playerProvince.Owner.Country.AddToCoreProvincesByOtherPlayers(playerProvince, Owner);
                }
            }
		}
	}

    /// <summary>
    /// Asks each country holding one of this country's cores to refresh its own flags. Provinces
    /// with no owner, or owned by this country, are skipped.
    /// </summary>
    public void UpdateOtherPlayersCoreProvincesInfo()
    {
        for (int i = 0; i < coreProvincesInOtherPlayers.Count; i++)
        {
            PlayerProvince playerProvince = coreProvincesInOtherPlayers[i];
            if(playerProvince!=null && playerProvince.Owner!=null && playerProvince.Owner!=Owner)
            {
                playerProvince.Owner.Country.UpdateCoreProvincesInfo();
            }
        }
    }

    /// <summary>
    /// Refreshes Owner's two core flags from both bookkeeping sides, then recalculates Militarism
    /// and Control after the flags are set. Does nothing when there is no Owner.
    /// </summary>
    public void UpdateCoreProvincesInfo()
    {
        if (Owner == null)
        {
            return;
        }
        Owner.OtherCountryHaveCoreProvineInIt= UpdateCoreProvincesByOtherCountries();
        Owner.HaveCoreProvinceInOtherCountry = UpdateCoreProvincesInOtherCountriesList();
        Owner.Militarism.CalculateValue();
        Owner.Control.CalculateValue();
    }

	/// <summary>
	/// Rebuilds current cultures from the starting culture ids, attaching to each culture the
	/// civilization found by its id in the same provider. It then sets the name from localization,
	/// even when hasCustomName is true, and rebuilds the template flag when haveCustomFlag is set.
	/// </summary>
	public override void Setup(WorldDataProvider dataProvider){
        currCultures.Clear();
        foreach (NameIndex startCultureName in cultures)
        {
            Culture originalCulture = dataProvider.GetCulture(startCultureName.nameID);
            originalCulture.CurrentCivilization = dataProvider.GetCivilization(originalCulture.cuvilizationId);
            currCultures.Add(originalCulture);
        }

        LoadLocalization();
        //Only for version 1.6

        if(haveCustomFlag)
        {
            LoadFlag();
        }
    }

    /// <summary>
    /// An empty lookup result becomes a single space, so this method never leaves interialName
    /// empty.
    /// </summary>
    public void LoadLocalization()
    {
        LanguageManager lang = LanguageManager.Instance;
        string value = lang.GetValue(localzationKey);
        if(value!=string.Empty)
        {
            interialName = value;
        }
        else
        {
            interialName = " ";
        }
       
    }

	/// <summary>
	/// Prepares a country created from a province. It gets the given name, the source province's
	/// culture as its only current culture, a random map colour derived from the liberator's colour
	/// and a random template flag. The scenario's default army is appended to army, so a second
	/// call would append it again.
	/// </summary>
	public void Setup(PlayerProvince sourceProvince, GlobalPlayer liberator, string countryName)//for new nation
    {
        CurrentCultures.Clear();
        WorldDataProvider dataPrvider = GlobalManager.Instance.WorldData;

        interialName = countryName;

        //culture
        CurrentCultures.Add(sourceProvince.Prov.CurrentCulture);
       
        //color
        RandomColors colorRander = RandomColors.Instance;
        colorOnMap = colorRander.SetRandomColor(liberator.Country.colorOnMap);
        
        //normal flags
        GenerateFlagTexture(width, height);

        army.AddRange(GlobalManager.Instance.Scenario.defaultArmy);
    }
    /// <summary>
    /// Rejects empty or unchanged names. hasCustomName becomes true only when the new name differs
    /// from the localized name, so typing back the localized text clears the custom flag.
    /// </summary>
    public void ChangeCountryName(string newCountryName)
    {
        if (string.IsNullOrEmpty(newCountryName))
        {
            Debug.Log("Nie mozna zmienic nazwy kraju na pusta!");
            return;
        }
        if(newCountryName==interialName)
        {

            return;
        }
        string value = LanguageManager.Instance.GetValue(localzationKey);
        hasCustomName = value!= newCountryName;
        interialName = newCountryName;
    }

    /// <summary>
    /// Rebuilds flagTex and flagSprite from the saved template index and colours, using the given
    /// provider or, if none is given, the global one. It uses the same pixel rule as
    /// GenerateFlagTexture but keeps the stored colours instead of picking new ones.
    /// </summary>
    public void LoadFlag(ParameterProvider provider=null)
    {
        ParameterProvider pp = provider;
        if(pp==null)
        {
            pp = GlobalManager.Instance.ParametersProvider;
        }

        List<Texture> flagTemplates = pp.FlagTemplatesForNewCountry;
        if (customFlagTemplateIndex<0 || customFlagTemplateIndex >= flagTemplates.Count)
        {
            return;
        }
        // The cast to Texture2D is needed for GetPixel and throws if a template is some other kind
        // of Texture.
        Texture2D template = (Texture2D)flagTemplates[customFlagTemplateIndex];

        Texture2D flag = new Texture2D(width, height);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Color color = template.GetPixel(x, y);
                if (color == templateColorBlue)
                {
                    flag.SetPixel(x, y, customFlagColor1);
                    continue;
                }
                if (color == templateColorGreen)
                {
                    flag.SetPixel(x, y, customFlagColor2);
                    continue;
                }
                if (color == templateColorRed)
                {
                    flag.SetPixel(x, y, customFlagColor3);
                    continue;
                }
                flag.SetPixel(x, y, customFlagColor1);
            }
        }

        // Apply uploads the SetPixel changes; without it the texture would not show them.
        flag.Apply();
        flagTex = flag;
        flagSprite = Sprite.Create(flag, new Rect(0,0,width,height), new Vector2(0.5f,0.5f));
    }

    /// <summary>
    /// A null texture is logged and ignored. The sprite always covers 128 by 64 pixels from the
    /// texture's corner, whatever the texture's own size.
    /// </summary>
    public void SetFlag(Texture2D flagTexture,bool isCustomFlag)
    {
        if (flagTexture==null)
        {
            Debug.Log("flag Texture nie moze byc nullem!");
            return;
        }
        haveCustomFlag = isCustomFlag;
        flagTex = flagTexture;
        flagSprite = Sprite.Create(flagTexture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Picks a new template and new colours only when a flag sprite already exists; otherwise
    /// nothing changes.
    /// </summary>
    public void SetRandomFlag(ParameterProvider provider=null)
    {
        if (flagSprite != null)
        {
            GenerateFlagTexture(width,height,provider);
        }
    }

	/// <summary>
	/// Adds a claim on a province unless the province is null, has no Prov or is already a core.
	/// Relations are updated for owner in every accepted case. When owner is another player, both
	/// bookkeeping sides are updated and this country's flags are refreshed. Here owner is the
	/// province's holder: it is the country whose owner-side map records the claim.
	/// </summary>
	public void AddCoreProvince(PlayerProvince province,GlobalPlayer owner){
		if (province == null || province.Prov==null||ProvinceInCountryCore(province.Prov.id))
        {
			return;
		}
		coreProvinces.Add(new NameIndex(province.Prov.id));
        GlobalManager.Instance.relations.UpdateRelationsAfterChangeCulture(owner);
        if (owner!=null && owner!=Owner)
        {
            coreProvincesInOtherPlayers.Add(province);
            owner.Country.AddToCoreProvincesByOtherPlayers(province, Owner);
            UpdateCoreProvincesInfo();
        }
	}

	/// <summary>
	/// Mirror of AddCoreProvince. It removes the first core entry with the province's id, then
	/// undoes the bookkeeping on both sides and refreshes flags when owner is another player.
	/// Nothing happens when the province is not a core.
	/// </summary>
	public void RemoveCoreFromProvince(PlayerProvince province,GlobalPlayer owner){

		if (province != null && province.Prov!=null) {
			NameIndex ni=coreProvinces.Find(pr=>pr.nameID==province.Prov.id);

			if(ni!=null){
				coreProvinces.Remove(ni);
                GlobalManager.Instance.relations.UpdateRelationsAfterChangeCulture(owner);
                if (owner!=null && owner != Owner)
                {
                    coreProvincesInOtherPlayers.Remove(province);
                    owner.Country.RemoveCoreProvincesByOtherPlayers(province, Owner);
                    UpdateCoreProvincesInfo();
                    }
			}		
		}
	}

    /// <summary>
    /// Owner-side registration recording that otherPlayer claims playerProvince. Ignores nulls and
    /// claims by this country's own Owner; creates the list on the first claim and skips duplicates
    /// afterwards.
    /// </summary>
    public void AddToCoreProvincesByOtherPlayers(PlayerProvince playerProvince,GlobalPlayer otherPlayer)
    {
        if (playerProvince == null || otherPlayer == null||otherPlayer==Owner)
        {
            return;
        }
        List<PlayerProvince> provinces;
       if(!coreProvincesByOtherPlayers.TryGetValue(otherPlayer, out provinces))
        {
            provinces = new List<PlayerProvince>();
            provinces.Add(playerProvince);
            coreProvincesByOtherPlayers.Add(otherPlayer, provinces);
            return;
        }

        if(!provinces.Contains(playerProvince))
        {
            provinces.Add(playerProvince);
        }
    }

    /// <summary>
    /// Removes one claim and drops the claimant's entry once its list is empty, so this path never
    /// leaves a key mapped to an empty list.
    /// </summary>
    public void RemoveCoreProvincesByOtherPlayers(PlayerProvince playerProvince, GlobalPlayer otherPlayer)
    {
        if (playerProvince == null || otherPlayer == null || otherPlayer == Owner)
        {
            return;
        }
        List<PlayerProvince> provinces;
        if (coreProvincesByOtherPlayers.TryGetValue(otherPlayer, out provinces))
        {
            if(provinces.Contains(playerProvince))
            {
                provinces.Remove(playerProvince);
            }
            if (provinces.Count == 0)
            {
                coreProvincesByOtherPlayers.Remove(otherPlayer);
            }
        }

    }

    #region ColorAndFlag

    /// <summary>
    /// Marks the flag as custom, picks a template index with integer Random.Range (exclusive upper
    /// bound, so 0 to count-1), chooses three colours and paints the template with the same rule as
    /// LoadFlag.
    /// </summary>
    private void GenerateFlagTexture(int width,int height,ParameterProvider provider=null)
    {
        haveCustomFlag = true;

        ParameterProvider pp = provider;
        if (pp == null)
        {
            pp = GlobalManager.Instance.ParametersProvider;
        }

        List<Texture> flagTemplates = pp.FlagTemplatesForNewCountry;
        customFlagTemplateIndex = UnityEngine.Random.Range(0, flagTemplates.Count);
        Texture2D template = (Texture2D)flagTemplates[customFlagTemplateIndex];

        RandomColors randomer = RandomColors.Instance;
        // Each colour is seeded from the one before, starting from black: colour 2 is chosen
        // relative to colour 1, and colour 3 relative to colour 2.
        customFlagColor1 = randomer.SetRandomColor(Color.black);
        customFlagColor2 = randomer.SetRandomColor(customFlagColor1);
        customFlagColor3 = randomer.SetRandomColor(customFlagColor2);

        Texture2D flag = new Texture2D(width, height);
        if(flagSprite==null)
        {
            flagSprite = new Sprite();
        }
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Color color = template.GetPixel(x, y);
			    if (color == templateColorBlue)
			    {
				    flag.SetPixel(x,y,customFlagColor1);
					continue;
			    }
			    if (color == templateColorGreen)
                {
				    flag.SetPixel(x,y,customFlagColor2);
					continue;
			    }
			    if (color == templateColorRed)
                {
				    flag.SetPixel(x,y,customFlagColor3);
					continue;
			    }
			    flag.SetPixel(x,y,customFlagColor1);
            }
        }
		
		flag.Apply();
		flagTex=flag;
        flagSprite = Sprite.Create(flag, new Rect(0, 0, width, height),new Vector2(0.5f,0.5f));
    }

    #endregion

    /// <summary>
    /// Only logs a missing capital, provinces, cultures or army; it neither stops nor changes
    /// anything.
    /// </summary>
    public override void CheckIfIsSetupCorect()
    {
        base.CheckIfIsSetupCorect();
        if (string.IsNullOrEmpty(capitalProvince))
        {
            Debug.Log("Capital province for country " + id+ " not setup");
        }
        if(provinces.Count==0)
        {
            Debug.Log("Country " + id+ " haven't any province setup");
        }

        if(cultures.Count==0)
        {
            Debug.Log("Country "+id+ " haven't any culture setup");
        }
        if(army.Count==0)
        {
            Debug.Log("Country " + id + " haven't any military units");
        }
    }

    /// <summary>
    /// Linear scan by id; returns false when the list is null or empty.
    /// </summary>
    public bool ProvinceInCountry(string provinceId)
    {
        if (provinces != null)
        {
            for (int i = 0; i < provinces.Count; i++)
            {
                if (provinces[i].nameID == provinceId)
                {
                    return true;
                }
            }
            return false;
        }
        return false;
    }

    public bool ProvinceInCountryCore(string provinceId)
    {
        if (coreProvinces != null)
        {
            for (int i = 0; i < coreProvinces.Count; i++)
            {
                if (coreProvinces[i].nameID == provinceId)
                {
                    return true;
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as any province held by otherCountry is one of this country's cores.
    /// </summary>
    public bool HaveCoreProvinceInOtherCountry(GlobalPlayer otherCountry)
    {
        for (int j = 0; j < otherCountry.Provinces.Count; j++)
        {
            PlayerProvince prov = otherCountry.Provinces[j];
            if (ProvinceInCountryCore(prov.Prov.id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks the starting culture ids, not CurrentCultures; the overload below checks current
    /// cultures by id.
    /// </summary>
    public bool CultureInCountry(string cultureId)
    {

        for (int i = 0; i < cultures.Count; i++)
        {
            if (cultures[i].nameID == cultureId)
            {
                return true;
            }
        }
        return false;
    }

    public bool CultureInCountry(Culture cult)
    {
        for (int i = 0; i < CurrentCultures.Count; i++)
        {
            if (CurrentCultures[i].id == cult.id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares the civilization id stored on each current culture.
    /// </summary>
    public bool CivilizationInCountry(string civId)
    {
        for (int i = 0; i < CurrentCultures.Count; i++)
        {
            if (CurrentCultures[i].cuvilizationId == civId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares by reference against the civilization attached in Setup or LoadValues; a null
    /// argument returns false.
    /// </summary>
    public bool CivilizationInCountry(Civilization civilization)
    {
        if(civilization!=null)
        {
            for (int i = 0; i < CurrentCultures.Count; i++)
            {
                if (CurrentCultures[i].CurrentCivilization == civilization)
                {
                    return true;
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Returns false for a null civilization; otherwise returns the inverted result of
    /// NullCheck.IsNull on the culture, given a message naming the civilization and this country.
    /// </summary>
    private bool IsCultureCivilizationCorrect(Civilization civilization,Culture currentCulture)
    {
        if (civilization == null)
        {
            return false;
        }

        bool result = NullCheck.IsNull(currentCulture, string.Format("could not find civilization {0} in country {1} (culture is null)",
            civilization.interialName, interialName));

        return !result;
    }

    /// <summary>
    /// Chooses the name by CountryType. Original and newly created countries keep a custom name.
    /// Rebel and terrorist countries are renamed only when SourceProvinceId resolves to a province;
    /// otherwise they keep their current name. Example: if REBELS localizes to "Rebels" and the
    /// province is named "North", a rebel country becomes "Rebels North".
    /// </summary>
    public void SetupCountryName()
    {
        Province source = GlobalManager.Instance.WorldData.GetProvince(SourceProvinceId);
        
        int pos = 0;
        if (CountryType == CountrySourceType.Orginal && !hasCustomName)
        {
            LoadLocalization();
           
        } else if (CountryType == CountrySourceType.NewCreated && !hasCustomName)
        {
            interialName = GlobalManager.Instance.Countries.GetNewCountryName(SourceProvinceId, true, NewCountryPrefixIndex,out pos);
        } else if(CountryType == CountrySourceType.RiotCountry && source!=null)
        {
            interialName = string.Format("{0} {1}", LanguageManager.Instance.GetValue("REBELS"),source.interialName);
        } else if(CountryType == CountrySourceType.TerroristCountry && source != null)
        {
            // The localized TERRORIST_FROM text serves as the format string, with the province
            // name filling {0}.
            interialName = string.Format(LanguageManager.Instance.GetValue("TERRORIST_FROM"), source.interialName);
        }
    }

    /// <summary>
    /// Copies a country for a player. The name fields, type, prefix index and source province must
    /// be set before SetupCountryName, which reads them. Lists are copied entry by entry, and
    /// current cultures are looked up again in world data by id. The flag sprite is replaced for
    /// riot players, and for temporary players whose terrorism manager is found.
    /// </summary>
    public void LoadValues(Country source,GlobalPlayer owner) 
    {
        id = source.id;
        interialName = source.interialName;
        hasCustomName = source.hasCustomName;
        colorOnMap = source.colorOnMap;
        localzationKey= source.localzationKey;
        CountryType = source.CountryType;
        NewCountryPrefixIndex = source.NewCountryPrefixIndex;
        SourceProvinceId = source.SourceProvinceId;
        SetupCountryName();


        // Gives the owner's block a name if it has none.
        if (owner.MemberOfBlock!=null && string.IsNullOrEmpty(owner.MemberOfBlock.BlockName))
        {
            owner.MemberOfBlock.GenerateName();
        }


        LoadList(provinces, source.provinces);
        LoadList(coreProvinces, source.coreProvinces);
        LoadList(cultures, source.cultures);

        currCultures.Clear();
        foreach (Culture item in source.currCultures)
        {
            Culture loadedCulture = GlobalManager.Instance.WorldData.GetCulture(item.id);
            loadedCulture.CurrentCivilization = GlobalManager.Instance.WorldData.GetCivilization(item.cuvilizationId);
            currCultures.Add(loadedCulture);
        }
        haveCustomFlag = source.haveCustomFlag;
        customFlagTemplateIndex = source.customFlagTemplateIndex;
        customFlagColor1 = source.customFlagColor1;
        customFlagColor2 = source.customFlagColor2;
        customFlagColor3 = source.customFlagColor3;

        blueFlagTemplateColourIndex = source.blueFlagTemplateColourIndex;
        greenFlagTemplateColourIndex = source.greenFlagTemplateColourIndex;
        redFlagTemplateColourIndex = source.redFlagTemplateColourIndex;
        SourceTerrorismMangerID = source.SourceTerrorismMangerID;
        if (owner.IsRiotPlayer)
        {
            flagSprite = owner.FlagForRiots;
        }else if(owner.IsTemporaryPlayer)
        {
            TerrorismManager tm = GlobalManager.Instance.GetTerrorismManger(SourceTerrorismMangerID);
            if (tm != null)
            {
                flagSprite = tm.terroristFightIconSprite;
            }
        }
    }

    /// <summary>
    /// True when the global country registry knows this id.
    /// </summary>
    private bool IsOrginalCountry()
    {
        return GlobalManager.Instance.Countries.GetCountry(id) != null;
    }

    #region LoadSaveObject
    /// <summary>
    /// Clears the destination and fills it with new NameIndex copies, so later edits to one list do
    /// not touch the other.
    /// </summary>
    private void LoadList(List<NameIndex> destany_list, List<NameIndex> source_list)
    {
        destany_list.Clear();

        foreach (NameIndex sourceIndexName in source_list)
        {
            destany_list.Add(new NameIndex(sourceIndexName));
        }
    }
    /// <summary>
    /// Appends count entries read under keys built from elm_id, such as START_CULTURE_0,
    /// START_CULTURE_1 and so on.
    /// </summary>
    private void LoadList(SerializationInfo info, List<NameIndex> list, string nr_id, string elm_id)
    {
        int count = info.GetInt32(nr_id);

        for (int i = 0; i < count; i++)
        {
            NameIndex nameIndex = (NameIndex)info.GetValue(string.Format(elm_id, i), typeof(NameIndex));
            list.Add(nameIndex);
        }
    }
   
    /// <summary>
    /// Binary variant: reads the count, then that many NameIndex records in stream order.
    /// </summary>
    private void LoadList(BinaryReader reader, List<NameIndex> list, string nr_id, string elm_id)
    {
        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            NameIndex nameIndex = new NameIndex();
            nameIndex.LoadObject(reader);
            list.Add(nameIndex);
        }
    }

    /// <summary>
    /// Reads the exact field order written by SaveObject, so a change to one must be mirrored in
    /// the other. The two try blocks catch read errors, such as reaching the end of the stream, and
    /// fall back to defaults.
    /// </summary>
    public void LoadObject(BinaryReader reader)
    {
        id = reader.ReadString();
        try
        {
            interialName = reader.ReadString();
            hasCustomName = reader.ReadBoolean();
        }
        catch(Exception ex)
        {
            hasCustomName = false;
            LoadLocalization();
            Debug.LogError(ex.Message + " setting default values");
        }
        CountryType = (Country.CountrySourceType)reader.ReadInt32();
        NewCountryPrefixIndex = reader.ReadInt32();
        localzationKey = reader.ReadString();
        SourceProvinceId = reader.ReadString();
        colorOnMap = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

        LoadList(reader, provinces, PROVINCE_NR, PROVINCE);
        LoadList(reader, coreProvinces, CORE_PROVINCE_NR, CORE_PROVINCE);
        LoadList(reader, cultures, START_CULTURE_NR, START_CULTURE);

        int cultureNr = reader.ReadInt32();
        for (int i = 0; i < cultureNr; i++)
        {
            // Each current culture is read as a full Culture object.
            Culture loadedCulture = new Culture();
            loadedCulture.LoadObject(reader);
            currCultures.Add(loadedCulture);
        }
        haveCustomFlag = reader.ReadBoolean();
        customFlagTemplateIndex = reader.ReadInt32();
        customFlagColor1 =new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        customFlagColor2 = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        customFlagColor3 = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        try
        {
            blueFlagTemplateColourIndex = reader.ReadInt32();
            greenFlagTemplateColourIndex = reader.ReadInt32();
            redFlagTemplateColourIndex = reader.ReadInt32();
        }
        catch (Exception)
        {
            blueFlagTemplateColourIndex = 0;
            greenFlagTemplateColourIndex = 1;
            redFlagTemplateColourIndex = 2;
        }
        SourceTerrorismMangerID = reader.ReadString();
    }

    /// <summary>
    /// Writes every persisted field under its key. The order here does not matter to the reader,
    /// but every key the constructor reads outside a try block must be written.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(ID, id);
        info.AddValue(INTERNAL_NAME, interialName);
        info.AddValue(HAS_CUSTOM_NAME, hasCustomName);
        info.AddValue(COUNTRY_SOURCE_TYPE, (int)CountryType);
        info.AddValue(NEW_COUNTRY_PREFIX, NewCountryPrefixIndex);
        info.AddValue(NAME, localzationKey);
        info.AddValue(SOURCE_PROVINCE_ID, SourceProvinceId);
        info.AddValue(MAP_COLOR_R, colorOnMap.r);
        info.AddValue(MAP_COLOR_G, colorOnMap.g);
        info.AddValue(MAP_COLOR_B, colorOnMap.b);

        SaveList(info, provinces, PROVINCE_NR, PROVINCE);
        SaveList(info, coreProvinces, CORE_PROVINCE_NR, CORE_PROVINCE);
        SaveList(info, cultures, START_CULTURE_NR, START_CULTURE);

        // Writes the count first, then CULTURE_0, CULTURE_1 and so on.
        info.AddValue(CULTURE_NR, CurrentCultures.Count);
        for (int i = 0; i < CurrentCultures.Count; i++)
        {
            info.AddValue(string.Format(CULTURE, i), CurrentCultures[i]);
        }
        //Only in this version
        info.AddValue(HAVE_GENERATED_FLAG, haveCustomFlag);
        info.AddValue(FLAG_TEMPLATE, customFlagTemplateIndex);
        info.AddValue(FLAG_COLOR_1_R, customFlagColor1.r);
        info.AddValue(FLAG_COLOR_1_G, customFlagColor1.g);
        info.AddValue(FLAG_COLOR_1_B, customFlagColor1.b);
        info.AddValue(FLAG_COLOR_2_R, customFlagColor2.r);
        info.AddValue(FLAG_COLOR_2_G, customFlagColor2.g);
        info.AddValue(FLAG_COLOR_2_B, customFlagColor2.b);
        info.AddValue(FLAG_COLOR_3_R, customFlagColor3.r);
        info.AddValue(FLAG_COLOR_3_G, customFlagColor3.g);
        info.AddValue(FLAG_COLOR_3_B, customFlagColor3.b);
        info.AddValue(BLUE_FLAG_COLOR_TEMPLATE, blueFlagTemplateColourIndex);
        info.AddValue(GREEN_FLAG_COLOR_TEMPLATE, greenFlagTemplateColourIndex);
        info.AddValue(RED_FLAG_COLOR_TEMPLATE, redFlagTemplateColourIndex);

        info.AddValue(TERRORISM_MGR_ID, SourceTerrorismMangerID);

    }

    /// <summary>
    /// Writes the positional stream read by LoadObject. BinaryWriter.Write(string) throws on null,
    /// so null localization keys and terrorism manager ids are replaced with empty strings first;
    /// this also changes the fields themselves.
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {
        writer.Write(id);
        writer.Write(interialName);
        writer.Write(hasCustomName);
        writer.Write((int)CountryType);
        writer.Write(NewCountryPrefixIndex);
        if (localzationKey==null)
        {
            localzationKey = string.Empty;
        }
        writer.Write(localzationKey);
        writer.Write(SourceProvinceId);
        writer.Write(colorOnMap.r);
        writer.Write(colorOnMap.g);
        writer.Write(colorOnMap.b);

        // Each list is written as its count followed by its entries.
        SaveList(writer, provinces, PROVINCE_NR, PROVINCE);
        SaveList(writer, coreProvinces, CORE_PROVINCE_NR, CORE_PROVINCE);
        SaveList(writer, cultures, START_CULTURE_NR, START_CULTURE);

        writer.Write(CurrentCultures.Count);
        for (int i = 0; i < CurrentCultures.Count; i++)
        {
            CurrentCultures[i].SaveObject(writer);
        }
        writer.Write(haveCustomFlag);
        writer.Write(customFlagTemplateIndex);
        writer.Write(customFlagColor1.r);
        writer.Write(customFlagColor1.g);
        writer.Write(customFlagColor1.b);
        writer.Write(customFlagColor2.r);
        writer.Write(customFlagColor2.g);
        writer.Write(customFlagColor2.b);
        writer.Write(customFlagColor3.r);
        writer.Write(customFlagColor3.g);
        writer.Write(customFlagColor3.b);
        writer.Write(blueFlagTemplateColourIndex);
        writer.Write(greenFlagTemplateColourIndex);
        writer.Write(redFlagTemplateColourIndex);
        if(SourceTerrorismMangerID==null)
        {
            SourceTerrorismMangerID = string.Empty;
        }
        writer.Write(SourceTerrorismMangerID);

    }
    /// <summary>
    /// Writes the count, then each NameIndex's own fields.
    /// </summary>
    private void SaveList(BinaryWriter writer, List<NameIndex> list, string nr_id, string elm_id)
    {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].SaveObject(writer);
        }
    }

    /// <summary>
    /// Stores the count under nr_id and element i under elm_id formatted with i.
    /// </summary>
    private void SaveList(SerializationInfo info, List<NameIndex> list, string nr_id, string elm_id)
    {
        info.AddValue(nr_id, list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            info.AddValue(string.Format(elm_id, i), list[i]);
        }
    }
    #endregion

    /// <summary>
    /// A string id paired with an int, saved both through SerializationInfo and through a binary
    /// stream in the order nameID, then index.
    /// </summary>
    [Serializable]
    public class NameIndex : ISerializable
    {
        private const string NAME_ID = "NAME_ID";
        private const string INDEX = "INDEX";

        public string nameID;
        public int index;

        public NameIndex(string id)
        {
            nameID = id;
        } 
        public NameIndex()
        {

        }

        /// <summary>
        /// Copy constructor LoadList uses to give each list its own entries.
        /// </summary>
        public NameIndex(NameIndex source)
        {
            nameID = source.nameID;
            index = source.index;
        }
        public NameIndex(SerializationInfo info, StreamingContext context)
        {
            nameID = info.GetString(NAME_ID);
            index = info.GetInt32(INDEX);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(NAME_ID, nameID);
            info.AddValue(INDEX, index);
        }

        /// <summary>
        /// Must read in the order SaveObject writes: nameID, then index.
        /// </summary>
        internal void LoadObject(BinaryReader reader)
        {
            nameID = reader.ReadString();
            index = reader.ReadInt32();
        }

        internal void SaveObject(BinaryWriter writer)
        {
            writer.Write(nameID);
            writer.Write(index);
        }

    }

    /// <summary>
    /// Entry type of the army list: a unit id with two ints.
    /// </summary>
    [Serializable]
    public class SelectedUnit
    {
        public string unitID;
        public int index;
        public int number;

        public SelectedUnit()
        {

        }
    }

    /// <summary>
    /// Stored as an int in both formats, so existing numbers must keep their meaning, and a new
    /// member needs a new number.
    /// </summary>
    public enum CountrySourceType
    {
        Orginal=0,
        NewCreated=1,
        RiotCountry=2,
        TerroristCountry=3
    }
}
