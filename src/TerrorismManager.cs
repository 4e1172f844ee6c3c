/*
 * Runs a scenario's terrorism cycle as a component ticked by the global timer. Once activated,
 * each tick does one of two things. Before a war on terror, it rolls whether to offer the human
 * player one. While a war runs, it periodically picks a province and offers the player a terrorist
 * preparation there. Preparations sit in a dictionary keyed by province, gain progress every tick
 * and fire an attack event at 100 unless confirmed; CreateTheatreAgainstTerror turns one into a
 * war against a temporary terrorist player. Counters, flags and preparations persist either
 * through the SaveState/LoadState binary stream or through a TerrorismManagerState snapshot with
 * its own SerializationInfo and binary formats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Utils;
using System.Linq;
using System.Runtime.Serialization;

/// <summary>
/// Ticking comes from the global timer rather than Unity's Update, and only after OnStart has
/// registered this component; being a MonoBehaviour lets it run the delayed notification coroutine
/// after LoadValues.
/// </summary>
[Serializable]
public class TerrorismManager : MonoBehaviour, ITick, iSaver
{
    /// <summary>
    /// The loop OnStart registers the manager in; every counter below (trigger spacing, war length,
    /// attack spacing, preparation progress) counts ticks of this loop.
    /// </summary>
    public static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;
    /// <summary>
    /// Selects the Fill method GetAvailableProvince uses: LIST reads availableProvinces,
    /// RANDOM_PLAYER_PROVINCE the human player's own provinces, RANDOM_NEIGHBOUR_PROVINCE land
    /// neighbours of the player's provinces that other players own.
    /// </summary>
    public enum ProvinceTargetType
    {
        LIST,
        RANDOM_PLAYER_PROVINCE,
        RANDOM_NEIGHBOUR_PROVINCE
    }

    /// <summary>
    /// Cached in Awake and read by LoadTerrorismPreparation and CreateWarAgainstTerror, so both
    /// need Awake to have run first.
    /// </summary>
    private GlobalManager globalManager;

    //the scenario where it is included
    [SerializeField]
    private Scenario currentScenario;
    //should be editor generated to allow proper serialization/deserialization ( several managers from one type )
    public string UniqueId;

    //information for UI
    public Sprite terroristFightIconSprite;
    public Texture TextureOnTeroristsFound;
    [SerializeField]
    private Sprite triggerNotificationSprite;
    [SerializeField]
    private Sprite preparationNotificationSprite;
    //achivement possibility
    [SerializeField]
    private bool isAchievementPossible = true;
    public bool IsAchievementPossible { get { return isAchievementPossible; } }

    //texts on alert
    [SerializeField]
    private string textOnWarNotificationKey = string.Empty;
    public string TextOnWarNotificationKey { get { return textOnWarNotificationKey; } }
    public string TextOnPreparationIcon = "Terrorists are preparing attack in ";
    public string TitleOnWarOnTerror = string.Empty;
    /// <summary>
    /// Used as both the plain text and the localisation key of the war-on-terror prompt built by
    /// GetWarOnTriggerEvent.
    /// </summary>
    public string TextOnWarOnTerror = "WAR ON TERROR! Would you like to fight against terrorism?";
    /// <summary>
    /// Passed through Language.GetValue when the running period ends, so it acts as a localisation
    /// key.
    /// </summary>
    public string TextOnWarOnTerrorEnd = "End of terror threat";
    //texts after found terrorists
    [SerializeField]
    private string terroristNameKey = string.Empty;
    public string TerroristNameKey { get { return terroristNameKey; } }
    /// <summary>
    /// Looked up through Language and then formatted with the province's internal name as {0};
    /// TextOnTerroristsFoundInSpace replaces it for space provinces.
    /// </summary>
    public string TextOnTerroristsFound = "found {0}";
    public string TextOnTerroristsFoundInSpace = string.Empty;
    /// <summary>
    /// Serves as both title and title key of the found-terrorists event.
    /// </summary>
    public string TitleOnTerroristsFound = "test";
    public string TextOnConfirmTerroristsFoundButton = "ok";
    //texts on start battle
    [SerializeField]
    private string notificationTextKey = string.Empty;
    public string NotificationTextKey { get { return notificationTextKey; } }
    /// <summary>
    /// Progress added to every preparation on each tick; with the default 0.05 a preparation needs
    /// 100 / 0.05 = 2000 ticks to reach the 100 at which it attacks.
    /// </summary>
    public float percentIteration = 0.05f;
    [SerializeField]
    private string preparationNotificationKey = "terror in {0}";
    public Sprite TriggerNotificationSprite { get { return triggerNotificationSprite; } }
    public Sprite PreparationNotificationSprite { get { return preparationNotificationSprite; } }
    public string PreparationNotificationKey { get { return preparationNotificationKey; } }
    public float PercentIteration { get { return percentIteration; } }
    //only for some conditions
    [SerializeField]
    private List<string> onlyForCountries = new List<string>();

    //the province attack methods
    [HideInInspector]
    [SerializeField]
    private ProvinceTargetType howToTargetProvinces;
    public ProvinceTargetType HowToTargetProvinces
    {
        get { return howToTargetProvinces; }
        set { howToTargetProvinces = value; }
    }
    //the end of terror events
    [HideInInspector]
    public TerroristEventOption whatAfterIgnoreWarOnTerror;
    [HideInInspector]
    public TerroristEventOption whatAfterAcceptWarOnTerror;
    [HideInInspector]
    public TerroristEventOption whatAfterTerroristsAttack;
    [HideInInspector]
    public TerroristEventOption whatAfterWinWithTerrorists;

    //trigger, and check conditions
    [HideInInspector]
    public int startDay;
    [HideInInspector]
    public int startMonth;
    [HideInInspector]
    public int startYear;
    /// <summary>
    /// When set, once a trigger roll has succeeded and no war is running, Tick only advances
    /// existing preparations and never rolls again.
    /// </summary>
    [HideInInspector]
    public bool triggerOnce;
    //edlevel
    [HideInInspector]
    public EDlevel.Type edLevelToStartTerrorismTrigger;
    /// <summary>
    /// Percent chance passed to CheckProbability at each trigger check that has passed the date and
    /// ED conditions.
    /// </summary>
    [HideInInspector]
    public int terrorTriggerProbability;
    //the trigger duration and daily check probablitity on success
    [HideInInspector]
    public int triggerDuration;
    /// <summary>
    /// Spacing in ticks between trigger rolls; CheckTerrorTrigger shows how the shared counter
    /// reaches it.
    /// </summary>
    [HideInInspector]
    public int triggerCheckTime;
    //probability of spawn attacking cells during war - daily probability of attack
    [HideInInspector]
    public int terroristAttackProbability = 10;
    /// <summary>
    /// While a war runs, terroristAttackProbability (percent) is rolled once every
    /// timeBetweenAttacks ticks; with the defaults that is a 10% roll every 5 ticks.
    /// </summary>
    [HideInInspector]
    public int timeBetweenAttacks = 5;

    //trigger state
    private bool criticalDatePassed;
    /// <summary>
    /// Selects between trigger checking and war handling in Tick; set through the TerrorIsRunning
    /// property so listeners are notified.
    /// </summary>
    private bool terrorIsRunning;
    private bool terrorConfirmIsVisible;
    /// <summary>
    /// Shared counter: while no war runs it spaces trigger rolls, while a war runs it measures the
    /// war's length against triggerDuration.
    /// </summary>
    private int terrorTriggerTimeCounter;
    private int lastAttackCheckTimeCounter;
    /// <summary>
    /// Most recent war made by CreateWarAgainstTerror; TriggerWinAgainstTerror uses it to close its
    /// theatre window. It isn't saved.
    /// </summary>
    private War terrorWar;

    //public
    public DateTime DateToStart { get; private set; }

    //confirm
    [SerializeField]
    private string confirmAttackMessageKey = "CONFIRM_TERRORISM_FIGHT";
    public string ConfirmAttackMessageKey { get { return confirmAttackMessageKey; } }

    [SerializeField]
    private string confirmAttackMessageSpaceKey = "CONFIRM_TERRORISM_FIGHT_SPACE";
    public string ConfirmAttackMessageSpaceKey { get { return confirmAttackMessageSpaceKey; } }

    /// <summary>
    /// Setting raises OnTriggerToggle every time, even when the value is unchanged; LoadState
    /// writes the field directly and raises nothing.
    /// </summary>
    public bool TerrorIsRunning
    {
        get
        {
            return terrorIsRunning;
        }
        private set
        {
            terrorIsRunning = value;
            if (OnTriggerToggle != null)
            {
                OnTriggerToggle.Invoke(this);
            }
        }
    }

    /// <summary>
    /// While true, CheckTerrorTrigger skips rolling, so no second prompt is shown while one is
    /// open; the accept and decline handlers clear it.
    /// </summary>
    public bool TerrorConfirmIsVisible
    {
        get { return terrorConfirmIsVisible; }
        set
        {
            terrorConfirmIsVisible = value;
        }
    }

    /// <summary>
    /// At most one preparation per province, since the province is the key;
    /// UpdateTerrorismPreparation, TriggerAttack, TriggerWinAgainstTerror and LoadValues remove
    /// entries.
    /// </summary>
    public Dictionary<PlayerProvince, TerrorismPreparation> RunningTerrorismPreparation { get { return runningTerrorismPreparation; } }
    private Dictionary<PlayerProvince, TerrorismPreparation> runningTerrorismPreparation = new Dictionary<PlayerProvince, TerrorismPreparation>();

    public Scenario CurrentScenario { get { return currentScenario; } set { currentScenario = value; } }
    public GameData gameData { get { return CurrentScenario.gameData; } }

    //terorrist units
    [HideInInspector]
    public List<TerroristsUnit> availableUnits;

    [HideInInspector]
    public List<string> availableProvinces;
    [HideInInspector]
    public EDlevel.Type maximumProvinceED;

    /// <summary>
    /// Raised for each newly created preparation and replayed for restored ones by
    /// LoadNotificationsAfterLoad and LoadValues.
    /// </summary>
    public event Action<TerrorismPreparation> OnNewPreparation;
    public event Action<TerrorismManager> OnTriggerToggle;

    LanguageManager Language { get; set; }
    /// <summary>
    /// Set when a trigger roll succeeds, before the player answers; with triggerOnce it stops all
    /// later trigger rolls.
    /// </summary>
    public bool AlreadyTriggered { get; private set; }

    /// <summary>
    /// Runs before OnStart and before any load, so the cached GlobalManager is ready for them.
    /// </summary>
    private void Awake()
    {
        globalManager = GlobalManager.Instance;
    }

    /// <summary>
    /// Called from TryToActivate. Registering with the timer is what makes Tick run; it also
    /// localises the four event options and fixes DateToStart.
    /// </summary>
    public void OnStart()
    {
        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
        Language = LanguageManager.Instance;
        whatAfterAcceptWarOnTerror.LoadLocalization();
        whatAfterIgnoreWarOnTerror.LoadLocalization();
        whatAfterTerroristsAttack.LoadLocalization();
        whatAfterWinWithTerrorists.LoadLocalization();
        DateToStart = new DateTime(startYear, startMonth, startDay);
    }

    /// <summary>
    /// With triggerOnce and a finished trigger, only pending preparations advance. Otherwise a
    /// trigger check runs when no war is active, or the running war advances, and preparations
    /// advance in both cases, so they keep progressing after the war period ends.
    /// </summary>
    public void Tick()
    {
        //check for disable
        if (triggerOnce && AlreadyTriggered
            && !terrorIsRunning)
        {
            if (runningTerrorismPreparation.Count > 0)
            {
                UpdateTerrorismPreparation();
            }
            return;
        }

        // trigger effect
        //trigger player
        if (!terrorIsRunning)
        {
            CheckTerrorTrigger();
        }
        //handle war - after TRIGGER
        else
        {
            HandleTerrorismAttack();
        }

        //update terror threats
        UpdateTerrorismPreparation();
    }

    //add sth running
    public void AddRunningTerrorPreparation(PlayerProvince province)
    {
        //create WorldEvent
        WorldEvent foundTerroristEvent = GetFoundTerroristEvent(province);
        // Showing the event adds nothing; the preparation is created only when the player presses
        // its button, which calls PreparationStartAction.
        GlobalManager.Instance.events.ShowEventWindow(foundTerroristEvent, province.Owner);
    }

    private WorldEvent GetFoundTerroristEvent(PlayerProvince province)
    {
        WorldEvent foundTerroristEvent = new WorldEvent();
        TerroristEventOption option = whatAfterAcceptWarOnTerror;
        

        //texts
        foundTerroristEvent.interialName = TitleOnTerroristsFound;
        foundTerroristEvent.localzationKey = TitleOnTerroristsFound;
        // Space provinces use the separate space text; the looked-up text is then formatted with
        // the province's internal name, so it should contain {0} and no stray braces, which
        // string.Format rejects.
        string tempText = Language.GetValue(province.Prov.isSpaceProvince ? TextOnTerroristsFoundInSpace : TextOnTerroristsFound);
        tempText = string.Format(tempText, province.Prov.interialName);
        foundTerroristEvent.interialText = tempText;
        foundTerroristEvent.localzationKeyText = tempText;
        foundTerroristEvent.graphic = TextureOnTeroristsFound;
        foundTerroristEvent.eventSprite = terroristFightIconSprite;

        foundTerroristEvent.applyOnlyOnce = true;
        foundTerroristEvent.eventPlayer = GlobalManager.Instance.Player;

        //---------------------
        //copy button
        WorldEventOption confirmStartFightOption = new WorldEventOption();
        confirmStartFightOption.interialText = TextOnConfirmTerroristsFoundButton;
        confirmStartFightOption.localzationKey = TextOnConfirmTerroristsFoundButton;
        // The closure captures the province, so the preparation is created for this province on
        // whichever tick the button is pressed.
        confirmStartFightOption.OnActivateOption = () =>
        {
            PreparationStartAction(province);
        };
        foundTerroristEvent.AddOption(confirmStartFightOption);
        //------------------------
        foundTerroristEvent.LoadLocalization();
        return foundTerroristEvent;
    }

    /// <summary>
    /// Does nothing if the province already has a preparation or is already defended in one of the
    /// player's terror wars; otherwise it creates one tagged with this manager and UniqueId and
    /// announces it. ignoreTransportRequirement later reaches StartTerrorismTheatre.
    /// </summary>
    public void PreparationStartAction(PlayerProvince province, bool ignoreTransportRequirement=false)
    {
        if (!runningTerrorismPreparation.ContainsKey(province))
        {
            // Matches terror wars whose defending leader owns this province.
            War previousWar = GlobalManager.Instance.Player.RunningWars.Find(war => war.IsTerrorWar && war.DefendersLider.Provinces.Contains(province));
            if (previousWar == null)
            {
                TerrorismPreparation preparation = new TerrorismPreparation(province);
                preparation.IgnoreTransportRequirements = ignoreTransportRequirement;
                preparation.CurrentTerrorismManager = this;
                preparation.ManagerId = UniqueId;
                runningTerrorismPreparation.Add(province, preparation);
                if (OnNewPreparation != null)
                {
                    OnNewPreparation.Invoke(preparation);
                }
            }
        }
    }

    /// <summary>
    /// Public entry for starting the war over a preparation; the preparation stays in the
    /// dictionary here.
    /// </summary>
    public void CreateTheatreAgainstTerror(GlobalPlayer player, TerrorismPreparation preparation)
    {
        CreateWarAgainstTerror(player, preparation);
    }

    /// <summary>
    /// Removes the preparation and shows the attack event to the province's owner; GetEvent gets no
    /// target, so PLAYER_RELATION effects keep their configured TargetId.
    /// </summary>
    public void TriggerAttack(PlayerProvince province)
    {
        runningTerrorismPreparation.Remove(province);
        WorldEvent eventt = GetEvent(whatAfterTerroristsAttack, null);
        GlobalManager.Instance.events.ShowEventWindow(eventt, province.Owner);
    }

    //after win
    public void TriggerWinAgainstTerror(PlayerProvince province)
    {
        // The preparation goes first, then the win event is shown. The theatre window closes if it
        // shows this manager's latest war, the achievement is checked when allowed, and analytics
        // is reported.
        runningTerrorismPreparation.Remove(province);
        WorldEvent eventt = GetEvent(whatAfterWinWithTerrorists, null);
        GlobalManager.Instance.events.ShowEventWindow(eventt, province.Owner);

        if (terrorWar != null)
        {
            // terrorWar holds only the most recent war, so a window showing an earlier terror
            // war's theatre stays open.
            if (UnityUiRoot.Instance.RunningTheatreWindow.CurTheatre == terrorWar.Theatre)
            {
                UnityUiRoot.Instance.RunningTheatreWindow.HideWindow();
            }
        }

        //check achievement
        AchievementsManager achManager = AchievementsManager.Instance;
        if (achManager != null
            && IsAchievementPossible)
        {
            achManager.CheckAchievement(achManager.WinWithTerrorism);
        }

        AnalyticsFields.WinAgainstTerrorism();
    }

    //notify player after load
    public void LoadNotificationsAfterLoad()
    {
        // Replays OnNewPreparation for preparations restored by LoadState, which raises no events
        // itself; call it once listeners are subscribed.
        foreach (TerrorismPreparation preparation in RunningTerrorismPreparation.Values)
        {
            if (OnNewPreparation != null)
            {
                OnNewPreparation.Invoke(preparation);
            }
        }
    }

    public void StartNew()
    {
    }

    /// <summary>
    /// Binary layout is the running flag, date-passed flag, trigger counter, attack counter,
    /// already-triggered flag, then the preparation block. LoadState reads the same fields in the
    /// same order, so the two must change together.
    /// </summary>
    public void SaveState(BinaryWriter bw)
    {
        //--
        bw.Write(terrorIsRunning);
        bw.Write(criticalDatePassed);
        bw.Write(terrorTriggerTimeCounter);
        bw.Write(lastAttackCheckTimeCounter);
        bw.Write(AlreadyTriggered);
        SaveTerrorismPreparation(bw);
    }

    /// <summary>
    /// Fields are written directly, so OnTriggerToggle is not raised; LoadTerrorismPreparation
    /// appends the preparations.
    /// </summary>
    public void LoadState(BinaryReader br)
    {
        terrorIsRunning = br.ReadBoolean();
        criticalDatePassed = br.ReadBoolean();
        terrorTriggerTimeCounter = br.ReadInt32();
        lastAttackCheckTimeCounter = br.ReadInt32();
        AlreadyTriggered = br.ReadBoolean();
        LoadTerrorismPreparation(br);
    }

    /// <summary>
    /// An empty country list activates the manager for every player; otherwise OnStart runs only
    /// when the human player's country id matches an entry, and only once because of the break.
    /// Without activation the manager never ticks.
    /// </summary>
    public void TryToActivate(GlobalPlayer humanPlayer)
    {
        if (onlyForCountries.Count == 0)
        {
            OnStart();
            return;
        }

        string humanId = humanPlayer.Country.id;
        for (int i = 0; i < onlyForCountries.Count; i++)
        {
            string idToCheck = onlyForCountries[i];
            if (idToCheck == humanId)
            {
                OnStart();
                break;
            }
        }
    }

    #region DATA STORAGE
    //save & load
    private void SaveTerrorismPreparation(BinaryWriter bw)
    {
        // Each preparation is written as owner player ID, province id, Confirmed, progress.
        // IgnoreTransportRequirements and ManagerId aren't written; the loader sets ManagerId from
        // UniqueId and leaves the flag at false.
        bw.Write(runningTerrorismPreparation.Count);
        foreach (TerrorismPreparation preparation in RunningTerrorismPreparation.Values)
        {
            PlayerProvince province = preparation.Province;
            GlobalPlayer player = province.Owner;
            bw.Write(player.ID);
            bw.Write(province.Prov.id);

            bw.Write(preparation.Confirmed);
            bw.Write(preparation.PreparationProgress);
        }
    }

    /// <summary>
    /// Each entry is resolved by the owner's player ID, then the province id on that player, so
    /// both lookups must find what was saved. Entries are appended without clearing, and
    /// Dictionary.Add throws on a province already present.
    /// </summary>
    private void LoadTerrorismPreparation(BinaryReader br)
    {
        int counter = br.ReadInt32();
        WorldDataProvider worldDataProvider = globalManager.WorldData;
        CountriesProvider countriesProvider = globalManager.Countries;
        for (int i = 0; i < counter; i++)
        {
            int playerId = br.ReadInt32();
            string provinceName = br.ReadString();
            GlobalPlayer player = countriesProvider.GetPlayerFromId(playerId);
            countriesProvider.GetPlayerProvinceFromName(string.Empty);
            PlayerProvince province = player.GetProvince(provinceName);
            TerrorismPreparation preparation = new TerrorismPreparation(province);
            preparation.CurrentTerrorismManager = this;
            preparation.ManagerId = UniqueId;
            //handle after load
            preparation.Confirmed = br.ReadBoolean();
            preparation.PreparationProgress = br.ReadSingle();
            runningTerrorismPreparation.Add(province, preparation);
        }
    }

    #endregion

    #region SPAWNING
    /// <summary>
    /// A copy of the keys is iterated because TriggerAttack removes entries during the loop. Each
    /// preparation gains percentIteration; an unconfirmed one reaching 100 fires its attack.
    /// Confirmed ones keep growing but are never fired or removed here.
    /// </summary>
    private void UpdateTerrorismPreparation()
    {
        // means that some preparation is running
        List<PlayerProvince> toRemove = new List<PlayerProvince>();
        List<PlayerProvince> keys = new List<PlayerProvince>(RunningTerrorismPreparation.Keys);
        for (int i = keys.Count-1; i >=0; i--)
        {
            PlayerProvince province = keys[i];
            TerrorismPreparation preparation = null;
            RunningTerrorismPreparation.TryGetValue(province,out preparation);

            if (preparation == null)
            {
                toRemove.Add(province);
                continue;
            }

            preparation.PreparationProgress += percentIteration;
            // Example: progress 99.97 plus 0.05 gives 100.02, which is at least 100, so on that
            // tick the attack event is shown and the entry is dropped.
            if (preparation.PreparationProgress >= 100 && !preparation.Confirmed)
            {
                TriggerAttack(preparation.Province);
                toRemove.Add(preparation.Province);
            }
        }
        // Entries that TriggerAttack already removed are removed again; Dictionary.Remove just
        // returns false for them.
        for (int i = 0; i < toRemove.Count; i++)
        {
            RunningTerrorismPreparation.Remove(toRemove[i]);
        }
    }
    //handle war on terror
    private void HandleTerrorismAttack()
    {
        // The counter starts from its value when the player accepted: 0 from the trigger check
        // plus one per tick the prompt stayed open. Example: from 0 with triggerDuration 30, ticks
        // 1 to 29 roll for attacks; on the 30th both counters reset, the war stops and the end
        // popup appears.
        terrorTriggerTimeCounter++;
        if (terrorTriggerTimeCounter >= triggerDuration)
        {
            terrorTriggerTimeCounter = 0;
            lastAttackCheckTimeCounter = 0;
            TerrorIsRunning = false;
            ShowEndOfTerrorPopup();
        }
        else
        {
            //try to spawn
            TryToSpawnAttack();
        }
    }

    /// <summary>
    /// Example: with timeBetweenAttacks 5, calls one to four only count, and the fifth resets to 0
    /// and rolls terroristAttackProbability, so one roll per 5 ticks. A chosen province gets only
    /// an offer event.
    /// </summary>
    private void TryToSpawnAttack()
    {
        lastAttackCheckTimeCounter++;
        if (lastAttackCheckTimeCounter >= timeBetweenAttacks)
        {
            lastAttackCheckTimeCounter = 0;
            if (CheckProbability(terroristAttackProbability))
            {
                PlayerProvince provinceToAttack = GetAvailableProvince();
                if (provinceToAttack!=null)
                {
                    AddRunningTerrorPreparation(provinceToAttack);
                }
                
            } 
        }
    }

    /// <summary>
    /// Candidates are filled per targeting mode, then nulls and provinces already the first
    /// province of a defending terror war's leader are removed, and one is picked uniformly.
    /// Returns null when none remain.
    /// </summary>
    private PlayerProvince GetAvailableProvince()
    {
        PlayerProvince provinceToAttack = null;

        //create list of available provinces
        List<PlayerProvince> availableList = new List<PlayerProvince>();
        //check waros
        GlobalPlayer player = GlobalManager.Instance.Player;
        WarManager warm = GlobalManager.Instance.war;
        CountriesProvider cp = GlobalManager.Instance.Countries;

        // The limit is the enum's integer value, so the comparison relies on the enum's
        // declaration order.
        float realEdValue = (int)maximumProvinceED;
        switch (HowToTargetProvinces)
        {
            case ProvinceTargetType.LIST:
                FillProvincesFromList(cp, warm, realEdValue, player, availableList);
                break;
            case ProvinceTargetType.RANDOM_PLAYER_PROVINCE:
                FillProvincesFromPlayer(cp, warm, realEdValue, player, availableList);
                break;
            case ProvinceTargetType.RANDOM_NEIGHBOUR_PROVINCE:
                FillProvincesFromNeighbour(cp, warm, realEdValue, player, availableList);
                break;
        }

        //exclude attack from already fighting against
        List<War> runningWars = GlobalManager.Instance.Player.RunningWars;
        // This filter runs only when the player has wars, and it compares only against the first
        // province of each terror war's defending leader.
        if (runningWars.Count>0)
        {
            for (int i = availableList.Count-1; i >=0; i--)
            {
                PlayerProvince currentProv = availableList[i];
                if (currentProv == null)
                {
                    availableList.RemoveAt(i);
                    continue;
                }
                War war = runningWars.Find(war1 => war1.IsTerrorWar && war1.DefendersLider.Provinces[0]==currentProv);
                if (war!=null)
                {
                    availableList.RemoveAt(i);
                    continue;
                }
            }
        }

        if (availableList.Count==1)
        {
            provinceToAttack = availableList[0];
        }
        else if (availableList.Count > 1)
        {
            //random index
            int index = UnityEngine.Random.Range(0, availableList.Count);
            provinceToAttack = availableList[index];
        }
        return provinceToAttack;
    }

    /// <summary>
    /// A foreign province bordering several of the player's provinces is added once per border,
    /// raising its weight in the uniform pick. Null neighbours, the player's own provinces, ones
    /// already preparing, above the ED limit by owner, or inside a running theatre are skipped.
    /// </summary>
    private void FillProvincesFromNeighbour(CountriesProvider countryProvider, WarManager warManager, float maximumEDLevel, GlobalPlayer playerToCheck, List<PlayerProvince> listToFill)
    {
        for (int idx = 0; idx < playerToCheck.ProvincesOnMap.Count; idx++)
        {
            for (int neighbourIndex = 0; neighbourIndex < playerToCheck.ProvincesOnMap[idx].LandNeigbors.Count; neighbourIndex++)
            {
                if (playerToCheck.ProvincesOnMap[idx].LandNeigbors[neighbourIndex] == null)
                {
                    continue;
                }
                PlayerProvince targetToAdd = playerToCheck.ProvincesOnMap[idx].LandNeigbors[neighbourIndex].PlayerProv;
                GlobalPlayer prOw = targetToAdd.Owner;
                if (prOw == playerToCheck)
                {
                    continue;
                }
                int enumOwnerEd = (int)prOw.Economy.EconomicDevelopment.EDLevel.type;
                //check allready in runned
                if (!runningTerrorismPreparation.ContainsKey(targetToAdd))
                {
                    bool isInRunningTheatre = warManager.CheckIfTheatreInProvince(playerToCheck, targetToAdd);
                    if (enumOwnerEd <= maximumEDLevel && !isInRunningTheatre)
                    {
                        listToFill.Add(targetToAdd);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each listed name is resolved to its owner first and skipped if none is found; ED is judged
    /// by that owner, and the province itself is then looked up by the same name.
    /// </summary>
    private void FillProvincesFromList(CountriesProvider countryProvider, WarManager warManager, float maximumEDLevel, GlobalPlayer playerToCheck, List<PlayerProvince> listToFill)
    {
        for (int idx = 0; idx < availableProvinces.Count; idx++)
        {
            GlobalPlayer prOw = countryProvider.GetPlayerProvinceId(availableProvinces[idx]);
            if (prOw == null)
            {
                continue;
            }
            int enumOwnerEd = (int)prOw.Economy.EconomicDevelopment.EDLevel.type;
            PlayerProvince targetToAdd = GlobalManager.Instance.Countries.GetPlayerProvinceFromName(availableProvinces[idx]);
            //check allready in runned
            if (!runningTerrorismPreparation.ContainsKey(targetToAdd))
            {
                bool isInRunningTheatre = warManager.CheckIfTheatreInProvince(playerToCheck, targetToAdd);
                if (enumOwnerEd <= maximumEDLevel && !isInRunningTheatre)
                {
                    listToFill.Add(targetToAdd);
                }
            }
        }
    }

    /// <summary>
    /// Walks the human player's own Provinces, taking ED from each province's Owner; the same
    /// already-preparing, ED and theatre filters as the other modes apply.
    /// </summary>
    private void FillProvincesFromPlayer(CountriesProvider countryProvider, WarManager warManager, float maximumEDLevel, GlobalPlayer playerToCheck ,List<PlayerProvince> listToFill)
    {
        for (int idx = 0; idx < playerToCheck.Provinces.Count; idx++)
        {
            GlobalPlayer prOw = playerToCheck.Provinces[idx].Owner;
            int enumOwnerEd = (int)prOw.Economy.EconomicDevelopment.EDLevel.type;
            //check allready in runned
            if (!runningTerrorismPreparation.ContainsKey(playerToCheck.Provinces[idx]))
            {
                bool isInRunningTheatre = warManager.CheckIfTheatreInProvince(playerToCheck, playerToCheck.Provinces[idx]);
                if (enumOwnerEd <= maximumEDLevel && !isInRunningTheatre)
                {
                    listToFill.Add(playerToCheck.Provinces[idx]);
                }
            }
        }
    }
    #endregion

    //handle global on scenario timer update
    private void CheckTerrorTrigger()
    {
        // Nothing rolls before the start date; on the day it passes, CheckCriticalDate primes the
        // counter, so the first roll is immediate. After a roll the counter is 0 and rises by one
        // per tick. With triggerCheckTime 10 it reaches 9 on the tenth tick and rolls again. It
        // keeps rising while the prompt is open.
        bool dateValid = CheckCriticalDate();
        if (dateValid && !TerrorConfirmIsVisible && terrorTriggerTimeCounter >= (triggerCheckTime-1))
        {
            terrorTriggerTimeCounter = 0;
            //check conditions
            bool isED = CheckPlayerED();
            // The probability is rolled only when the ED check passes.
            bool isProVal = isED && CheckProbability(terrorTriggerProbability);
            bool conditionStart = isED && isProVal;

            if (conditionStart)
            {
                // Set before the player answers, so declining still counts as triggered for
                // triggerOnce.
                AlreadyTriggered = true;
                //show popup, with ok- cancel options
                TerrorConfirmIsVisible = true;
                ShowTerrorTrigger();
            }

        }
        else
        {
            terrorTriggerTimeCounter++;
        }
    }

    //tigger time complete activ,
    private void ShowTerrorTrigger()
    {
        // The prompt goes to the human player; accepting sets TerrorIsRunning through
        // HandleWarOnTerrorAccept, declining only hides the prompt.
        WorldEvent eventt  = GetWarOnTriggerEvent();
        GlobalManager.Instance.events.ShowEventWindow(eventt, GlobalManager.Instance.Player);
    }

    //accept terror war
    private void HandleWarOnTerrorAccept(GlobalPlayer player=null)
    {
        // The setter raises OnTriggerToggle, and from the next tick Tick routes to
        // HandleTerrorismAttack.
        TerrorIsRunning = true;
        TerrorConfirmIsVisible = false;
    }

    private void HandleWarOnTerrorDecline(GlobalPlayer player = null)
    {
        TerrorConfirmIsVisible = false;
    }

    /// <summary>
    /// Builds a one-option event from an editor option, adding the same effect entries to the
    /// option. With a non-null target, PLAYER_RELATION effects get TargetId written into the
    /// configured entries, which keep it for later events; callers here pass null.
    /// </summary>
    private WorldEvent GetEvent(TerroristEventOption eventOptions, PlayerProvince target)
    {
        WorldEvent rez = new WorldEvent();
        rez.interialName = eventOptions.eventTitle;
        rez.localzationKey = eventOptions.eventTitleKey;
        rez.interialText = eventOptions.eventContentText;
        rez.localzationKeyText = eventOptions.eventContentTextKey;
        rez.graphic = eventOptions.eventTexture;
        rez.eventIcon = eventOptions.modifierIcon;
        rez.eventSprite = eventOptions.modifierSprite;

        rez.applyOnlyOnce = true;
        rez.eventPlayer = GlobalManager.Instance.Player;
        WorldEventOption option = new WorldEventOption();
        option.interialText = eventOptions.confirmButtonText;
        option.localzationKey = eventOptions.confirmButtonTextKey;
        option.durationTime = eventOptions.effectsDuration;
        for (int i = 0; i < eventOptions.eventEffects.Count; i++)
        {
            if (target!=null
                && eventOptions.eventEffects[i].ParameterMapping== ParameterProvider.ParameterMappingType.PLAYER_RELATION)
            {
                eventOptions.eventEffects[i].TargetId = target.Owner.Country.id;
            }
            option.effects.Add(eventOptions.eventEffects[i]);
        }
        
        option.TargetPlayer = GlobalManager.Instance.Player;

        rez.AddOption(option);
        rez.LoadLocalization();
        return rez;
    }

    //war on terror
    private WorldEvent GetWarOnTriggerEvent()
    {
        // The prompt has two options in order, accept then decline, each carrying its editor
        // effects; the accept option's texture and icon serve the whole event.
        WorldEvent rez = new WorldEvent();
        TerroristEventOption accept = whatAfterAcceptWarOnTerror;
        TerroristEventOption decline = whatAfterIgnoreWarOnTerror;

        rez.interialName = TitleOnWarOnTerror;
        rez.localzationKey = TitleOnWarOnTerror;
        rez.interialText = TextOnWarOnTerror;
        rez.localzationKeyText = TextOnWarOnTerror;
        rez.graphic = accept.eventTexture;
        rez.eventIcon = accept.modifierIcon;

        rez.applyOnlyOnce = true;
        rez.eventPlayer = GlobalManager.Instance.Player;


        WorldEventOption acceptOption = GetEventOption(accept);
        acceptOption.OnActivate = HandleWarOnTerrorAccept;
        rez.AddOption(acceptOption);

        WorldEventOption declineOption = GetEventOption(decline);
        declineOption.OnActivate = HandleWarOnTerrorDecline;
        rez.AddOption(declineOption);

        rez.LoadLocalization();
        return rez;
    }

    /// <summary>
    /// Copies button text, key, duration and effect entries into a new option; the caller attaches
    /// any callback.
    /// </summary>
    private WorldEventOption GetEventOption(TerroristEventOption currentButton)
    {
        WorldEventOption localizedAccept = new WorldEventOption();
        localizedAccept.interialText = currentButton.confirmButtonText;
        localizedAccept.localzationKey = currentButton.confirmButtonTextKey;
        localizedAccept.durationTime = currentButton.effectsDuration;
        for (int i = 0; i < currentButton.eventEffects.Count; i++)
        {
            localizedAccept.effects.Add(currentButton.eventEffects[i]);
        }
        return localizedAccept;
    }

    #region TERRORISM POPUPS
    /// <summary>
    /// Creates a temporary player named after the attacker's country, marks its country as
    /// terrorist and links it to the province and UniqueId. It gets that province, terrorism AI and
    /// units. A war is created with both sides added and its theatre started with the transport
    /// flag. terrorWar is overwritten each time.
    /// </summary>
    private void CreateWarAgainstTerror(GlobalPlayer player, TerrorismPreparation preparation)
    {
        CountriesProvider cp = globalManager.Countries;
        string name = "Terrorist_Player_From_" + player.Country.interialName;
        GlobalPlayer terrorPlayer = cp.AddNewTemporaryGlobalPlayer(name);
        terrorPlayer.name = name;
        terrorPlayer.IsTemporaryPlayer = true;

        //country
        Country terrorCountry = terrorPlayer.Country;
        terrorCountry.CountryType = Country.CountrySourceType.TerroristCountry;
        terrorCountry.SourceProvinceId = preparation.Province.Prov.id;
        terrorCountry.flagSprite = terroristFightIconSprite;
        terrorCountry.SourceTerrorismMangerID = UniqueId;
        terrorCountry.SetupCountryName();


        terrorPlayer.AddPlayerProvince(preparation.Province);

        //------------
        AIManager ai = GlobalManager.Instance.AI;
        ai.SetAIBehaviour(terrorPlayer.name, ai.terrorismAIBehaviourObject, true, terrorPlayer);

        AddTerroristsToArmy(terrorPlayer, player);

        terrorWar = GlobalManager.Instance.war.CreateWar(player, terrorPlayer, false, true, false);
        terrorWar.IsTerrorWar = true;
        terrorWar.CurrentTerrorism = preparation;
        terrorWar.AddAttacker(player);
        terrorWar.AddDefender(terrorPlayer);
        terrorWar.StartTerrorismTheatre(preparation.IgnoreTransportRequirements);

        if (player.IsHumanPlayer)
        {
            GlobalManager.Instance.SoundManager.SwitchToWarGamplayMusic();
        }

    }

    private void AddTerroristsToArmy(GlobalPlayer terrorist, GlobalPlayer attacker)
    {
        WorldDataProvider worldDataProvider = GlobalManager.Instance.WorldData;
        // Limits are switched off before units are added. Int Range excludes the maximum: min 3
        // and max 6 give 3, 4 or 5, and equal min and max give exactly that amount.
        terrorist.Army.ArmyPower.SetIgnoreLimits(true);
        for (int i = 0; i < availableUnits.Count; i++)
        {
            //before adding to army ... set max ammount to rand elements
            MilitaryUnit unit = worldDataProvider.GetUnit(availableUnits[i].unitId);
            terrorist.Army.AddUnit(unit, UnityEngine.Random.Range(availableUnits[i].unitMinAmount, availableUnits[i].unitMaxAmount));
        }
    }
    #endregion

    #region CONDITION CHECK
    /// <summary>
    /// True when the human player's ED level is at or above the configured one, comparing enum
    /// integer values.
    /// </summary>
    private bool CheckPlayerED()
    {
        int enumEdLevel = (int)edLevelToStartTerrorismTrigger;
        int playerEdLevel = (int)GlobalManager.Instance.Player.Economy.EconomicDevelopment.EDLevel.type;
        return playerEdLevel >= enumEdLevel;
    }

    /// <summary>
    /// Latches: once the world date reaches DateToStart it stays true without further date checks,
    /// and the counter is primed so CheckTerrorTrigger rolls at once. The latch is in the binary
    /// save but not in TerrorismManagerState.
    /// </summary>
    private bool CheckCriticalDate()
    {
        if (!criticalDatePassed)
        {
            bool isTheDay = GlobalManager.Instance.timer.GetCurentDay() == startDay;
            bool isTheMonth = GlobalManager.Instance.timer.GetCurentMonth() == startMonth;
            bool isTheYear = GlobalManager.Instance.timer.GetCurentYear() == startYear;

            Timer timer = GlobalManager.Instance.timer;
            int currentDay = timer.GetCurentDay();
            int currentMonth = timer.GetCurentMonth();
            int currentYear = timer.GetCurentYear();
            DateTime currentWorldDate = new DateTime(currentYear, currentMonth, currentDay);
            if (currentWorldDate >= DateToStart)
            {
                criticalDatePassed = true;
                terrorTriggerTimeCounter = triggerCheckTime;
            }
        }
        return criticalDatePassed;
    }

    private void ShowEndOfTerrorPopup()
    {
        //show popup, with ok- cancel options
        string title = Language.GetValue("WAR");
        string content = Language.GetValue(TextOnWarOnTerrorEnd);
        UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null,
            title, content,
            UiPopupSetupManager.PopupType.terrorWin, true, null, null);
    }
    #endregion

    #region  PROBABILITY
    /// <summary>
    /// Range(0, 100) yields 0 to 99, and 0 always misses. Values 1 to p hit, so p gives p chances
    /// in 100 up to 99; p = 10 hits on 1 to 10. Larger p gives at most 99 in 100, and 0 or less
    /// never hits.
    /// </summary>
    private bool CheckProbability(int probability)
    {
        int value = UnityEngine.Random.Range(0, 100);
        if (value == 0)
        {
            return false;
        }
        return value <= probability;
    }
    #endregion

    //debug
    public override string ToString()
    {
        // Debug summary; the dictionary prints as its type name rather than its entries.
        return string.Format("[TerrorismManager: CurrentScenario={0}, gameData={1}, TerrorIsRunning={2}, TerrorConfirmIsVisible={3}, RunningTerrorismPreparation={4}]", CurrentScenario, gameData, TerrorIsRunning, TerrorConfirmIsVisible, RunningTerrorismPreparation);
    }

    /// <summary>
    /// Fills a TerrorismManagerState with the counters and flags, clearing its list and adding the
    /// live preparation objects themselves; criticalDatePassed has no slot in the state.
    /// </summary>
    public void CopyVaules(TerrorismManagerState result)
    {
        result.UniqueId = UniqueId;
        result.TerrorIsRunning = TerrorIsRunning;
        result.LastAttackCheckTimeCounter = lastAttackCheckTimeCounter;
        result.TerrorTriggerTimeCounter = terrorTriggerTimeCounter;
        result.AlreadyTriggered = AlreadyTriggered;
        result.Preparations.Clear();
        foreach (var val in RunningTerrorismPreparation.Values)
        {
            result.Preparations.Add(val);
        }
    }

    /// <summary>
    /// Setting TerrorIsRunning raises OnTriggerToggle at once; preparations without a Province are
    /// dropped and kept ones re-tagged and announced. The coroutine raises OnTriggerToggle again
    /// later. criticalDatePassed isn't restored; while false, the next trigger check recomputes it
    /// and resets the trigger counter to triggerCheckTime.
    /// </summary>
    public void LoadValues(TerrorismManagerState saveState)
    {
        UniqueId = saveState.UniqueId;
        TerrorIsRunning = saveState.TerrorIsRunning;
        lastAttackCheckTimeCounter = saveState.LastAttackCheckTimeCounter;
        terrorTriggerTimeCounter = saveState.TerrorTriggerTimeCounter;
        AlreadyTriggered = saveState.AlreadyTriggered;
        RunningTerrorismPreparation.Clear();
        for (int i = 0; i < saveState.Preparations.Count; i++)
        {
            saveState.Preparations[i].CurrentTerrorismManager = this;
            saveState.Preparations[i].ManagerId = UniqueId;
            if (saveState.Preparations[i].Province != null)
            {
                // Dictionary.Add throws if two restored preparations name the same province.
                RunningTerrorismPreparation.Add(saveState.Preparations[i].Province, saveState.Preparations[i]);
                if (OnNewPreparation != null)
                {
                    OnNewPreparation.Invoke(saveState.Preparations[i]);
                }
            }
        }
        // StartCoroutine needs this component's GameObject to be active.
        StartCoroutine(RefreshAlfetWhile());
    }

    /// <summary>
    /// WaitForSeconds uses scaled game time, so with time scale 0 the second notification waits
    /// until time resumes.
    /// </summary>
    private IEnumerator RefreshAlfetWhile()
    {
        yield return new WaitForSeconds(0.5f);
        if (OnTriggerToggle != null)
        {
            OnTriggerToggle.Invoke(this);
        }
    }
    /// <summary>
    /// Editor-configured event data; the plain texts are fallbacks that LoadLocalization overwrites
    /// with translations found for the key fields.
    /// </summary>
    [Serializable]
    public class TerroristEventOption
    {
        public string eventTitle;
        public string eventTitleKey;
        public string eventContentText;
        public string eventContentTextKey;
        public string confirmButtonText;
        public string confirmButtonTextKey;
        public Texture eventTexture;
        public Texture modifierIcon;
        public Sprite modifierSprite;
        public int effectsDuration;
        public List<EffectValue> eventEffects;
        public bool showInEditor;
        /// <summary>
        /// Overwrites a plain text only when its key's lookup is not empty, so an untranslated key
        /// keeps the editor text.
        /// </summary>
        public void LoadLocalization()
        {
            LanguageManager lm = LanguageManager.Instance;
            string tempText = lm.GetValue(eventTitleKey);
            if (tempText != string.Empty)
            {
                eventTitle = tempText;
            }

            tempText = lm.GetValue(eventContentTextKey);
            if (tempText != string.Empty)
            {
                eventContentText = tempText;
            }

            tempText = lm.GetValue(confirmButtonTextKey);
            if (tempText != string.Empty)
            {
                confirmButtonText = tempText;
            }
        }
    }

    /// <summary>
    /// One army entry for the terrorist player; unitId is resolved through WorldData and the amount
    /// is drawn from min inclusive to max exclusive.
    /// </summary>
    [Serializable]
    public class TerroristsUnit
    {
        public string unitId;
        public int unitMinAmount;
        public int unitMaxAmount;
    }

    /// <summary>
    /// Per-province countdown stored in a manager's dictionary; progress runs up to 100, and
    /// Confirmed stops it from firing an attack.
    /// </summary>
    [Serializable]
    public class TerrorismPreparation
    {
        /// <summary>
        /// SerializationInfo key formats; {0} is the owning state's index and {1} the preparation's
        /// index, so keys differ across managers and preparations. Example: manager 2, preparation
        /// 0 gives PROCESS_2_0.
        /// </summary>
        private const string PROVINCE_ID = "PROVINCE_ID_{0}_{1}";
        private const string PROCESS = "PROCESS_{0}_{1}";
        private const string CONFIRMED = "CONFIRMED_{0}_{1}";
        private const string IGNORE_TRANSPORT_REQUIREMENTS = "IGNORE_TRANSPORT_REQUIREMENTS_{0}_{1}";
        private const string MANAGER_ID = "MANAGER_ID_{0}_{1}";

        private PlayerProvince province;

        private float preparationProgress;

        private bool confirmed;

        public TerrorismPreparation()
        {
        }

        public TerrorismPreparation(PlayerProvince province)
        {
            this.Province = province;
        }

        /// <summary>
        /// Copies only province, progress and Confirmed; the transport flag, manager and ManagerId
        /// stay at their defaults.
        /// </summary>
        public TerrorismPreparation(TerrorismPreparation copy)
        {
            this.Province = copy.Province;
            this.PreparationProgress = copy.PreparationProgress;
            this.Confirmed = copy.Confirmed;
        }

        public PlayerProvince Province { get { return province; } set { province = value; } }

        public float PreparationProgress { get { return preparationProgress; } set { preparationProgress = value; } }

        public bool Confirmed { get { return confirmed; } set { confirmed = value; } }
        public bool IgnoreTransportRequirements { get; set; }

        public TerrorismManager CurrentTerrorismManager { get; set; }

        public string ManagerId { get; set; }

        /// <summary>
        /// True once confirmed or when progress has reached 100, the same threshold that fires an
        /// attack.
        /// </summary>
        public bool HasExpired
        {
            get
            {
                return Confirmed || PreparationProgress >= 100f;
            }
        }

        /// <summary>
        /// Reads keys written by SerializeMe with the same indexes. An unknown province id leaves
        /// Province unchanged, null on a fresh object, and LoadValues then drops it.
        /// CurrentTerrorismManager isn't restored here.
        /// </summary>
        public void DeserializeMe(string managerIdx, int index, SerializationInfo info)
        {
            string suffix = index.ToString();
            CountriesProvider cp = GlobalManager.Instance.Countries;
            string provinceName = info.GetString(string.Format(PROVINCE_ID, managerIdx, suffix));
            PlayerProvince loudProvince = cp.GetPlayerProvinceById(provinceName);
            if (loudProvince != null)
            { this.Province = loudProvince; }
            PreparationProgress = info.GetSingle(string.Format(PROCESS, managerIdx, suffix));
            Confirmed = info.GetBoolean(string.Format(CONFIRMED, managerIdx, suffix));
            IgnoreTransportRequirements = info.GetBoolean(string.Format(IGNORE_TRANSPORT_REQUIREMENTS, managerIdx, suffix));
            ManagerId = info.GetString(string.Format(MANAGER_ID, managerIdx, suffix));
        }

        /// <summary>
        /// Province must be set; only its province id is stored, and it is resolved again on load.
        /// </summary>
        public void SerializeMe(string managerIdx, int index, SerializationInfo info)
        {
            string suffix = index.ToString();
            info.AddValue(string.Format(PROVINCE_ID, managerIdx, suffix), Province.Prov.id);
            info.AddValue(string.Format(PROCESS, managerIdx, suffix), this.PreparationProgress);
            info.AddValue(string.Format(CONFIRMED, managerIdx, suffix), this.Confirmed);
            info.AddValue(string.Format(IGNORE_TRANSPORT_REQUIREMENTS, managerIdx, suffix), this.IgnoreTransportRequirements);
            info.AddValue(string.Format(MANAGER_ID, managerIdx, suffix), this.ManagerId);
        }

        /// <summary>
        /// Reads in SaveObject's order: province id, progress, Confirmed, transport flag,
        /// ManagerId.
        /// </summary>
        internal void LoadObject(BinaryReader reader)
        {
            CountriesProvider cp = GlobalManager.Instance.Countries;
            string provinceName = reader.ReadString();
            PlayerProvince loudProvince = cp.GetPlayerProvinceById(provinceName);
            if (loudProvince != null)
            { this.Province = loudProvince; }
            PreparationProgress = reader.ReadSingle();
            Confirmed = reader.ReadBoolean();
            IgnoreTransportRequirements = reader.ReadBoolean();
            ManagerId = reader.ReadString();
        }

        /// <summary>
        /// BinaryWriter.Write(string) throws on null, so ManagerId must be set before saving.
        /// </summary>
        internal void SaveObject(BinaryWriter writer)
        {
            writer.Write(Province.Prov.id);
            writer.Write(this.PreparationProgress);
            writer.Write(this.Confirmed);
            writer.Write(this.IgnoreTransportRequirements);
            writer.Write(this.ManagerId);
        }
    }

    /// <summary>
    /// Snapshot of a manager's saved state. The SerializationInfo pair and the binary pair each
    /// keep their own field order. Loading appends to Preparations, so a reused instance needs
    /// clearing first.
    /// </summary>
    [Serializable]
    public class TerrorismManagerState : ICustomSerializable
    {
        /// <summary>
        /// {0} is the manager's index in the save; it is also passed to each preparation as the
        /// manager part of its keys.
        /// </summary>
        private const string UNIQUE_ID = "UNIQUE_ID_{0}";
        private const string TERROR_IS_RUNNING = "TERROR_IS_RUNNING_{0}";
        private const string LAST_TIME = "LAST_TIME_{0}";
        private const string TIME_COUNTER = "TIME_COUNTER_{0}";
        private const string ALREADY_TRIGGERED = "ALREADY_TRIGGERED_{0}";
        private const string PREPARATION_NR = "PREPARATION_NR_{0}";
        private const string PREPARATION = "PREPARATION_{0}_{1}";

        private List<TerrorismPreparation> preparations = new List<TerrorismPreparation>();

        public List<TerrorismPreparation> Preparations { get { return preparations; } }

        public string UniqueId { get; set; }

        public bool TerrorIsRunning { get; set; }

        public int LastAttackCheckTimeCounter { get; set; }

        public int TerrorTriggerTimeCounter { get; set; }

        public bool AlreadyTriggered { get; set; }

        /// <summary>
        /// Reads the preparation count first, then that many preparations keyed by this index and 0
        /// to count-1.
        /// </summary>
        public void DeserializeMe(int index, SerializationInfo info)
        {
            string suffix = index.ToString();
            this.UniqueId = info.GetString(string.Format(UNIQUE_ID, suffix));
            this.TerrorIsRunning = info.GetBoolean(string.Format(TERROR_IS_RUNNING, suffix));
            this.LastAttackCheckTimeCounter = info.GetInt32(string.Format(LAST_TIME, suffix));
            this.TerrorTriggerTimeCounter = info.GetInt32(string.Format(TIME_COUNTER, suffix));
            this.AlreadyTriggered = info.GetBoolean(string.Format(ALREADY_TRIGGERED, suffix));
            int totalPreparationsToDeserialize = info.GetInt32(string.Format(PREPARATION_NR, suffix));
            for (int i = 0; i < totalPreparationsToDeserialize; i++)
            {
                TerrorismPreparation preparation = new TerrorismPreparation();
                preparation.DeserializeMe(suffix, i, info);

                Preparations.Add(preparation);
            }
        }

        public void SerializeMe(int index, SerializationInfo info)
        {
            string suffix = index.ToString();
            info.AddValue(string.Format(UNIQUE_ID, suffix), this.UniqueId);
            info.AddValue(string.Format(TERROR_IS_RUNNING, suffix), this.TerrorIsRunning);
            info.AddValue(string.Format(LAST_TIME, suffix), this.LastAttackCheckTimeCounter);
            info.AddValue(string.Format(TIME_COUNTER, suffix), this.TerrorTriggerTimeCounter);
            info.AddValue(string.Format(ALREADY_TRIGGERED, suffix), this.AlreadyTriggered);
            info.AddValue(string.Format(PREPARATION_NR, suffix), this.Preparations.Count);
            for (int i = 0; i < Preparations.Count; i++)
            {
                Preparations[i].SerializeMe(suffix, i, info);
            }
        }

        /// <summary>
        /// Reads in SaveObject's order, then the count and that many preparations, each read in its
        /// own order.
        /// </summary>
        internal void LoadObject(BinaryReader reader)
        {
            this.UniqueId = reader.ReadString();
            this.TerrorIsRunning = reader.ReadBoolean();
            this.LastAttackCheckTimeCounter = reader.ReadInt32();
            this.TerrorTriggerTimeCounter = reader.ReadInt32();
            this.AlreadyTriggered = reader.ReadBoolean();
            int totalPreparationsToDeserialize = reader.ReadInt32();
            for (int i = 0; i < totalPreparationsToDeserialize; i++)
            {
                TerrorismPreparation preparation = new TerrorismPreparation();
                preparation.LoadObject(reader);

                Preparations.Add(preparation);
            }
        }

        /// <summary>
        /// UniqueId is written with BinaryWriter.Write(string), which throws on null.
        /// </summary>
        internal void SaveObject(BinaryWriter writer)
        {
            writer.Write(this.UniqueId);
            writer.Write(this.TerrorIsRunning);
            writer.Write(this.LastAttackCheckTimeCounter);
            writer.Write(this.TerrorTriggerTimeCounter);
            writer.Write(this.AlreadyTriggered);
            writer.Write(this.Preparations.Count);
            for (int i = 0; i < Preparations.Count; i++)
            {
                Preparations[i].SaveObject(writer);
            }
        }
    }
}
