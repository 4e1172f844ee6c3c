/*
 * Exposes one player's custom settings as string-named properties and condition methods that read
 * or change global game state through GlobalManager.Instance. Most setters work as commands: they
 * ignore or reinterpret the assigned value and then move provinces, change cultures and cores,
 * trigger events, start funding or terrorism, or change blocks and flags. Getters either answer
 * questions about the owner or return an empty instance, so reading a command property has no
 * effect. Methods taking (string, float, bool) and marked with ConditionDescription compare a
 * looked-up fact with the bool argument. ProjectMoneyCostMod is carried through ISerializable, the
 * binary reader and writer, and LoadValues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using DLC;
using DLC.NGO;
using DLC.Replay;
using UnityEngine;

/// <summary>
/// Per-player parameter set built on BaseParameter; Owner is the GlobalPlayer that every property
/// and condition below acts on or reads from.
/// </summary>
[Serializable]
public class PlayerCustomSettings : BaseParameter {
    /// <summary>
    /// The public string constants spell out member names of this class, such as TriggerEvent or
    /// IsProvinceOwner, so other code can refer to these settings by name.
    /// </summary>
    public const string TRIGGER_EVENT = "TriggerEvent";
    
    public const string FORCE_EVENT_CHECK = "ForceEventCheck";

    public const string TRIGGER_RANDOM_EVENT = "TriggerRandomEvent";

    public const string HAVE_ACTIVE_PROJECT = "HaveActiveProject";

    public const string CHANCE_TO_SPY_OPERATION_FAIL = "ChanceToSpyOperationFail";

    public const string IS_PROVINCE_OWNER = "IsProvinceOwner";

    public const string COUNTRY_ID = "CountryId";

    public const string HAVE_CORE_TO_PROVINCE = "HaveCoreToProvince";

    public const string WAS_TASK_COMPLETED = "WasTaskCompleted";

    public const string CURRENT_DATE = "CurrentDate";

    public const string START_FUNDING = "StartFunding";

    public const string START_FUNDING_WITH_WINDOW = "StartFundingAndShowWindow";

    public const string MOVE_NORTH_LIMIT = "MoveNorthLimitToLevel";

    public const string IS_PLAYER_IN_GAME = "IsPlayerInGame";

    public const string ADD_RANDOM_PROVINCE = "AddRandomProvinceFromNeighborhood";

    public const string SPY_SUPPORT_RIOT = "SpySupportRiot";

    public const string TAKE_RANDOM_ADJACENT_PROVINCE = "TakeRandomAdjacentProvinceFromPlayer";

    public const string TAKE_ALL_PROVINCES_FROM_PLAYER = "TakeAllProvincesFromPlayer";
    
    public const string TAKE_PROVINCE_FROM_PLAYER = "TakeProvinceFromPlayer ";

    public const string START_TERRORISM = "StartTerrorism";
    public const string START_TERRORISM_IGNORE_TRANSPORT = "StartTerrorismIgnoreTransport";

    public const string SET_COUNTRY_NAME = "SetCountryName";

    public const string SET_COUNTRY_FLAG = "SetCountryFlag";

    public const string SET_COUNTRY_COLOR = "SetCountryColor";

    public const string SET_RANDOM_FLAG = "SetRandomFlag";

    public const string MUL_PROVINCE_GDP = "MultiplyProvinceGDP";

    public const string PROVINCE_CULTURE_ACCEPTABLE = "ChangeProvinceCultureToAcceptable";

    public const string PROVINCE_CULTURE_FOREIGN = "ChangeProvinceCultureToForeign";

    public const string NON_AGGRESION_PACT = "NonAggresionPact";

    public const string BLOC_INTEGRATION_POINTS = "BlocIntegrationPoints";

    public const string GRANT_PROVINCES = "GrantProvinces";

    public const string PEACEFUL_ANNEXATION = "PeaceAnnexation";

    public const string GIVE_PROVINCE = "GiveProvince";

    public const string ADD_PROVINCE_TO_CORE = "AddProvinceToCore";

    public const string ADD_PROVINCE_TO_CORE_BY_SPY = "AddProvinceToCoreBySpy";

    public const string GIVE_PROVINCE_AND_FOCUS = "GiveProvinceAndFocus";

    public const string ADD_CULTURE = "AddCulture";

    public const string LIBERATE_PROVINCES_UNACCEPTABLE_CULTURE = "LiberateAllProvincesWithUnacceptableCulture";

    public const string CHANGE_ALL_PROV_CULTURE = "ChangeAllProvincesCulture";

    public const string TRIGGER_INFO_NOTIFICATION = "TriggerInfoNotification";

    public const string REMOVE_INFO_NOTIFICATION = "CloseTriggeredInfoNotification";

    public const string FORCE_TO_LEAVE_BLOCK = "ForceBlockMemberToLeaveBlock";

    #region parameters

    /// <summary>
    /// Starts at 1 and is exposed through ProjectMoneyCostMod; Unity serializes it because of
    /// SerializeField.
    /// </summary>
    [SerializeField]
    private float projectMoneyCostMod = 1;

    /// <summary>
    /// Separator for IsMissingProvince lists; it is passed to Split with RemoveEmptyEntries, so
    /// "a;;b;" yields only "a" and "b".
    /// </summary>
    private readonly string[] listSeparator = new string[] { ";" };

    #endregion

    #region private fields

    #endregion

    #region constructors

    /// <summary>
    /// Parameterless constructor; leaves projectMoneyCostMod at its field default of 1.
    /// </summary>
    public PlayerCustomSettings() {}

    /// <inheritdoc />
    public PlayerCustomSettings(ParameterProvider.ParameterMappingType propertyMapping, GlobalPlayer owner) : base(
        propertyMapping, owner) { }

    /// <summary>
    /// Deserialization constructor: after the base fields are restored, it reads the single float
    /// stored under PROJECT_MONEY_COST_MOD by GetObjectData.
    /// </summary>
    public PlayerCustomSettings(SerializationInfo info, StreamingContext context) : base(info, context) {
        this.ProjectMoneyCostMod = info.GetSingle(PROJECT_MONEY_COST_MOD);
    }

    #endregion

    /// <summary>
    /// Command property: the getter always returns true and the setter ignores the value. Any
    /// assignment, when the owner leads its block, removes every other member from that block while
    /// the owner stays.
    /// </summary>
    public bool IfCountryIsLeaderDestroyBlock {
        get { return true; }
        set {
            Block block = this.Owner.MemberOfBlock;
            if (block != null && block.Leader == this.Owner) {
                BlockManager blocks = GlobalManager.Instance.blocks;
                List<GlobalPlayer> players = block.PlayersInBlock;
                // Walks from the end so indexes that have not been visited stay valid if
                // LeavePlayerFromBlock removes the player from PlayersInBlock.
                for (int i = players.Count - 1; i >= 0; i--) {
                    GlobalPlayer player = players[i];
                    if (player != this.Owner) {
                        blocks.LeavePlayerFromBlock(player, block, false);
                        // Stops early once the member list is empty, because the next index would
                        // no longer exist.
                        if (players.Count == 0) {
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the country named by TargetId from its block, whether or not Owner leads that block;
    /// a block leader or a country with no block is left untouched.
    /// </summary>
    public PropertyWithTarget ForceBlockMemberToLeaveBlock {
        private get { return PropertyWithTarget.EmptyInstance; }
        set {
            //Handle actual effect, admitting it doesn't matter if we are leader or not
            GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);
            if (player != null && player.MemberOfBlock != null && player.MemberOfBlock.Leader != player) {
                GlobalManager.Instance.blocks.LeavePlayerFromBlock(player, player.MemberOfBlock, false);
            }
        }
    }

    #region properties

    /// <summary>
    /// Key shared by the deserialization constructor and GetObjectData; both must use it for the
    /// value to round-trip.
    /// </summary>
    private const string PROJECT_MONEY_COST_MOD = "PROJECT_MONEY_COST_MOD";

    //MODS - START //
    public float ProjectMoneyCostMod {
        get { return this.projectMoneyCostMod; }
        set { this.projectMoneyCostMod = value; }
    }

    private const string NGO_PROJECT_MONEY_COST_MOD = "NGO_PROJECT_MONEY_COST_MOD";

    /// <summary>
    /// Starts at 1; Unity serializes it through SerializeField, and it is read and written only
    /// through NgoProjectMoneyCostMod.
    /// </summary>
    [SerializeField]
    private float ngoProjectMoneyCostMod = 1;

    public float NgoProjectMoneyCostMod {
        get { return this.ngoProjectMoneyCostMod; }
        set { this.ngoProjectMoneyCostMod = value; }
    }
    //MODS - END //

    public bool IsHumanPlayer {
        // True only when Owner is the same object as GlobalManager.Instance.Player; the setter
        // does nothing.
        get { return GlobalManager.Instance.Player == this.Owner; }
        private set { /*no*/
        }
    }

    #endregion


    #region set & events

    /// <summary>
    /// Adds the culture whose id is TargetId to the owner's country; IsEnding assignments are
    /// ignored.
    /// </summary>
    public PropertyWithTarget AddCulture {
        private get { return PropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                this.AddCultureToCountry(value.TargetId);
            }
        }
    }

    /// <summary>
    /// TargetId has two meanings. If it names no player, or Value is empty, TargetId is taken as a
    /// province id and added to Owner's core. Otherwise Value is the province id, and it is added
    /// to the core of the player named by TargetId.
    /// </summary>
    public StringPropertyWithTarget AddProvinceToCore {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);

                //If player is null, this means that we trigger event on country on map, which is not a player
                if (player == null || string.IsNullOrEmpty(value.Value)) {
                    this.AddProvinceToCountryCore(value.TargetId);
                } else if (player != null) {
                    player.CustomSettings.AddProvinceToCountryCore(value.Value);
                }
            }
        }
    }

    /// <summary>
    /// TargetId is a province id that is removed from Owner's core; Value is not read.
    /// </summary>
    public StringPropertyWithTarget RefuseOwnedCoreToProvince {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                this.RemoveProvinceFromCountryCore(value.TargetId);
            }
        }
    }

    /// <summary>
    /// Same two-way reading as AddProvinceToCore: with no player for TargetId or an empty Value,
    /// TargetId is the province removed from Owner's core; otherwise Value is removed from the
    /// named player's core.
    /// </summary>
    public StringPropertyWithTarget RemoveProvinceFromCore {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);

                //If player is null, this means that we trigger event on country on map, which is not a player
                if (player == null || string.IsNullOrEmpty(value.Value)) {
                    this.RemoveProvinceFromCountryCore(value.TargetId);
                } else if (player != null) {
                    player.CustomSettings.RemoveProvinceFromCountryCore(value.Value);
                }
            }
        }
    }

    /// <summary>
    /// Goes through Owner.CustomSettings rather than this, so the province named by TargetId is
    /// added to the core of whatever settings object Owner currently holds.
    /// </summary>
    public PropertyWithTarget AddProvinceToCoreBySpy {
        private get { return PropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                Owner.CustomSettings.AddProvinceToCountryCore(value.TargetId);
            }
        }
    }

    /// <summary>
    /// TargetId is a province id; the province moves from its current owner to Owner. IsEnding is
    /// not checked, and neither the province nor its owner is null-checked.
    /// </summary>
    public StringPropertyWithTarget GrantProvinces {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            Province province = GlobalManager.Instance.WorldData.GetProvince(value.TargetId);
            GlobalPlayer player = this.Owner;
            GlobalPlayer previousOwner = province.ProvinceContainer.Owner;
            
            previousOwner.GiveProvinceToOtherPlayer(player, province.ProvinceContainer, true, false, false, true);
            // After the transfer, AddCoreProvince is called on the previous owner's country with
            // the province and the new owner.
            previousOwner.Country.AddCoreProvince(province.ProvinceContainer, player);
        }
    }

    /// <summary>
    /// Sets a non-aggression pact between the human player and the country named by TargetId. Its
    /// length comes from the nonAggressionPact program's DurationTime. It logs an error and stops
    /// if either the country or the program is missing.
    /// </summary>
    public StringPropertyWithTarget NonAggresionPact {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                Program program = GlobalManager.Instance.programs.GetProgram(Program.ProgramType.nonAggressionPact);
                GlobalPlayer p1 = GlobalManager.Instance.Player;
                GlobalPlayer p2 = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);
                if (p2 == null) {
                    Debug.LogError("Can't specify province owner for non aggression pact!");
                    return;
                }

                if (program == null) {
                    Debug.LogError("Can't find non aggresion pact program");
                    return;
                }

                GlobalManager.Instance.war.peaceHandler.SetPeaceBetween(p1,
                    p2,
                    program.DurationTime,
                    true,
                    PeaceHandler.EPeaceType.NON_AGGRESSION_PACT);
            }
        }
    }

    /// <summary>
    /// Moves every province of the country named by TargetId to Owner; no null check is made on
    /// that country.
    /// </summary>
    public StringPropertyWithTarget PeaceAnnexation {
        get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            GlobalPlayer player = this.Owner;
            GlobalPlayer previousOwner = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);
            previousOwner.GiveAllProvincesToPlayer(player);
        }
    }

    /// <summary>
    /// Adds Value to the integration points of the human player's block, not Owner's block; nothing
    /// happens when the human player has no block.
    /// </summary>
    public FloatPropertyWithTarget BlocIntegrationPoints {
        get { return FloatPropertyWithTarget.EmptyInstance; }
        set {
            Block block = GlobalManager.Instance.Player.MemberOfBlock;
            if (block != null) {
                block.BlocIntegrationPoints += value.Value;
            }
        }
    }

    /// <summary>
    /// Value is a province id, trimmed before lookup. An owned province moves to Owner and gets a
    /// core entry; an unowned one is added to Owner directly. Unknown ids do nothing.
    /// </summary>
    public string GiveProvinceAndFocus {
        private get { return string.Empty; }
        set {
            Province province = GlobalManager.Instance.WorldData.GetProvince(value.Trim());
            if (province != null) {
                GlobalPlayer previousOwner = province.ProvinceContainer.Owner;
                if (previousOwner != null) {
                    previousOwner.GiveProvinceToOtherPlayer(this.Owner, province.ProvinceContainer, true, false, false, true);
                    previousOwner.Country.AddCoreProvince(province.ProvinceContainer, this.Owner);
                } else {
                    this.Owner.AddUnownedProvince(province, false);
                }

                // The camera moves only when a human player gains or loses the province, so
                // transfers between AI countries do not pull the view away.
                bool focusOnProvince = (previousOwner != null && previousOwner.IsHumanPlayer) || (this.Owner != null && this.Owner.IsHumanPlayer);
                if (focusOnProvince) {
                    CameraController cameraController = GlobalManager.Instance.camSelector;
                    if (cameraController != null) {
                        cameraController.SetTarget(province.ProvinceContainer.InstanceOnMap.Pos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same transfer as GiveProvinceAndFocus without moving the camera.
    /// </summary>
    public string GiveProvince {
        private get { return string.Empty; }
        set {
            Province province = GlobalManager.Instance.WorldData.GetProvince(value.Trim());
            if (province != null) {
                GlobalPlayer previousOwner = province.ProvinceContainer.Owner;
                if (previousOwner != null) {
                    previousOwner.GiveProvinceToOtherPlayer(this.Owner, province.ProvinceContainer, true, false, false, true);
                    previousOwner.Country.AddCoreProvince(province.ProvinceContainer, this.Owner);
                } else {
                    this.Owner.AddUnownedProvince(province, false);
                }
            }
        }
    }

    /// <summary>
    /// Annexes every province of the country named by TargetId. Nothing happens if that country
    /// does not exist, is Owner itself, or is controlled by the human.
    /// </summary>
    public PropertyWithTarget TakeAllProvincesFromPlayer {
        private get { return PropertyWithTarget.EmptyInstance; }
        set {
            GlobalPlayer anotherPlayer = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);
            if (anotherPlayer == null || anotherPlayer == this.Owner || anotherPlayer.IsHumanPlayer) {
                return;
            }
            List<PlayerProvince> provinces = anotherPlayer.Provinces;
            // Picks provinces at random; a capital is skipped while others remain, so it is taken
            // last. The loop ends only when anotherPlayer.Provinces is empty, so each pass that
            // picks a province relies on the transfer shrinking that list.
            while (provinces.Count > 0) {
                PlayerProvince playerProvince = provinces[UnityEngine.Random.Range(0, provinces.Count)];
                if (!playerProvince.IsCapitalProvince || provinces.Count == 1) {
                    anotherPlayer.GiveProvinceToOtherPlayer(this.Owner, playerProvince, false, true, false, true);
                }
            }

            // After a mass transfer, neighbour lists and land borders are refreshed once rather
            // than per province.
            GlobalManager.Instance.Countries.UpdateNeighbours();
            GlobalManager.Instance.relations.UpdateLandBorders = true;
        }
    }

    /// <summary>
    /// Takes the single province named by Value from the country named by TargetId and adds it to
    /// Owner's core. A capital is refused while the country still has other provinces; for example,
    /// with three provinces, asking for the capital does nothing.
    /// </summary>
    public StringPropertyWithTarget TakeProvinceFromPlayer {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            GlobalPlayer anotherPlayer = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);
            if (anotherPlayer == null) {
                return;
            }
            PlayerProvince playerProvince = anotherPlayer.GetProvince(value.Value);
            if (playerProvince == null) {
                return;
            }
            if (playerProvince.IsCapitalProvince && anotherPlayer.Provinces.Count > 1) {
                return;
            }
            anotherPlayer.GiveProvinceToOtherPlayer(this.Owner, playerProvince, true, false, false, true);
            anotherPlayer.Country.AddCoreProvince(playerProvince, this.Owner);
        }
    }

    /// <summary>
    /// Any assignment forces a new United Nations resolution cadence; the value is ignored, and it
    /// does nothing when the manager or GlobalManager is missing.
    /// </summary>
    public bool ForceNewUnitedNationsCadence {
        private get { return false; }
        set {
            if (GlobalManager.Instance != null && GlobalManager.Instance.resolutionsManager != null) {
                GlobalManager.Instance.resolutionsManager.ForceNewCadence();
            }
        }
    }

    /// <summary>
    /// Like ForceNewUnitedNationsCadence, but calls the variant that includes the human player.
    /// </summary>
    public bool ForceNewUnitedNationsCadenceWithHumanPlayer {
        private get { return false; }
        set {
            if (GlobalManager.Instance != null && GlobalManager.Instance.resolutionsManager != null) {
                GlobalManager.Instance.resolutionsManager.ForceNewCadenceWithHumanPlayer();
            }
        }
    }

    /// <summary>
    /// Moves one random province, taken from Owner.GetProvincesAdjacentTo(target), from the country
    /// named by TargetId to Owner. It stops when the target is missing or the list is empty.
    /// </summary>
    public PropertyWithTarget TakeRandomAdjacentProvinceFromPlayer {
        private get { return PropertyWithTarget.EmptyInstance; }
        set {
            GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId); //Other player
            if (player == null) {
                return;
            }
            List<PlayerProvince> provincesToAnexate = this.Owner.GetProvincesAdjacentTo(player);
            int adjacentProvincesCount = provincesToAnexate.Count;
            if (adjacentProvincesCount == 0) {
                return;
            }
            bool otherPlayerHaveOnlyOneProvince = player.Provinces.Count == 1;
            PlayerProvince newProvince = null;
            // Redraws while the pick is null, or while a capital was drawn although the target
            // owns other provinces and more than one candidate exists. After i passes 100 a
            // capital is accepted. With a single candidate, the first draw is kept even if it is
            // the capital.
            for (int i = 0, maxLoops = 100;
                 //newProvince is null or we selected capital, when it is not only province
                 newProvince == null || (i <= maxLoops && (newProvince.IsCapitalProvince && (!otherPlayerHaveOnlyOneProvince && adjacentProvincesCount > 1)));
                 i++) {
                int randomSelection = UnityEngine.Random.Range(0, adjacentProvincesCount);
                newProvince = provincesToAnexate[randomSelection];
            }
            if (newProvince != null) {
                player.GiveProvinceToOtherPlayer(this.Owner, newProvince, true, false, false, true);
            }
        }
    }

    /// <summary>
    /// TargetId is a province id whose culture is swapped for a random culture acceptable to Owner;
    /// IsEnding assignments are ignored.
    /// </summary>
    public PropertyWithTarget ChangeProvinceCultureToAcceptable {
        private get { return PropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                this.ChangeSelectedProvinceCultureToAcceptable(value.TargetId);
            }
        }
    }

    /// <summary>
    /// Any assignment splits off each non-capital province whose culture Owner cannot accept into a
    /// newly created country, so the capital always stays.
    /// </summary>
    public bool LiberateAllProvincesWithUnacceptableCulture {
        private get { return false; }
        set {
            List<PlayerProvince> provinces = this.Owner.Provinces;
            CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
            // Iterates backwards so unvisited indexes stay valid if CreateNewCountry removes the
            // province from Owner.Provinces.
            for (int i = provinces.Count - 1; i >= 0; i--) {
                PlayerProvince playerProvince = provinces[i];
                if (!playerProvince.IsCapitalProvince && !this.Owner.CheckIfCultureIsAcceptable(playerProvince)) {
                    GlobalPlayer newPlayer = countriesProvider.CreateNewCountry(playerProvince, this.Owner, this.Owner, null, false, false, false, false);

                    //Set initial Ideologies
                    newPlayer.Control.ParameterValue = 1;
                    // Each new country starts with control, economy control and militarism all at
                    // 1.
                    newPlayer.EconomyControl.ParameterValue = 1;
                    newPlayer.Militarism.ParameterValue = 1;
                }
            }
        }
    }

    /// <summary>
    /// Forwards the assigned level to WorldBorders; the getter always reports 0.
    /// </summary>
    public int MoveNorthLimitToLevel {
        private get { return 0; }
        set { WorldBorders.Instance.SetNorthBorderLevel(value); }
    }

    /// <summary>
    /// Sets the province named by TargetId to the culture whose id is Value; IsEnding assignments
    /// are ignored.
    /// </summary>
    public StringPropertyWithTarget ChangeProvinceCultureToForeign {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                this.ChangeSelectedProvinceCultureToForeign(value.TargetId, value.Value);
            }
        }
    }

    /// <summary>
    /// Picks TargetId or SecondaryId with equal chance, because the integer Random.Range excludes
    /// its upper bound and returns 0 or 1. It fires the chosen event for Owner's country with Value
    /// as the delay; an empty pick does nothing.
    /// </summary>
    public IntPropertyWithDoubleTarget TriggerRandomEvent {
        private get { return IntPropertyWithDoubleTarget.EmptyInstance; }
        set {
            string eventId;

            int randomValue = UnityEngine.Random.Range(0, 2);

            if (randomValue == 0) {
                eventId = value.TargetId;
            } else {
                eventId = value.SecondaryId;
            }

            if (!string.IsNullOrEmpty(eventId)) {
                this.TriggerWorldEvent(eventId, this.Owner.Country.id, value.Value);
            }
        }
    }

    /// <summary>
    /// Adds one random province bordering another country to Owner's core; IsEnding assignments are
    /// ignored.
    /// </summary>
    public PropertyWithTarget AddRandomProvinceFromNeighborhood {
        private get { return PropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                this.AddRandomProvinceFromNeighborhoodToOurCore();
            }
        }
    }

    /// <summary>
    /// Asks the event system to check the event TargetId with Value passed as its int argument.
    /// </summary>
    public IntPropertyWithTarget ForceEventCheck {
        private get { return IntPropertyWithTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                GlobalManager.Instance.events.TriggerEventWithConditions(
                    value.TargetId,
                    value.Value
, false);
            }
        }
    }

    /// <summary>
    /// SecondaryId is the event id and TargetId the country; when SecondaryId is empty,
    /// TriggerWorldEvent fires TargetId as the event with no country.
    /// </summary>
    public IntPropertyWithDoubleTarget TriggerEvent {
        private get { return IntPropertyWithDoubleTarget.EmptyInstance; }
        set {
            if (!value.IsEnding) {
                this.TriggerWorldEvent(value.SecondaryId, value.TargetId, value.Value);
            }
        }
    }

    public string CountryId {
        get { return Owner.Country.id; }
        private set { /* no need */ }
    }

    /// <summary>
    /// Value is trimmed for the sprite lookup but stored untrimmed in ChangedFlagId; an id with no
    /// sprite leaves the flag unchanged.
    /// </summary>
    public string SetCountryFlag {
        private get { return null; }
        set {
            Sprite flag = GlobalManager.Instance.Scenario.GetFlagToChange(value.Trim());
            if (flag != null) {
                this.Owner.Country.flagSprite = flag;
                this.Owner.ChangedFlagId = value;
            }
        }
    }

    /// <summary>
    /// Value is "r:g:b" with float channels. For example "0.5:0.2:1" sets Color(0.5, 0.2, 1, 1).
    /// Fewer than three parts are ignored, and float.Parse throws on text that is not a number in
    /// the current culture.
    /// </summary>
    public string SetCountryColor {
        private get { return null; }
        set {
            string[] separators = { ":" };
            string[] parts = value.Split(separators, 3, StringSplitOptions.None);

            if (parts.Length >= 3) {
                Color color = new Color(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]), 1);
                this.Owner.Country.colorOnMap = color;
            }
        }
    }

    /// <summary>
    /// Value becomes both the localization key and the new country id, but only when
    /// CountryIdHasChanged accepts it. The block name is regenerated because it may be built from
    /// member names.
    /// </summary>
    public string SetCountryName {
        private get { return string.Empty; }
        set {
            Country country = this.Owner.Country;

            if (GlobalManager.Instance.Countries.CountryIdHasChanged(country.id, value)) {
                country.localzationKey = value;
                country.LoadLocalization();
                country.SetCountryId(value);

                if (this.Owner.MemberOfBlock != null) {
                    this.Owner.MemberOfBlock.GenerateName();
                }
            }
        }
    }

    /// <summary>
    /// The assigned value is the fraction of each riot unit type added as reinforcements; see
    /// SupportRiot.
    /// </summary>
    public float SpySupportRiot {
        private get { return 0; }
        set { this.SupportRiot(value); }
    }

    /// <summary>
    /// Cheat code for debug purpose test
    /// </summary>
    public string DebugMakeCoreOnPlayer {
        get { return string.Empty; }
        set {
            // Acts on the country selected by the camera and gives it a core on a random
            // non-capital province of the human player.
            GlobalPlayer anotherPlayer = GlobalManager.Instance.camSelector.SelectedPlayer;
            if (anotherPlayer == null) {
                return;
            }
            List<PlayerProvince> provinces = GlobalManager.Instance.Player.Provinces.FindAll(province => !province.IsCapitalProvince);
            PlayerProvince playerProvince = provinces[UnityEngine.Random.Range(0, provinces.Count)];
            anotherPlayer.AddProvinceToCountryCore(playerProvince);
        }
    }

    /// <summary>
    /// Number of players in Owner's block, counting Owner; 0 when Owner has no block.
    /// </summary>
    public int BlockMembersAmount {
        get {
            Block block = this.Owner.MemberOfBlock;
            if (block != null) {
                return block.PlayersInBlock.Count;
            }
            return 0;
        }
        private set {
            //DO nothing
        }
    }

    /// <summary>
    /// Trims Value as a culture id and converts every Owner province to it; see
    /// ChangePlayerProvincesCulture.
    /// </summary>
    public string ChangeAllProvincesCulture {
        private get { return string.Empty; }
        set { this.ChangePlayerProvincesCulture(value.Trim()); }
    }

    public bool IsUnitedNationsMember {
        get { return GlobalManager.Instance.resolutionsManager.IsMember(Owner); }
        private set { /* no need */ }
    }

    /// <summary>
    /// Casts the economic development level enum to int, so comparisons use the enum's underlying
    /// numbers.
    /// </summary>
    public int EDlevel {
        get { return (int) this.Owner.Economy.EconomicDevelopment.EDLevel.type; }
        private set { /*no*/ }
    }

    public bool InWar {
        get { return Owner.InWar; }
        private set { /*no*/ }
    }

    /// <summary>
    /// True when at least one running war has a theatre that has not reached WasEnded; wars without
    /// a theatre do not count.
    /// </summary>
    public bool InWarAndTheatreRunning {
        get {
            List<War> wars = this.Owner.RunningWars;
            for (int i = 0; i < wars.Count; i++) {
                War war = wars[i];
                TheatreOfWar tow = war.Theatre;
                if (tow != null && tow.TheatreState != TheatreOfWar.State.WasEnded) {
                    return true;
                }
            }
            return false;
        }
        private set { /*no*/ }
    }

    /// <summary>
    /// Activates the funding whose trimmed id is Value without opening its window.
    /// </summary>
    public string StartFunding {
        private get { return string.Empty; }
        set {
            GlobalManager.Instance.FundingManager.ActivateFunding(value.Trim(), false);
        }
    }

    /// <summary>
    /// Same as StartFunding but passes true so the funding window is shown.
    /// </summary>
    public string StartFundingAndShowWindow {
        private get { return string.Empty; }
        set {
            GlobalManager.Instance.FundingManager.ActivateFunding(value.Trim(), true);
        }
    }

    public bool CoreProvinceInOtherCountry {
        get { return this.Owner.HaveCoreProvinceInOtherCountry; }
        private set { /*no*/ }
    }

    /// <summary>
    /// Any assignment gives the country a random flag; null is passed through to SetRandomFlag.
    /// </summary>
    public bool SetRandomFlag {
        private get { return false; }
        set { Owner.Country.SetRandomFlag(null); }
    }

    public bool HaveRiot {
        get { return Owner.RiotPlayer != null; }
        private set { /*no*/ }
    }

    public bool IsBlockMember { get { return !(this.Owner.MemberOfBlock == null); } }
    
    /// <summary>
    /// False without an owner; otherwise true when Owner's side has won a finished or ended war;
    /// see CheckIfIsWaitingForPeace.
    /// </summary>
    public bool IsWaitingForPeace {
        get {
            if (Owner == null) {
                return false;
            }
            return CheckIfIsWaitingForPeace();
        }
        private set { /*no*/ }
    }
    
    public bool IsBlockLeader {
        get {
            Block block = this.Owner.MemberOfBlock;
            bool belongsToBlock = block != null && block.Leader == this.Owner;
            return belongsToBlock;
        }
    }

    public float GlobalEconomyCondition {
        get { return GlobalManager.Instance.economy.WorldGrow; }
        private set { /*no*/ }
    }


    /// <summary>
    /// Passes TargetId and Value to Owner's spy operation modifier.
    /// </summary>
    public IntPropertyWithTarget ChanceToSpyOperationFail {
        private get { return IntPropertyWithTarget.EmptyInstance; }
        set { Owner.ChangeSpyOperationModifier(value.TargetId, value.Value); }
    }

    /// <summary>
    /// Value multiplies the province GDP at the start; on ending, the GDP is divided by the negated
    /// Value. For example, 100 times 2 gives 200, and an ending Value of -2 gives 200 / 2 = 100
    /// again.
    /// </summary>
    public FloatPropertyWithTarget MultiplyProvinceGDP {
        private get { return FloatPropertyWithTarget.EmptyInstance; }
        set {
            PlayerProvince province = this.GetProvinceById(value.TargetId);
            if (province != null) {
                float newGdpValue;

                if (!value.IsEnding) {
                    newGdpValue = province.GDP * value.Value;
                } else {
                    newGdpValue = province.GDP / (-value.Value);
                }

                province.GDP = newGdpValue;
            }
        }
    }

    /// <summary>
    /// TargetId is a province id, or a country id used as fallback, and Value names the terrorism
    /// manager; see HandleStartTerrorism.
    /// </summary>
    public StringPropertyWithTarget StartTerrorism {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            string provinceId = value.TargetId;
            string managerId = value.Value;
            
            this.HandleStartTerrorism(provinceId, managerId);
        }
    }
    
    /// <summary>
    /// Same as StartTerrorism, but asks the manager to ignore its transport requirements.
    /// </summary>
    public StringPropertyWithTarget StartTerrorismIgnoreTransport {
        private get { return StringPropertyWithTarget.EmptyInstance; }
        set {
            string provinceId = value.TargetId;
            string managerId = value.Value;
            
            this.HandleStartTerrorism(provinceId, managerId, true);
        }
    }

    /// <summary>
    /// Shows the info notification whose trimmed id is Value; CloseTriggeredInfoNotification
    /// removes it again.
    /// </summary>
    public string TriggerInfoNotification {
        private get { return string.Empty; }
        set {
            GlobalManager.Instance.notificationCenter.TriggerInfoNotification(value.Trim());
        }
    }

    public string CloseTriggeredInfoNotification {
        private get { return string.Empty; }
        set {
            GlobalManager.Instance.notificationCenter.RemoveInfoNotification(value.Trim());
        }
    }

    /// <summary>
    /// True when any Owner province is a space province; false without an owner.
    /// </summary>
    public bool IsSpaceProvinceInCountry {
        get {
            if (Owner != null) {
                PlayerProvince isSpaceProvince = Owner.Provinces.Find(tmpProvince => tmpProvince.Prov.isSpaceProvince);
                return isSpaceProvince != null;
            }
            return false;
        }
        private set { /*no*/ }
    }

    /// <summary>
    /// Counts Owner's space provinces; 0 without an owner.
    /// </summary>
    public int NumberOfSpaceProvinces {
        get {
            int spaceProvinceCount = 0;
            if (Owner != null) {
                List<PlayerProvince> provinces = Owner.Provinces;
                for (int i = 0; i < provinces.Count; i++) {
                    if (provinces[i].Prov.isSpaceProvince) {
                        spaceProvinceCount++;
                    }
                }
            }
            return spaceProvinceCount;
        }
        private set { /*no*/ }
    }

    /// <summary>
    /// True when the additional country task manager exists and holds at least one active task.
    /// </summary>
    public bool IsAnyCountryTaskActive {
        get {
            CountryTaskManager countryTaskManager = GlobalManager.Instance.tasks.AdditionalTasksManager;
            if (countryTaskManager != null) {
                return countryTaskManager.ActiveTasks.Count > 0;
            }
            return false;
        }
        private set { /*no*/ }
    }
    
    /// <summary>
    /// Value is passed untrimmed as the task id to be forced complete.
    /// </summary>
    public string SetCountryTaskComplete {
        private get { return string.Empty; }
        set {
            CountryTaskManager countryTaskManager = GlobalManager.Instance.tasks.AdditionalTasksManager;
            if (countryTaskManager != null) {
                countryTaskManager.ForceTaskComplete(value);
            }
        }
    }

    /// <summary>
    /// -1 in PlayerLiberatorId means no liberator id; having either an id or a liberator reference
    /// counts as liberated.
    /// </summary>
    public bool IsLiberatedByOther {
        get {
            return (
                Owner != null && (Owner.PlayerLiberatorId != -1 || Owner.PlayerLiberator != null)
            );
        }
        private set { /*no*/ }
    }

    #endregion

    #region serlization support

    /// <summary>
    /// Writes the base data and then ProjectMoneyCostMod under the key the deserialization
    /// constructor reads.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue(PROJECT_MONEY_COST_MOD, this.ProjectMoneyCostMod);
    }

    /// <summary>
    /// Reads the base data and then one float; the order must match SaveObject exactly, or later
    /// fields read misaligned bytes.
    /// </summary>
    internal override void LoadObject(BinaryReader reader) {
        base.LoadObject(reader);
        this.ProjectMoneyCostMod = reader.ReadSingle();
    }

    /// <summary>
    /// Writes the base data and then ProjectMoneyCostMod as a single float, mirroring LoadObject.
    /// </summary>
    internal override void SaveObject(BinaryWriter writer) {
        base.SaveObject(writer);
        writer.Write(this.ProjectMoneyCostMod);
    }
    
    /// <summary>
    /// Copies ProjectMoneyCostMod from the player definition's settings after the base values are
    /// loaded.
    /// </summary>
    public override void LoadValues(GlobalPlayerDefinition playerSource) {
        base.LoadValues(playerSource);
        PlayerCustomSettings customSettings = playerSource.CustomSettings;
        this.ProjectMoneyCostMod = customSettings.ProjectMoneyCostMod;
    }

    #endregion

    #region settings methods

    /// <summary>
    /// Expects "op-day-month-year", split on '-', so the text must have exactly four parts. It
    /// checks that the three numbers parse as integers, not that they form a real calendar day, and
    /// that the operator is one of the DateCompare signs.
    /// </summary>
    public static bool CheckIfDateFormatCorrect(string dateCompareString) {
        bool dateIsValid = false;
        string[] parts = dateCompareString.Split('-');
        if (parts.Length == 4) {
            Timer timer = GlobalManager.Instance.timer;
            string separator = parts[0];

            int day;
            int month;
            int year;
            if (!int.TryParse(parts[1], out day) || !int.TryParse(parts[2], out month) || !int.TryParse(parts[3], out year)) {
                return false;
            }

            dateIsValid = separator.Equals(DateCompare.greater) || separator.Equals(DateCompare.greaterEqual) || separator.Equals(DateCompare.less) || separator.Equals(DateCompare.lessEqual) || separator.Equals(DateCompare.equal) || separator.Equals(DateCompare.notEqual);
        }
        return dateIsValid;
    }

    #endregion

    #region event/evaluate methods
    
    /// <summary>
    /// Ensures the culture belongs to the country, updating unhappiness and relations only when it
    /// is new, and then converts every Owner province. An unknown id logs a warning and changes
    /// nothing.
    /// </summary>
    private void ChangePlayerProvincesCulture(string cultureId) {
        Country country = this.Owner.Country;

        Culture newCulture = GlobalManager.Instance.WorldData.GetCulture(cultureId);
        if (newCulture == null) {
            Debug.LogWarningFormat("Culture with id {0} not found", cultureId);
            return;
        }
        if (!country.CultureInCountry(newCulture)) {
            country.cultures.Add(new Country.NameIndex(cultureId));
            country.CurrentCultures.Add(newCulture);
            this.Owner.CalculateStaticUnhappy();
            
            GlobalManager.Instance.relations.UpdateRelationsAfterChangeCulture(this.Owner);
        }

        for (int i = 0; i < this.Owner.Provinces.Count; i++) {
            this.Owner.Provinces[i].ChangeCulture(newCulture);
        }
    }
    
    /// <summary>
    /// Adds the culture only if it exists and the country lacks it, so repeated calls do nothing.
    /// Unhappiness, separatism and relations are then refreshed.
    /// </summary>
    private void AddCultureToCountry(string cultureId) {
        Country country = this.Owner.Country;

        Culture newCulture = GlobalManager.Instance.WorldData.GetCulture(cultureId);
        if (newCulture != null && !this.Owner.Country.CultureInCountry(cultureId)) {
            country.cultures.Add(new Country.NameIndex(cultureId));
            country.CurrentCultures.Add(newCulture);
            this.Owner.CalculateStaticUnhappy();

            if (GlobalManager.Instance.Separatism != null) {
                GlobalManager.Instance.Separatism.OnCountryCultureChanged();
            }

            GlobalManager.Instance.relations.UpdateRelationsAfterChangeCulture(this.Owner);
        }
    }
    
    /// <summary>
    /// Provinces already in the core are skipped. A province with a container goes through
    /// AddCoreProvince with its current owner; otherwise only the id is recorded in coreProvinces.
    /// Relations are refreshed afterwards.
    /// </summary>
    private void AddProvinceToCountryCore(string provinceId) {
        Country country = this.Owner.Country;
        WorldDataProvider worldData = GlobalManager.Instance.WorldData;
        
        Province newProvince = worldData.GetProvince(provinceId);
        if (newProvince != null && !country.ProvinceInCountryCore(provinceId)) {
            PlayerProvince playerProvince = newProvince.ProvinceContainer;
            if (playerProvince != null) {
                country.AddCoreProvince(playerProvince, playerProvince.Owner);
            } else {
                country.coreProvinces.Add(new Country.NameIndex(provinceId));
            }
            
            GlobalManager.Instance.relations.UpdateRelationsAfterChangeCoreProvince(this.Owner);
        }
    }

    /// <summary>
    /// Only a province that exists and is in the core is handled; the core entry is removed through
    /// its container if it has one, and relations are refreshed either way.
    /// </summary>
    private void RemoveProvinceFromCountryCore(string provinceId) {
        Country country = this.Owner.Country;
        WorldDataProvider worldData = GlobalManager.Instance.WorldData;
        
        Province newProvince = worldData.GetProvince(provinceId);
        if (newProvince != null && country.ProvinceInCountryCore(provinceId)) {
            PlayerProvince playerProvince = newProvince.ProvinceContainer;
            
            if (playerProvince != null) {
                country.RemoveCoreFromProvince(playerProvince, playerProvince.Owner);
            }
            
            GlobalManager.Instance.relations.UpdateRelationsAfterChangeCoreProvince(this.Owner);
        }
    }

    /// <summary>
    /// Only an empty string triggers the swap, not null. eventDelay defaults to -1 when callers
    /// pass none.
    /// </summary>
    private void TriggerWorldEvent(string eventId, string countryId, int eventDelay = -1) {
        //Without event id the country id holds the event to trigger
        if (eventId == string.Empty) {
            eventId = countryId;
            countryId = null;
        }

        GlobalManager.Instance.events.TriggerEvent(eventId, countryId, eventDelay, false);
    }

    /// <summary>
    /// Only changes an existing province whose culture Owner cannot accept, and only when a random
    /// acceptable culture is available.
    /// </summary>
    private void ChangeSelectedProvinceCultureToAcceptable(string provinceID) {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        PlayerProvince playerProvince = countriesProvider.GetPlayerProvinceFromName(provinceID);
        if (playerProvince != null && !this.Owner.CheckIfCultureIsAcceptable(playerProvince)) {
            Culture acceptableCulture = this.Owner.GetRandomAcceptableCulture();
            if (acceptableCulture != null) {
                playerProvince.ChangeCulture(acceptableCulture);
            }
        }
    }

    /// <summary>
    /// Both the province and the culture must exist, or nothing changes; the province's current
    /// culture is not checked.
    /// </summary>
    private void ChangeSelectedProvinceCultureToForeign(string provinceID, string cultureId) {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        PlayerProvince playerProvince = countriesProvider.GetPlayerProvinceFromName(provinceID);
        Culture foreignCulture = GlobalManager.Instance.WorldData.GetCulture(cultureId);
        if (playerProvince != null && foreignCulture != null) {
            playerProvince.ChangeCulture(foreignCulture);
        }
    }

    /// <summary>
    /// Gathers Owner.GetProvincesAdjacentTo for every other player, keeps those not yet in Owner's
    /// core, and adds one at random. A province returned for several players appears several times,
    /// which raises its chance.
    /// </summary>
    private void AddRandomProvinceFromNeighborhoodToOurCore() {
        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        Country country = this.Owner.Country;

        //Collect provinces bordering every other country
        List<PlayerProvince> adjacentProvinces = new List<PlayerProvince>();
        for (int i = 0; i < countriesProvider.Gplayers.Count; i++) {
            GlobalPlayer otherPlayer = countriesProvider.Gplayers[i];
            if (otherPlayer != this.Owner) {
                adjacentProvinces.AddRange(this.Owner.GetProvincesAdjacentTo(otherPlayer));
            }
        }

        //Keep only those not yet in our core
        List<PlayerProvince> candidates = new List<PlayerProvince>();
        for (int i = 0; i < adjacentProvinces.Count; i++) {
            if (!country.ProvinceInCountryCore(adjacentProvinces[i].Prov.id)) {
                candidates.Add(adjacentProvinces[i]);
            }
        }

        if (candidates.Count > 0) {
            PlayerProvince selectedProvince = candidates[UnityEngine.Random.Range(0, candidates.Count)];
            this.AddProvinceToCountryCore(selectedProvince.Prov.id);
        }
    }

    /// <summary>
    /// True as soon as one Owner province has the building neither active nor under construction;
    /// false when Owner has no provinces. The float and bool arguments are unused.
    /// </summary>
    [ConditionDescription(false, true, false, false)]
    public bool IsMissingProvinceBuilding(string buildingId, float doNotUseFloat, bool doNotUseBool) {
        List<PlayerProvince> provinces = this.Owner.Provinces;
        for (int i = 0; i < provinces.Count; i++) {
            PlayerProvince province = provinces[i];
            
            if (!province.IsBuildingActive(buildingId) && !province.IsBuildingInProcess(buildingId))
                return true;
        }
        return false;
    }

    /// <summary>
    /// A country counts as in game when a player exists for its id; the result is true when that
    /// matches isInGame.
    /// </summary>
    [ConditionDescription(false, true, false, true)]
    public bool IsPlayerInGame(string countryId, float doNotUse, bool isInGame) {
        GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(countryId);

        bool playerIsInGame = player != null;

        return playerIsInGame == isInGame;
    }

    /// <summary>
    /// Compares whether Owner's project is active with projectIsActive.
    /// </summary>
    [ConditionDescription(false, true, false, true)]
    public bool HaveActiveProject(string projectId, float floatValue, bool projectIsActive) {
        bool haveProject = this.Owner.Programs.IsProjectActive(projectId);

        return haveProject == projectIsActive;
    }

    /// <summary>
    /// Compares whether the event has already been triggered with wasTriggered.
    /// </summary>
    [ConditionDescription(false, true, false, true)]
    public bool WasEventTriggered(string eventId, float floatValue, bool wasTriggered) {
        bool wasEventTriggered = GlobalManager.Instance.events.WasEventAlreadyTriggered(eventId);

        return wasEventTriggered == wasTriggered;
    }

    /// <summary>
    /// A province id that does not exist counts as no core. Because haveCore false inverts the
    /// result, an unknown id then returns true.
    /// </summary>
    [ConditionDescription(false, true, false, true)]
    public bool HaveCoreToProvince(string provinceId, float floatValue, bool haveCore) {
        bool haveCoreToProvince = false;

        Province province = GlobalManager.Instance.WorldData.GetProvince(provinceId);

        if (province != null) {
            haveCoreToProvince = this.Owner.Country.ProvinceInCountryCore(provinceId);
        }

        if (!haveCore) {
            haveCoreToProvince = !haveCoreToProvince;
        }

        return haveCoreToProvince;
    }

    /// <summary>
    /// First compares the main task system with wasCompleted. If that fails and the NGO content is
    /// available, an active NGO task decides through TaskAlreadyCompleted. Otherwise any
    /// organization that finished the task makes the result true == wasCompleted, and no match
    /// returns false.
    /// </summary>
    [ConditionDescription(false, true, false, true)]
    public bool WasTaskCompleted(string taskUniqueId, float doNotUse, bool wasCompleted) {
        bool wasTaskCompleted = GlobalManager.Instance.tasks.WasTaskCompleted(taskUniqueId) == wasCompleted;
        if (!wasTaskCompleted && DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) && NgoManager.Instance != null)
        {
            Task task = NgoTaskManager.Instance.GetTask(taskUniqueId);
            if (task == null)
            {
                // Not active, check in NGOs
                for (int i = 0; i < NgoManager.Instance.Organizations.Count; i++)
                {
                    wasTaskCompleted = NgoManager.Instance.Organizations[i].FinishedUniqueTasksIds.Contains(taskUniqueId);
                    if (wasTaskCompleted)
                    {
                        return wasTaskCompleted == wasCompleted;
                    }
                }
                return false;
            } 
            wasTaskCompleted =  task.TaskAlreadyCompleted == wasCompleted;
        }
        return wasTaskCompleted;
    }
    
    /// <summary>
    /// True when the additional task manager holds an active task with this unique id; wasCompleted
    /// is not read.
    /// </summary>
    [ConditionDescription(false, true, false, false)]
    public bool IsCountryTaskActive(string taskUniqueId, float doNotUse, bool wasCompleted) {
        CountryTaskManager countryTaskManager = GlobalManager.Instance.tasks.AdditionalTasksManager;
        if (countryTaskManager == null) {
            return false;
        }

        Task task = countryTaskManager.ActiveTasks.Find(obj => obj.uniqueId == taskUniqueId);
        return task != null;
    }
    
    /// <summary>
    /// True at the first listed id that Owner does not own; an empty list returns false, and
    /// isOwner is not read.
    /// </summary>
    [ConditionDescription(false, true, false, false)]
    public bool IsMissingAnyProvince(string provincesList, float doNotUse, bool isOwner) {
        string[] listOfProvinces = provincesList.Split(listSeparator, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < listOfProvinces.Length; i++) {
            string provinceId = listOfProvinces[i];
            PlayerProvince playerProvince = this.Owner.Provinces.Find(tmpProvince => tmpProvince.Prov.id == provinceId);
            if (playerProvince == null) {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Split keeps empty entries; unknown ids are skipped. The result is false as soon as a listed
    /// country is human-owned, so an empty or all-AI list returns true.
    /// </summary>
    [ConditionDescription(false, true, false, false)]
    public bool IsListMissingHumanPlayer(string countriesIdList, float doNotUse, bool doNotUseBool) {
        string[] listOfCountryIds = countriesIdList.Split(';');

        CountriesProvider countriesProvider = GlobalManager.Instance.Countries;
        for (int i = 0; i < listOfCountryIds.Length; i++) {
            string countryId = listOfCountryIds[i];
            Country country = countriesProvider.GetCountry(countryId);
            if (country != null && country.Owner.IsHumanPlayer) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A missing manager counts as no preparation running, so the result is then true only when
    /// isRunning is false.
    /// </summary>
    [ConditionDescription(false, true, false, true)]
    public bool CheckTerrorismPreparation(string terrorismManagerId, float doNotUse, bool isRunning) {
        TerrorismManager terrorismManager = GlobalManager.Instance.GetTerrorismManger(terrorismManagerId);

        if (terrorismManager == null) {
            return !isRunning;
        }

        return (terrorismManager.RunningTerrorismPreparation.Count > 0) == isRunning;
    }

    /// <summary>
    /// Scans every province, skipping null entries or entries with no Prov, and compares ownership
    /// with isOwner.
    /// </summary>
    [ConditionDescription(false, true, false, true)]
    public bool IsProvinceOwner(string provinceId, float doNotUse, bool isOwner) {
        PlayerProvince playerProvince = null;
        for (int i = 0; i < this.Owner.Provinces.Count; i++) {
            PlayerProvince tmpProvince = this.Owner.Provinces[i];
            if (tmpProvince != null && tmpProvince.Prov != null && tmpProvince.Prov.id == provinceId) {
                playerProvince = tmpProvince;
            }
        }

        bool isProvinceOwner = playerProvince != null;
        return isProvinceOwner == isOwner;
    }
    
    /// <summary>
    /// Uses the same format as CheckIfDateFormatCorrect, but int.Parse and the DateTime constructor
    /// throw on text or on a day that does not exist. An unknown sign or a wrong part count returns
    /// false, and dateIsEqual is not read.
    /// </summary>
    [ConditionDescription(false, true, false, false)]
    public bool CurrentDate(string dateString, float doNotUse, bool dateIsEqual) {
        bool result = false;

        string[] parts = dateString.Split('-');
        if (parts.Length == 4) {
            Timer timer = GlobalManager.Instance.timer;
            string compareSign = parts[0];
            int day = int.Parse(parts[1]);
            int month = int.Parse(parts[2]);
            int year = int.Parse(parts[3]);

            DateTime dateToCompare = new DateTime(year, month, day);
            // The game timer's current day is compared with the parsed day, and the sign applies
            // as currentDate op dateToCompare.
            DateTime currentDate = new DateTime(timer.GetCurentYear(), timer.GetCurentMonth(), timer.GetCurentDay());
    
            if (compareSign.Equals(DateCompare.greater)) {
                result = currentDate > dateToCompare;
            } else if (compareSign.Equals(DateCompare.greaterEqual)) {
                result = currentDate >= dateToCompare;
            } else if (compareSign.Equals(DateCompare.less)) {
                result = currentDate < dateToCompare;
            } else if (compareSign.Equals(DateCompare.lessEqual)) {
                result = currentDate <= dateToCompare;
            } else if (compareSign.Equals(DateCompare.equal)) {
                result = currentDate == dateToCompare;
            } else if (compareSign.Equals(DateCompare.notEqual)) {
                result = currentDate != dateToCompare;
            }
        }

        return result;
    }
    
    /// <summary>
    /// Acts only when Owner has a riot player that is in a war. It marks that player's participant
    /// in the first war's theatre as human-controlled and reinforces it.
    /// </summary>
    private void SupportRiot(float bonusUnitsPercentage) {
        GlobalPlayer riotPlayer = Owner.RiotPlayer;
        if (riotPlayer != null && riotPlayer.IsRiotPlayer && riotPlayer.RunningWars.Count > 0) {
            War war = riotPlayer.RunningWars[0];

            TheatreOfWar theatre = war.Theatre;
            if (theatre != null) {
                TheatreParticipator participant = theatre.GetParticipator(riotPlayer);
                if (participant != null) {
                    participant.IsRiotControlledByHuman = true;
                    TheatreArmy theatreArmy = participant.CurrentArmy;
                    Army playerArmy = riotPlayer.Army;
                    foreach (MilitaryUnit militaryUnit in riotPlayer.Army.Units.Keys) {
                        int armyUnitNumber = playerArmy.GetUnitNumber(militaryUnit);
                        // Adds the rounded share of each unit type. For example, 40 units at 0.25
                        // adds 10 to both the army and the theatre army.
                        int bonusUnitNumber = Mathf.RoundToInt(armyUnitNumber * bonusUnitsPercentage);
                        
                        playerArmy.AddUnit(militaryUnit, bonusUnitNumber);
                        theatreArmy.AddUnits(militaryUnit, bonusUnitNumber, true);
                    }
                }
            }
        }

    }
    
    /// <summary>
    /// A missing manager stops at once. If provinceId names no province, it is tried as a country
    /// id, and a random province of that country is used so the action still runs.
    /// </summary>
    private void HandleStartTerrorism(string provinceId, string managerId, bool ignoreTransportRequirements = false) {
        TerrorismManager terrorismManager = GlobalManager.Instance.GetTerrorismManger(managerId);
        if (terrorismManager == null) {
            return;
        }

        PlayerProvince playerProvince = GlobalManager.Instance.Countries.GetPlayerProvinceById(provinceId);
        if (playerProvince == null) {
            //If not found in Provinces for whatever reason (it happened for Tojikistan), then we try to get player
            //So we can get random province and it will be allways executed
            GlobalPlayer player = GlobalManager.Instance.Countries.GetPlayerFromCountryId(provinceId);
            if (player  != null && player.Provinces.Count > 0)
            {
                List<PlayerProvince> provinces = player.Provinces;
                playerProvince = player.Provinces[UnityEngine.Random.Range(0, provinces.Count)];
            }
        }
        if (playerProvince != null) {
            terrorismManager.PreparationStartAction(playerProvince, ignoreTransportRequirements);
        }
    }

    #endregion
    
    #region private methods

    /// <summary>
    /// Looks for a running war whose theatre is finished or ended and in which Owner's side won.
    /// </summary>
    private bool CheckIfIsWaitingForPeace() {
        List<War> activeWars = Owner.RunningWars;
        for (int i = 0; i < activeWars.Count; i++) {
            War war = activeWars[i];
            if (war != null && war.Theatre != null) {
                TheatreOfWar theatre = war.Theatre;
                //Check if our faction won or lost
                if (theatre.TheatreState == TheatreOfWar.State.WasFinished || theatre.TheatreState == TheatreOfWar.State.WasEnded) {
                    TheatreParticipator participator = theatre.GetParticipator(this.Owner); 
                    if (participator != null) {
                        //Is this participator for left faction
                        bool isLeftParticipatorOfTheFaction = theatre.LeftSidePlayer == participator;
                        bool factionIsWinner = (isLeftParticipatorOfTheFaction && theatre.WinByLeftPlayer) || (!isLeftParticipatorOfTheFaction && theatre.WinByRightPlayer);

                        if (factionIsWinner) {
                            return true;
                        }
                    }
                }
            }
        }
        
        return false;
    }
    
    #endregion

    #region utils

    /// <summary>
    /// Looks up the province by id through GetPlayerProvinceFromName; null when no player province
    /// has that id.
    /// </summary>
    private PlayerProvince GetProvinceById(string provinceId) {
        return GlobalManager.Instance.Countries.GetPlayerProvinceFromName(provinceId);
    }

    #endregion
    
    /// <summary>
    /// Comparison signs for the first part of a date string; "!" means not equal.
    /// </summary>
    private class DateCompare {
        public const string greater = ">";
        public const string greaterEqual = ">=";
        public const string less = "<";
        public const string lessEqual = "<=";
        public const string equal = "=";
        public const string notEqual = "!";
    }
}
