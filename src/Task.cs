/*
 * Defines a designer-configured objective that can pick a target player and province, checks two
 * condition lists against a player, grants rewards and saves its runtime state. A usual flow first
 * sets targets with SelectTargetPlayer or SetTargets. SetupConditions then prepares relative
 * values, CheckTriggerConditions decides whether the task is shown, CheckConditions decides
 * whether it is complete, and ApplyRewardFormTask pays out. Both checks rebuild the shared
 * ConditionValuesList2, a list of formatted values headed by the target country and province. The
 * save methods store that list together with the target ids, the flags and each condition's
 * relative compare value. CheckTask only logs warnings about bad texts and ids.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;

/// <summary>
/// Task setuped by global designers. External information about player aim. 
/// </summary>
[Serializable]
public class Task {

    /// <summary>
    /// Fixed-point format with no decimals, so 12.7 prints as "13". ConditionValues uses it for
    /// whole-number display.
    /// </summary>
    public const string VALUE_FORMAT = "F0";

    /// <summary>
    /// Designer data for one display element of a task: an optional icon or button, a tooltip, and
    /// a teleport target that is a side menu id, a project or a window. Setup has to run after
    /// loading so that tooltipText and targetProject match the current language and project data.
    /// </summary>
    [Serializable]
    public class RequireToDisplay {

        /// <summary>
        /// Windows that an element can open when teleportToWindow is set.
        /// </summary>
        public enum WindowToTeleport {
            StockExchange,
            Nuke
        }

        public bool isButtonType = false;
        public Sprite icon = null;
        public bool haveTooltip = false;
        public string tooltipKey = string.Empty;
        public string tooltipText = string.Empty;
        public bool teleportToSideMenu = false;
        public string teleportId = string.Empty;
        public bool teleportToProject = false;
        public string projectTeleportId = string.Empty;
        public bool teleportToWindow = false;
        public WindowToTeleport windowType = WindowToTeleport.StockExchange;        

        /// <summary>
        /// Filled at runtime by Setup from projectTeleportId. It stays null when the id is empty or
        /// no project is found.
        /// </summary>
        public Project targetProject = null;
        

        public RequireToDisplay() { }

        /// <summary>
        /// Copies the designer settings field by field. targetProject is not copied, so the copy
        /// needs its own Setup call to resolve it. The icon Sprite reference is shared between the
        /// two objects.
        /// </summary>
        public RequireToDisplay(RequireToDisplay source) {
            isButtonType = source.isButtonType;
            icon = source.icon;
            haveTooltip = source.haveTooltip;
            tooltipKey = source.tooltipKey;
            tooltipText = source.tooltipText;
            teleportToSideMenu = source.teleportToSideMenu;
            teleportId = source.teleportId;
            teleportToProject = source.teleportToProject;
            projectTeleportId = source.projectTeleportId;
            teleportToWindow = source.teleportToWindow;
            windowType = source.windowType;
        }

        /// <summary>
        /// Set needed fields, included localization set
        /// </summary>
        /// <param name="localizer"></param>
        public void Setup(LanguageManager localizer) {
            // The localized tooltip is set first so that a project found below can replace it with
            // the project's name and icon.
            tooltipText = localizer.GetValue(tooltipKey);

            // Only a non-empty id is looked up. An unknown id keeps the localized tooltip and the
            // designer icon.
            if (teleportToProject && projectTeleportId != string.Empty) {
                Project zProject = GlobalManager.Instance.programs.GetProjectFromName(projectTeleportId);
                if (zProject != null) {
                    targetProject = zProject;
                    icon = zProject.IconSprite;
                    tooltipText = zProject.Name;
                }
            }
            
        }
    }

    /// <summary>
    /// Tells SelectTargetPlayer how to pick TargetPlayer. DO_NOT_SELECT clears both targets.
    /// </summary>
    public enum PlayerTargetType {
        DO_NOT_SELECT,
        RANDOM_PLAYER,
        RANDOM_NEIGHBOUR,
        SPECIFIC_PLAYER
    }

    /// <summary>
    /// Tells GetRandomProvince how to pick TargetProvince for the chosen target player.
    /// </summary>
    public enum ProvinceTargetType {
        DO_NOT_SELECT,
        RANDOM_PROVINCE,
        RANDOM_ADJACENT_PROVINCE,
    }

    /// <summary>
    /// Chooses how ConditionValues formats its value. SerializeMe and SaveObject store it as an int
    /// position, so reordering or inserting members changes the meaning of existing saves.
    /// </summary>
    public enum ConditionValueType {
        percentFull,
        percentTwoDigts,
        intValue,
        floatValueFull,
        floatValueTwoDigts,
        province,
        country,
        project,
        stringValue,
        intValueWithString,
    }

    /// <summary>
    /// One formatted value recorded while conditions are checked. The constructor computes
    /// valueToDisplay once from the type, number and id. Later changes to the public fields do not
    /// refresh the text.
    /// </summary>
    public class ConditionValues {
        public ConditionValueType type;
        public float floatValue;
        public string idValue = string.Empty;
        public string valueToDisplay = string.Empty;
        /// <summary>
        /// Turns fractions into percent before formatting, for example 0.253 becomes 25.3.
        /// </summary>
        private const float percentageMultiplier = 100.0f;

        public ConditionValues(ConditionValueType currType, float value, string id) {
            type = currType;
            floatValue = value;
            // A null id becomes empty, so the lookups and the stringValue branch always get a
            // string.
            idValue = (id == null) ? string.Empty : id;

            // Province and project ids are displayed through their localization entries.
            if (type == ConditionValueType.province || type == ConditionValueType.project) {
                valueToDisplay = LanguageManager.Instance.GetValue(idValue);
            }
            else if (type == ConditionValueType.country) {
                // A country that has a live player shows that player's country interialName.
                // Otherwise the id is used as a localization key.
                GlobalPlayer zPLayer = GlobalManager.Instance.Countries.GetPlayerFromCountryId(idValue);
                if (zPLayer != null) {
                    valueToDisplay = zPLayer.Country.interialName;
                }
                else {
                    valueToDisplay = LanguageManager.Instance.GetValue(idValue);
                }
            }
            else if (type == ConditionValueType.percentFull) {
                // For example 0.253 gives "25", while percentTwoDigts below gives "25.30".
                valueToDisplay = (floatValue * percentageMultiplier).ToString(VALUE_FORMAT);
            }
            else if (type == ConditionValueType.percentTwoDigts) {
                valueToDisplay = (floatValue * percentageMultiplier).ToString("F2");
            }
            else if (type == ConditionValueType.floatValueFull) {
                valueToDisplay = floatValue.ToString(VALUE_FORMAT);
            }
            else if (type == ConditionValueType.floatValueTwoDigts) {
                valueToDisplay = floatValue.ToString("F2");
            }
            else if (type == ConditionValueType.intValue) {
                // Rounds up before printing: 2.1 shows as "3" and -2.9 as "-2".
                valueToDisplay = Mathf.CeilToInt(floatValue).ToString();
            }
            else if (type == ConditionValueType.stringValue) {
                valueToDisplay = idValue;
            }
            else if (type == ConditionValueType.intValueWithString) {
                // The number comes first, then the id and a trailing space. For example 5 and id
                // "X" give "5 X ".
                valueToDisplay = string.Format("{0} {1} ", floatValue.ToString(VALUE_FORMAT), idValue);
                Debug.LogError(valueToDisplay);
            }
        }

        /// <summary>
        /// Returns the text computed in the constructor.
        /// </summary>
        public override string ToString() {
            return valueToDisplay;
        }
    }

    /// <summary>
    /// Private designer flags that Unity still serializes through SerializeField. They are exposed
    /// below through plain properties.
    /// </summary>
    [SerializeField]
    private bool disableResign = false;
    [SerializeField]
    private bool showTasksWindow = false;
    [SerializeField]
    private string tutorialToShow = string.Empty;

    /// <summary>
    /// Identifies the task in the save keys, in log messages and in HandleTaskCheck's search of the
    /// global task list.
    /// </summary>
    public string uniqueId;
    public string title;
    /// <summary>
    /// Localization key. LoadLocalization replaces title with its text only when the lookup is
    /// non-empty.
    /// </summary>
    public string titlenKey;
    public string desctiption;
    /// <summary>
    /// Localization key for desctiption. The text found for it replaces desctiption only when
    /// non-empty.
    /// </summary>
    public string desctiptionKey;
    public bool specificForCountry = false;
    public int specificCountrytIndex = 0;
    public string specificCountrytId = string.Empty;
    /// <summary>
    /// Rewards that ApplyRewardFormTask adds to the winner. warmongerWhenWin is added to the BadBoy
    /// parameter.
    /// </summary>
    public int warmongerWhenWin = 0;
    public int scoreWhenWin = 0;
    public int scoreWhenResign = 0;
    public int moneyWhenWin = 0;
    public int actionPointsWhenWin = 0;
    /// <summary>
    /// Id of a world event started for the winner. If GetEventById finds no event for the id,
    /// nothing is triggered.
    /// </summary>
    public string eventIdWhenWin;
    /// <summary>
    /// Decide whether the task may be shown, through CheckTriggerConditions.
    /// </summary>
    public List<PropertyTaskCondition> triggerConditions = new List<PropertyTaskCondition>();
    /// <summary>
    /// Decide whether the task is complete, through CheckConditions. SetupConditions prepares
    /// relative values only for this list.
    /// </summary>
    public List<PropertyTaskCondition> conditions = new List<PropertyTaskCondition>();
    public List<RequireToDisplay> requiresToDisplay = new List<RequireToDisplay>();
    /// <summary>
    /// Days added before the reward event starts. Negative values count as 0 and one extra day is
    /// always added.
    /// </summary>
    public int eventStartDelay = 0;
    public string countryTasksToForceComplete;

    [SerializeField]
    private PlayerTargetType targetPlayerSelection = PlayerTargetType.DO_NOT_SELECT;
    [SerializeField]
    private string targetPlayerSelectionId;
    [SerializeField]
    private ProvinceTargetType targetProvinceSelection = ProvinceTargetType.DO_NOT_SELECT;
    [SerializeField]
    private bool excludeCapitalProvinceSelection = false;

    /// <summary>
    /// Cached GlobalPlayer.ID of TargetPlayer. SetTargets and the save methods refresh it, and -1
    /// is saved when there is no target.
    /// </summary>
    private int targetPlayerId;
    /// <summary>
    /// Cached province id of TargetProvince. It is saved as empty when there is no target.
    /// </summary>
    private string targetProvinceId;
    /// <summary>
    /// Rebuilt by each condition check. Entry 0 is the target country, entry 1 the target province,
    /// and then come entries for the conditions in the order they were checked.
    /// </summary>
    private List<ConditionValues> conditionVaulesList2 = new List<ConditionValues>();

    private int dayWhenBeAviable;
    private bool isActive;


    public PlayerTargetType TargetPlayerSelection {
        get {
            return targetPlayerSelection;
        }
        set {
            targetPlayerSelection = value;
        }
    }
    public string TargetPlayerSelectionId {
        get {
            return targetPlayerSelectionId;
        }
        set {
            targetPlayerSelectionId = value;
        }
    }
    public ProvinceTargetType TargetProvinceSelection {
        get {
            return targetProvinceSelection; 
        }
        set {
            targetProvinceSelection = value;
        }
    }
    public bool ExcludeCapitalProvinceSelection {
        get { return excludeCapitalProvinceSelection;  }
        set {
            excludeCapitalProvinceSelection = value;
        }
    }
    /// <summary>
    /// Runtime target set by SelectTargetPlayer, SetTargets or LoadValues. Null means there is no
    /// target.
    /// </summary>
    public GlobalPlayer TargetPlayer {
        get;
        set;
    }
    public PlayerProvince TargetProvince {
        get;
        set;
    }
    /// <summary>
    /// Saved and restored with the rest of the runtime state.
    /// </summary>
    public bool TaskAlreadyCompleted {
        get;
        set;
    }
    public List<ConditionValues> ConditionValuesList2 {
        get {
            return conditionVaulesList2;
        }
    }
    /// <summary>
    /// Province named by the last HaveCoreToProvince or IsProvinceOwner custom-settings condition
    /// that SetupConditions visited. It is null when that id is not found.
    /// </summary>
    public PlayerProvince ProvinceSelectedInConditions {
        get;
        private set;
    }
    public string TutorialToShow {
        get {
            return tutorialToShow;
        }
        set {
            tutorialToShow = value;
        }
    }
    public bool DisableResign {
        get {
            return disableResign;
        }
        set {
            disableResign = value;
        }
    }
    public bool ShowTasksWindow {
        get {
            return showTasksWindow;
        }
        set {
            showTasksWindow = value;
        }
    }
    public bool IsRestrictedByTime {
        get;
        set;
    }
    public int WhenTimeRestrictionFails {
        get;
        set;
    }
    public int DayWhenBeAviable {
        get {
            return dayWhenBeAviable;
        }
        set {
            dayWhenBeAviable = value;
        }
    }
    public bool IsActive {
        get {
            return isActive;
        }
        set {
            isActive = value;
        }
    }

    [HideInInspector]
    public bool editorVis;


    public Task() { }

    /// <summary>
    /// Make new instance of Task which was copied from existing object
    /// </summary>
    /// <param name="source"></param>
    public Task(Task source) {
        // Copies the designer settings and cached ids. The condition and display lists are rebuilt
        // through copy constructors so the copy holds its own condition objects.
        // ConditionValuesList2 gets the same ConditionValues objects as the source. TargetPlayer,
        // TargetProvince, TaskAlreadyCompleted and IsActive are not copied and start at their
        // defaults.
        actionPointsWhenWin = source.actionPointsWhenWin;
        ConditionValuesList2.AddRange(source.ConditionValuesList2);
        DayWhenBeAviable = source.DayWhenBeAviable;
        desctiption = source.desctiption;
        desctiptionKey = source.desctiptionKey;
        DisableResign = source.DisableResign;
        eventIdWhenWin = source.eventIdWhenWin;
        eventStartDelay = source.eventStartDelay;
        ExcludeCapitalProvinceSelection = source.ExcludeCapitalProvinceSelection;
        moneyWhenWin = source.moneyWhenWin;
        scoreWhenResign = source.scoreWhenResign;
        scoreWhenWin = source.scoreWhenWin;
        ShowTasksWindow = source.ShowTasksWindow;
        specificCountrytId = source.specificCountrytId;
        specificCountrytIndex = source.specificCountrytIndex;
        specificForCountry = source.specificForCountry;
        targetPlayerId = source.targetPlayerId;
        TargetPlayerSelection = source.TargetPlayerSelection;
        TargetPlayerSelectionId = source.TargetPlayerSelectionId;
        targetProvinceId = source.targetProvinceId;
        TargetProvinceSelection = source.TargetProvinceSelection;
        title = source.title;
        titlenKey = source.titlenKey;
        TutorialToShow = source.TutorialToShow;
        uniqueId = source.uniqueId;
        warmongerWhenWin = source.warmongerWhenWin;
        countryTasksToForceComplete = source.countryTasksToForceComplete;
        // The helpers clear the field initializer's empty lists first, then add copies in source
        // order.
        DuplicateConditions(source.conditions, conditions);
        DuplicateConditions(source.triggerConditions, triggerConditions);
        DuplicateTools(source.requiresToDisplay, requiresToDisplay);
    }

    /// <summary>
    /// Set texts varaibles based on data saved in files.
    /// </summary>
    public void LoadLocalization() {
        // An empty lookup result keeps the stored text, so a missing key falls back to title and
        // desctiption as configured.
        LanguageManager zLanguageManager = LanguageManager.Instance;

        string zTextToLoad = zLanguageManager.GetValue(titlenKey);
        if (zTextToLoad != string.Empty) {
            title = zTextToLoad;
        }


        zTextToLoad = zLanguageManager.GetValue(desctiptionKey);
        if (zTextToLoad != string.Empty) {
            desctiption = zTextToLoad;
        }

        // Each display element localizes its tooltip and resolves its project target.
        for (int i = 0; i < requiresToDisplay.Count; i++) {
            requiresToDisplay[i].Setup(zLanguageManager);
        }
    }

    /// <summary>
    /// Validate if task is setuped correctly. Every setting problem should be found here.
    /// </summary>
    /// <param name="randomTexts"></param>
    public void CheckTask(List<string> randomTexts) {

        // Formats desctiption with randomTexts as the arguments. A placeholder index past the end
        // of the list, or a malformed brace, makes string.Format throw, and that is logged as a
        // warning.
        CheckTexts(desctiption, randomTexts);
        CheckConditionsList(conditions);
        CheckConditionsList(triggerConditions);
    }

    /// <summary>
    /// Add rewards for finish task to Player and shows it in task window;
    /// </summary>
    /// <param name="winner"></param>
    public void ApplyRewardFormTask(GlobalPlayer winner) {
        // A null winner gets nothing and no event is triggered.
        if (winner != null) {
            winner.AddScorePoints(scoreWhenWin);
            winner.Economy.Money.ParameterValue += moneyWhenWin;
            winner.ActionPoints.ParameterValue += actionPointsWhenWin;
            winner.BadBoy.ParameterValue += warmongerWhenWin;
            UnityUiRoot.Instance.TaskWindow.RefreshTask();

            EventManager zEventManager = GlobalManager.Instance.events;
            // The event is looked up first, so an unknown id starts nothing.
            WorldEvent worldEvent = zEventManager.GetEventById(eventIdWhenWin);
            if (worldEvent != null) {
                // The delay is clamped and shifted by one: eventStartDelay -3 gives 1, 0 gives 1
                // and 2 gives 3. The event is tied to the winner's country id.
                zEventManager.TriggerEvent(eventIdWhenWin, winner.Country.id, Mathf.Max(0, eventStartDelay) + 1, true);
            }
        }
    }

    /// <summary>
    /// Set target player and target province based on selected conditions and player selection
    /// </summary>
    /// <param name="targetPlayerToSet"></param>
    /// <param name="targetProvinceToSet"></param>
    public void SetTargets(GlobalPlayer targetPlayerToSet, PlayerProvince targetProvinceToSet) {
        // Cached ids are updated only for non-null targets, so passing null clears the reference
        // but keeps the old id. The save methods later rewrite the ids from the references.
        TargetPlayer = targetPlayerToSet;
        if (TargetPlayer != null) {
            targetPlayerId = TargetPlayer.ID;
        }

        TargetProvince = targetProvinceToSet;
        if (TargetProvince != null) {
            targetProvinceId = TargetProvince.Prov.id;
        }
    }

    /// <summary>
    /// Set task conditions runtime values like target player, relative values etc.
    /// </summary>
    /// <param name="player"></param>
    public void SetupConditions(GlobalPlayer player) {
        // Must run after the targets are chosen. A relative condition captures TargetPlayer and
        // TargetProvince before it computes its relative value from player.
        for (int i = 0; i < conditions.Count; i++) {

            if (conditions[i].TakeRelativeValue == true) {
                conditions[i].SetTargetValues(TargetPlayer, TargetProvince);
                conditions[i].SetRelativeValue(player);
            }

            // For custom-settings province conditions the province is looked up by StringValue.
            // When there are several such conditions, the last one wins.
            if (conditions[i].ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS) {
                if (conditions[i].FieldToCheck == "HaveCoreToProvince" || conditions[i].FieldToCheck == "IsProvinceOwner") {
                    PlayerProvince zProvince = GlobalManager.Instance.Countries.GetPlayerProvinceById(conditions[i].StringValue);
                    ProvinceSelectedInConditions = zProvince;
                }
            }            
        }
    }

    /// <summary>
    /// Check if Task met condition for displaying.
    /// </summary>
    /// <param name="player"> Local player</param>
    /// <returns> True if Task may be shown, False otherwise. </returns>
    public bool CheckTriggerConditions(GlobalPlayer player) {

        // A task that asks for a target player stays hidden until one exists. If it also asks for
        // a province, it stays hidden until that province exists too. Tasks without player
        // selection skip both checks, even when a province selection is set.
        if(TargetPlayerSelection != PlayerTargetType.DO_NOT_SELECT) {
            if (TargetPlayer == null) {
                return false;
            }

            if (TargetProvinceSelection != ProvinceTargetType.DO_NOT_SELECT && TargetProvince == null) {
                return false;
            }
        }        

        return CheckCondition(player, triggerConditions);
    }

    /// <summary>
    /// Select player for whom Task might be complete. This player might be executor of it (ie. conquest province).
    /// Task receiver is not teritoral for that Task.
    /// </summary>
    /// <param name="taskReceiver"></param>
    /// <param name="playerId"></param>
    public void SelectTargetPlayer(GlobalPlayer taskReceiver, string playerId) {

        // Stays null for DO_NOT_SELECT and for a specific player that is not found, so both
        // targets are cleared below.
        List<GlobalPlayer> zPotentionalTargetPlayerList = null;

        switch (TargetPlayerSelection) {
            case PlayerTargetType.DO_NOT_SELECT:
                TargetPlayer = null;
                break;
            case PlayerTargetType.RANDOM_NEIGHBOUR:
                zPotentionalTargetPlayerList = GetNeighboursList(taskReceiver);
                break;
            case PlayerTargetType.RANDOM_PLAYER:
                zPotentionalTargetPlayerList = GlobalManager.Instance.Countries.Gplayers;
                break;
            // A specific player that is found returns at once and leaves TargetProvince unchanged.
            // Only the random modes draw a province.
            case PlayerTargetType.SPECIFIC_PLAYER:
                GlobalPlayer zTargetPlayer = GlobalManager.Instance.Countries.GetPlayerFromCountryId(playerId);
                if (zTargetPlayer != null) {
                    TargetPlayer = zTargetPlayer;
                    return;
                }
                break;
            default:
                break;
        }

        if (zPotentionalTargetPlayerList != null) {
            TargetPlayer = GetRandomPlayer(zPotentionalTargetPlayerList, taskReceiver);
            // The province is drawn after the player because GetRandomProvince reads TargetPlayer.
            TargetProvince = GetRandomProvince(taskReceiver);
        }
        else {
            TargetPlayer = null;
            TargetProvince = null;
        }
    }

    /// <summary>
    /// Check if Task was complete. This is condition, which player from ID was stored in this Task (TargetPlayer). 
    /// This is not condition for trigger display Task in other player GUI.
    /// </summary>
    /// <param name="player"> Local player</param>
    /// <returns> True if Task is complete, False otherwise. </returns>
    public bool CheckConditions(GlobalPlayer player) {
        // Also rebuilds ConditionValuesList2 from the completion conditions.
        return CheckCondition(player, conditions);
    }

    /// <summary>
    /// Search in current task condition list to find one with the targeted field and mapping
    /// </summary>
    /// <param name="mapping"></param>
    /// <param name="targetField"></param>
    /// <returns></returns>
    public PropertyTaskCondition GetCondition(ParameterProvider.ParameterMappingType mapping, string targetField) {
        // Returns the first completion condition that matches both mapping and field, or null.
        // Trigger conditions are not searched.
        for (int i = 0; i < conditions.Count; i++) {
            PropertyTaskCondition zCondition = conditions[i];
            if (zCondition.ParameterMapping == mapping && zCondition.FieldToCheck == targetField) {
                return zCondition;
            }
        }
        return null;
    }

    /// <summary>
    /// Evaluates the list from left to right with no precedence. Each result after the first joins
    /// the running total through the conjunction stored on the condition before it. Example with A
    /// true (AND), B false (OR), C true: false OR A is true, then true AND B is false, then false
    /// OR C is true. An empty list returns false. A condition that throws is logged, counts as
    /// false, and still adds its values.
    /// </summary>
    private bool CheckCondition(GlobalPlayer player, List<PropertyTaskCondition> conditionsList) {
        bool zConditionsResult = false;

        //Clear list before new checks
        ConditionValuesList2.Clear();

        // The two target entries are added before any condition so they always come first, with
        // empty ids when there is no target.
        string zTargetCountry = (TargetPlayer == null) ? string.Empty : TargetPlayer.Country.id;
        string zTargetProvince = (TargetProvince == null) ? string.Empty : TargetProvince.Prov.id;

        ConditionValuesList2.Add(new ConditionValues(ConditionValueType.country, 0, zTargetCountry));
        ConditionValuesList2.Add(new ConditionValues(ConditionValueType.province, 0, zTargetProvince));

        PropertyTaskCondition zCondition;
        // A single condition gives its own result directly, which is the same outcome the loop
        // would give.
        if (conditionsList.Count == 1) {
            zCondition = conditionsList[0];

            try {
                zConditionsResult = zCondition.CheckCondition(player, TargetPlayer, TargetProvince);
            }
            catch (Exception e) {
                Debug.LogErrorFormat("Exception in task {0} during checking condition: {1}, {2}. Exception message: {3}", uniqueId, zCondition.ParameterMapping, zCondition.FieldToCheck, e.Message);
            }

            AddConditionValueToList(zCondition);
        }
        else {

            for (int i = 0; i < conditionsList.Count; i++) {

                zCondition = conditionsList[i];

                // The first condition is combined with OR against false, so it sets the starting
                // result.
                PropertyCondition.Conjunction zCurrentConjuction = PropertyCondition.Conjunction.OR;
                bool zCurrentConditionResult = false;

                if (i > 0) {
                    // The conjunction belongs to the previous condition: it links that condition
                    // to this one.
                    zCurrentConjuction = conditionsList[i - 1].ConditionConjunction;
                }

                try {
                    zCurrentConditionResult = zCondition.CheckCondition(player, TargetPlayer, TargetProvince);
                }
                catch (Exception e) {
                    Debug.LogErrorFormat("Exception in task {0} during checking condition: {1}, {2}. Exception message: {3}", uniqueId, zCondition.ParameterMapping, zCondition.FieldToCheck, e.Message);
                }

                AddConditionValueToList(zCondition);

                if (zCurrentConjuction == PropertyCondition.Conjunction.OR) {
                    zConditionsResult = zConditionsResult || zCurrentConditionResult;
                }
                else if (zCurrentConjuction == PropertyCondition.Conjunction.AND) {
                    zConditionsResult = zConditionsResult && zCurrentConditionResult;
                }
            }
        }

        return zConditionsResult;
    }

    /// <summary>
    /// Records how one condition's compared value is displayed. Non-relative conditions go by the
    /// value's type: numbers through HandleFloatValues, booleans through HandleBoolValues and
    /// strings as a stringValue entry. Relative conditions record RelativeCompareValue as a number.
    /// </summary>
    private void AddConditionValueToList(PropertyTaskCondition condition) {
        // A unit-count condition on army power is added here with its FloatValue, whatever the
        // branch below does. That branch may add more entries for the same condition.
        if (condition.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_ARMY_POWER && condition.FieldToCheck == "GetUnitsNumber") {
            HandleFloatValues(condition, condition.FloatValue);
        }

        if (condition.TakeRelativeValue == false) {
            switch (condition.ValueTypeCode) {
                case TypeCode.Single:
                    HandleFloatValues(condition, condition.FloatValue);
                    break;
                case TypeCode.Boolean:
                    HandleBoolValues(condition);
                    break;
                case TypeCode.String:
                    ConditionValuesList2.Add(new ConditionValues(ConditionValueType.stringValue, condition.RelativeCompareValue, null));
                    break;
                default:
                    break;
            }
        }
        else {
            HandleFloatValues(condition, condition.RelativeCompareValue);
        }
    }

    /// <summary>
    /// Chooses a display type from the mapping and field and adds at most one entry. Army power
    /// fields other than the two named below add nothing, and other unmatched cases fall back to a
    /// whole-number float. Example: unemployment 0.08 shows as "8" and GDP growth 0.0345 as "3.45".
    /// </summary>
    private void HandleFloatValues(PropertyTaskCondition condition, float valueToCheck) {
        ParameterProvider.ParameterMappingType zMapping = condition.ParameterMapping;

        if (zMapping == ParameterProvider.ParameterMappingType.PLAYER_ARMY_POWER) {
            if (condition.FieldToCheck == "ArmySizePerArmyLimit") {
                ConditionValuesList2.Add(new ConditionValues(ConditionValueType.percentFull, valueToCheck, null));
            }
            else if (condition.FieldToCheck == "GetUnitsNumber") {
                // The unit count is rounded up, and the unit id is kept in idValue.
                ConditionValuesList2.Add(new ConditionValues(ConditionValueType.intValue, valueToCheck, condition.StringValue));
            }
        }
        else if (zMapping == ParameterProvider.ParameterMappingType.PLAYER_RELATION && condition.FieldToCheck == "RelationsWithCountry") {
            // The relation value is stored with the country id, but the country type displays only
            // the country's name.
            ConditionValuesList2.Add(new ConditionValues(ConditionValueType.country, valueToCheck, condition.StringValue));
        }
        else if (zMapping == ParameterProvider.ParameterMappingType.PLAYER_UNEMPLOYMENT || zMapping == ParameterProvider.ParameterMappingType.PLAYER_UNHAPPY) {
            ConditionValuesList2.Add(new ConditionValues(ConditionValueType.percentFull, valueToCheck, null));
        }
        else if (zMapping == ParameterProvider.ParameterMappingType.PLAYER_GDP && condition.FieldToCheck == "TotalGdpGrow") {
            ConditionValuesList2.Add(new ConditionValues(ConditionValueType.percentTwoDigts, valueToCheck, null));
        }
        else if (zMapping == ParameterProvider.ParameterMappingType.PLAYER_POPULATION && condition.FieldToCheck == "ParameterValue") {
            ConditionValuesList2.Add(new ConditionValues(ConditionValueType.intValue, valueToCheck, null));
        }
        else {
            ConditionValuesList2.Add(new ConditionValues(ConditionValueType.floatValueFull, valueToCheck, null));
        }
    }

    /// <summary>
    /// Custom-settings checks on projects, provinces and players record the id so it is shown as a
    /// name. Other custom-settings fields add nothing, and any other mapping records the bool as
    /// "True" or "False".
    /// </summary>
    private void HandleBoolValues(PropertyTaskCondition condition) {
        string zField = condition.FieldToCheck;

        if (condition.ParameterMapping == ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS) {
            if (zField == "HaveActiveProject") {
                ConditionValuesList2.Add(new ConditionValues(ConditionValueType.project, 0, condition.StringValue));
            }
            else if (zField == "IsProvinceOwner") {
                ConditionValuesList2.Add(new ConditionValues(ConditionValueType.province, 0, condition.StringValue));
            }
            else if (zField == "IsPlayerInGame") {
                ConditionValuesList2.Add(new ConditionValues(ConditionValueType.country, 0, condition.StringValue));
            }
        }
        else {
            ConditionValuesList2.Add(new ConditionValues(ConditionValueType.stringValue, 0, condition.BoolValue.ToString()));
        }
    }

    private List<GlobalPlayer> GetNeighboursList(GlobalPlayer taskReceiver) {

        return taskReceiver.NeighboursList;
    }

    /// <summary>
    /// Returns null when the list is empty, or when 500 draws all hit the
    /// receiver.
    /// </summary>
    private GlobalPlayer GetRandomPlayer(List<GlobalPlayer> playersList, GlobalPlayer taskReceiver) {
        GlobalPlayer zTargetPlayer = null;

        int zCountryCount = playersList.Count;

        int i = 0;
        // The loop draws again while the pick is the receiver. The limit stops it when the list
        // holds only the receiver.
        int zSafetyLimit = 500;
        while (i < zSafetyLimit && (zTargetPlayer == null && zCountryCount > 0)) {
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to count-1.
            int zChosenIndex = UnityEngine.Random.Range(0, zCountryCount);
            zTargetPlayer = playersList[zChosenIndex];
            zTargetPlayer = (zTargetPlayer != taskReceiver) ? zTargetPlayer : null;
            i++;
        }

        return zTargetPlayer;
    }

    /// <summary>
    /// Needs TargetPlayer to be set first. Returns null when there is no target player, for
    /// DO_NOT_SELECT, or when the candidate list is empty.
    /// </summary>
    private PlayerProvince GetRandomProvince(GlobalPlayer taskReceiver) {

        PlayerProvince targetProvince = null;

        if (TargetPlayer != null) {
            List<PlayerProvince> zPotencialTargetProvinces = null;

            switch (TargetProvinceSelection) {
                case ProvinceTargetType.RANDOM_PROVINCE:
                    zPotencialTargetProvinces = TargetPlayer.Provinces;
                    break;
                case ProvinceTargetType.RANDOM_ADJACENT_PROVINCE:
                    // The candidates are whatever taskReceiver.GetProvincesAdjacentTo returns for
                    // the target player.
                    zPotencialTargetProvinces = taskReceiver.GetProvincesAdjacentTo(TargetPlayer);
                    break;
                default:
                    break;
            }

            if (zPotencialTargetProvinces != null && zPotencialTargetProvinces.Count > 0) {
                int chosenIndex = UnityEngine.Random.Range(0, zPotencialTargetProvinces.Count);
                targetProvince = zPotencialTargetProvinces[chosenIndex];
                // A drawn capital is thrown away, not redrawn, when capitals are excluded. The
                // result can therefore be null even though other provinces exist.
                if (targetProvince.IsCapitalProvince && ExcludeCapitalProvinceSelection) {
                    targetProvince = null;
                }
            }
        }

        return targetProvince;
    }

    /// <summary>
    /// Only tests the format. The formatted string is discarded.
    /// </summary>
    private void CheckTexts(string textToTest, List<string> inputList) {
        try {
            string zMakeStringTest = string.Format(textToTest, inputList.ToArray());
        }
        catch (Exception) {
            Debug.LogWarningFormat("Task [{0}] Wrong text format in [{1}]", uniqueId, textToTest);

        }
    }

    /// <summary>
    /// Validates ids only in designer-set values. Each mapping handler logs a warning for an id it
    /// cannot resolve and does not throw.
    /// </summary>
    private void CheckConditionsList(List<PropertyTaskCondition> conditionsList) {
        GlobalManager globalManager = GlobalManager.Instance;

        for (int i = 0; i < conditionsList.Count; i++) {

            // do not check relative conditions value
            if (conditionsList[i].TargetValue != PropertyTaskCondition.TargetValueType.FROM_EDITOR) {
                continue;
            }

            string zField = conditionsList[i].FieldToCheck;
            string zStringValue = conditionsList[i].StringValue;

            switch (conditionsList[i].ParameterMapping) {
                //string values check
                case ParameterProvider.ParameterMappingType.PLAYER_CUSTOM_SETTINGS:
                    HandlePlayerCustomSettingsCheck(zField, zStringValue);
                    break;

                case ParameterProvider.ParameterMappingType.PLAYER_ECONOMY_CONTROL:
                    HandlePlayerEconomyControlCheck(zField, zStringValue);
                    break;

                case ParameterProvider.ParameterMappingType.PLAYER_ARMY_POWER:
                    HandlePlayerArmyPowerCheck(zField, zStringValue);
                    break;

                case ParameterProvider.ParameterMappingType.PLAYER_RELATION:
                    HandlePlayerRelationCheck(zField, zStringValue);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Each of these relation fields holds a country id in StringValue.
    /// </summary>
    private void HandlePlayerRelationCheck(string fieldToCheck, string stringValue) {
        if (fieldToCheck == "RelationsWithCountry" ||
            fieldToCheck == "HaveEmbargoWithCountry" ||
            fieldToCheck == "IsPlayerInOurBlock") {
            HandleCountryCheck(stringValue);
        }
    }

    /// <summary>
    /// The unit id is checked against the world data.
    /// </summary>
    private void HandlePlayerArmyPowerCheck(string fieldToCheck, string stringValue) {
        if (fieldToCheck == "GetUnitsNumber") {
            string unitId = stringValue;
            MilitaryUnit unit = GlobalManager.Instance.WorldData.GetUnit(unitId);
            if (unit == null) {
                Debug.LogWarningFormat("Task [{0}] condition: Military unit with id [{1}] not found ", uniqueId, stringValue);
            }
        }
    }

    /// <summary>
    /// The industry profile id is searched for among the economy's industry levels.
    /// </summary>
    private void HandlePlayerEconomyControlCheck(string fieldToCheck, string stringValue) {
        if (fieldToCheck == "IndustryProfileId") {
            string industryProfileId = stringValue;
            IndustryLevel zIndustry = GlobalManager.Instance.economy.industryLeveles.Find(currentIndustry => currentIndustry.id == industryProfileId);
            if (zIndustry == null) {
                Debug.LogWarningFormat("Task [{0}] condition: Industry level with id [{1}] not found ", uniqueId, stringValue);
            }
        }
    }

    /// <summary>
    /// Sends each custom-settings field to the lookup that matches the kind of id it holds. Fields
    /// not listed here are not checked.
    /// </summary>
    private void HandlePlayerCustomSettingsCheck(string fieldToCheck, string stringValue) {
        if (fieldToCheck == "HaveActiveProject") {
            HandleProjectCheck(stringValue);
        }
        else if (fieldToCheck == "CountryId" || fieldToCheck == "IsPlayerInGame") {
            HandleCountryCheck(stringValue);
        }
        else if (fieldToCheck == "HaveCoreToProvince" || fieldToCheck == "IsProvinceOwner") {
            HandleProvinceCheck(stringValue);
        }
        else if (fieldToCheck == "WasTaskCompleted") {
            HandleTaskCheck(stringValue);
        }
        else if (fieldToCheck == "CurrentDate") {
            // PlayerCustomSettings.CheckIfDateFormatCorrect decides whether the date string is
            // valid.
            if (PlayerCustomSettings.CheckIfDateFormatCorrect(stringValue) == false) {
                Debug.LogWarningFormat("Task [{0}] condition: wrong date format [{1}]", uniqueId, stringValue);
            }
        }
    }

    private void HandleProjectCheck(string projectId) {
        Project project = GlobalManager.Instance.programs.GetProjectFromName(projectId);
        if (project == null) {
            Debug.LogWarningFormat("Task [{0}] condition: Project with id [{1}] not found ", uniqueId, projectId);
        }
    }

    private void HandleProvinceCheck(string provinceId) {
        Province targetProvince = GlobalManager.Instance.WorldData.GetProvince(provinceId);
        if (targetProvince == null) {
            Debug.LogWarningFormat("Task [{0}] condition: Province with id [{1}] not found ", uniqueId, provinceId);
        }
    }

    private void HandleCountryCheck(string countryId) {
        GlobalPlayer existingPlayer = GlobalManager.Instance.Countries.GetPlayerFromCountryId(countryId);
        if (existingPlayer == null) {
            Debug.LogWarningFormat("Task [{0}] condition: Country with id [{1}] not found ", uniqueId, countryId);
        }
    }

    private void HandleTaskCheck(string taskId) {
        // Searches the global task list, so any task referenced by WasTaskCompleted must be there
        // before validation.
        Task existingTask = GlobalManager.Instance.tasks.taskList.Find(currentTask => currentTask.uniqueId == taskId);
        if (existingTask == null) {
            Debug.LogWarningFormat("Task [{0}] condition: Task with id [{1}] not found ", uniqueId, taskId);
        }
    }

    /// <summary>
    /// Clears destination and rebuilds it from copies, so no RequireToDisplay object is shared with
    /// source.
    /// </summary>
    private void DuplicateTools(List<RequireToDisplay> source, List<RequireToDisplay> destination) {
        destination.Clear();
        for (int i = 0; i < source.Count; i++) {
            destination.Add(new RequireToDisplay(source[i]));
        }
    }

    /// <summary>
    /// Clears destination and rebuilds it from copies, so each task holds its own condition objects
    /// and relative values.
    /// </summary>
    private void DuplicateConditions(List<PropertyTaskCondition> source, List<PropertyTaskCondition> destination) {
        destination.Clear();
        for (int i = 0; i < source.Count; i++) {
            destination.Add(new PropertyTaskCondition(source[i]));
        }
    }

    public void CheckIsSetupCorrectly() {
        // Each condition checks itself against the local player. The label passed in tells
        // completion conditions apart from trigger conditions.
        GlobalPlayer checkingPlayer = GlobalManager.Instance.Player;

        for (int i = 0; i < conditions.Count; i++) {
            conditions[i].CheckIsSetupCorrectly(checkingPlayer, "TaskCondition", uniqueId);
        }

        for (int i = 0; i < triggerConditions.Count; i++) {
            triggerConditions[i].CheckIsSetupCorrectly(checkingPlayer, "TaskTriggerCondition", uniqueId);
        }
    }

    /// <summary>
    /// Copies the saved runtime state from a loaded task onto this configured one. Targets are
    /// resolved again from the saved ids, and the condition values are rebuilt so their display
    /// text uses current data.
    /// </summary>
    public void LoadValues(Task source) {
        CountriesProvider countries = GlobalManager.Instance.Countries;

        uniqueId = source.uniqueId;
        targetPlayerId = source.targetPlayerId;
        targetProvinceId = source.targetProvinceId;
        TaskAlreadyCompleted = source.TaskAlreadyCompleted;
        DayWhenBeAviable = source.DayWhenBeAviable;
        IsActive = source.IsActive;

        //Set GlobalPlayer and PlayerProvince target (based on saved id)
        TargetPlayer = countries.GetPlayerFromId(targetPlayerId);
        TargetProvince = countries.GetPlayerProvinceById(targetProvinceId);

        // Setup condition Values
        ConditionValuesList2.Clear();
        // Each entry goes back through the constructor, so names and localized texts are computed
        // again instead of reused.
        for (int i = 0; i < source.ConditionValuesList2.Count; i++) {
            ConditionValuesList2.Add(new ConditionValues(source.ConditionValuesList2[i].type, source.ConditionValuesList2[i].floatValue, source.ConditionValuesList2[i].idValue));
        }

        // Relative values are copied by position, so the saved condition lists and the configured
        // ones must keep the same order.
        CopyConditions(triggerConditions, source.triggerConditions);
        CopyConditions(conditions, source.conditions);

    }

    /// <summary>
    /// Copies only up to the shorter list. Extra destination conditions keep their values and extra
    /// source entries are ignored.
    /// </summary>
    private void CopyConditions(List<PropertyTaskCondition> destany, List<PropertyTaskCondition> source) {
        for (int i = 0; i < destany.Count; i++) {
            if (i < source.Count) {
                destany[i].RelativeCompareValue = source[i].RelativeCompareValue;
            }
        }
    }

    /// <summary>
    /// Key templates for SerializationInfo: {0} is the tag, {1} the task index and {2} a list
    /// position. For example tag "T" and index 3 give "ID_T_3", and the first completion value key
    /// is "COMPLETE_CONDITION_RELATIVE_T_3_0".
    /// </summary>
    private const string ID = "ID_{0}_{1}";
    private const string TARGET_PLAYER_ID = "TARGET_PLAYER_ID_{0}_{1}";
    private const string TARGET_PROVINCE_ID = "TARGET_PROVINCE_ID_{0}_{1}";
    private const string ALREADY_COMPLETE = "ALREADY_COMPLETE_{0}_{1}";
    private const string DAY_WHEN_BE_ACTIVE = "DAY_WHEN_BE_ACTIVE_{0}_{1}";
    private const string IS_ACTIVE = "IS_ACTIVE_{0}_{1}";
    private const string CONDITION_NR = "CONDITION_NR_{0}_{1}";
    private const string CONDITION_TYPE = "CONDITION_{0}_{1}_{2}";
    private const string CONDITION_FLOAT = "CONDITION_FLOAT_{0}_{1}_{2}";
    private const string CONDITION_ID = "CONDITION_ID_{0}_{1}_{2}";
    private const string TRIGGER_CONDITION_NR = "TRIGGER_CONDITION_NR_{0}_{1}";
    private const string TRIGGER_CONDITION_RELATIVE = "TRIGGER_CONDITION_RELATIVE_{0}_{1}_{2}";
    private const string COMPLETE_CONDITION_NR = "COMPLETE_CONDITION_NR_{0}_{1}";
    private const string COMPLETE_CONDITION_RELATIVE = "COMPLETE_CONDITION_RELATIVE_{0}_{1}_{2}";

    /// <summary>
    /// Reads the keys that SerializeMe wrote for the same tag and index. Conditions are rebuilt as
    /// new PropertyTaskCondition objects that hold only RelativeCompareValue. They and the
    /// condition values are appended to whatever the lists already contain.
    /// </summary>
    public virtual void DeserializeMe(string tag, int index, SerializationInfo info) {
        string zIndex = index.ToString();

        uniqueId = info.GetString(string.Format(ID, tag, zIndex));
        targetPlayerId = info.GetInt32(string.Format(TARGET_PLAYER_ID, tag, zIndex));
        targetProvinceId = info.GetString(string.Format(TARGET_PROVINCE_ID, tag, zIndex));
        TaskAlreadyCompleted = info.GetBoolean(string.Format(ALREADY_COMPLETE, tag, zIndex));
        DayWhenBeAviable = info.GetInt32(string.Format(DAY_WHEN_BE_ACTIVE, tag, zIndex));
        IsActive = info.GetBoolean(string.Format(IS_ACTIVE, tag, zIndex));

        // Each count is read before its entries so the loop knows how many indexed keys to fetch.
        int zConditonValueList2Size = info.GetInt32(string.Format(CONDITION_NR, tag, zIndex));
        for (int i = 0; i < zConditonValueList2Size; i++) {
            ConditionValueType zConditionValueTYpe = (ConditionValueType)info.GetInt32(string.Format(CONDITION_TYPE, tag, zIndex, i.ToString()));
            float zFloatValue = info.GetSingle(string.Format(CONDITION_FLOAT, tag, zIndex, i.ToString()));
            string zIdValue = info.GetString(string.Format(CONDITION_ID, tag, zIndex, i.ToString()));

            // The constructor recomputes the display text from the saved type, number and id.
            ConditionValuesList2.Add(new ConditionValues(zConditionValueTYpe, zFloatValue, zIdValue));
        }

        int zTriggerNr = info.GetInt32(string.Format(TRIGGER_CONDITION_NR, tag, zIndex));
        for (int i = 0; i < zTriggerNr; i++) {
            float zRelaValue = info.GetSingle(string.Format(TRIGGER_CONDITION_RELATIVE, tag, zIndex, i.ToString()));

            PropertyTaskCondition zConditon = new PropertyTaskCondition();
            zConditon.RelativeCompareValue = zRelaValue;

            triggerConditions.Add(zConditon);
        }

        int zCompleteConditionNr = info.GetInt32(string.Format(COMPLETE_CONDITION_NR, tag, zIndex));
        for (int i = 0; i < zCompleteConditionNr; i++) {
            float zRelaValue = info.GetSingle(string.Format(COMPLETE_CONDITION_RELATIVE, tag, zIndex, i.ToString()));

            PropertyTaskCondition zConditon = new PropertyTaskCondition();
            zConditon.RelativeCompareValue = zRelaValue;

            conditions.Add(zConditon);
        }
    }

    /// <summary>
    /// Writes only the runtime state, under keys built from tag and index. Designer settings are
    /// not saved. The cached ids are refreshed from the current targets first, with -1 and an empty
    /// string marking no target.
    /// </summary>
    public virtual void SerializeMe(string tag, int index, SerializationInfo info) {
        string zIndex = index.ToString();

        info.AddValue(string.Format(ID, tag, zIndex), uniqueId);

        if (TargetPlayer != null) {
            targetPlayerId = TargetPlayer.ID;
        }
        else {
            targetPlayerId = -1;
        }
        info.AddValue(string.Format(TARGET_PLAYER_ID, tag, zIndex), targetPlayerId);

        if (TargetProvince != null) {
            targetProvinceId = TargetProvince.Prov.id;
        }
        else {
            targetProvinceId = string.Empty;
        }
        info.AddValue(string.Format(TARGET_PROVINCE_ID, tag, zIndex), targetProvinceId);

        info.AddValue(string.Format(ALREADY_COMPLETE, tag, zIndex), TaskAlreadyCompleted);

        info.AddValue(string.Format(DAY_WHEN_BE_ACTIVE, tag, zIndex), DayWhenBeAviable);
        info.AddValue(string.Format(IS_ACTIVE, tag, zIndex), IsActive);

        int zConditiValueList2Size = ConditionValuesList2.Count;
        // The count is written before the entries so that DeserializeMe knows how many keyed items
        // to read.
        info.AddValue(string.Format(CONDITION_NR, tag, zIndex), zConditiValueList2Size);
        for (int i = 0; i < zConditiValueList2Size; i++) {
            info.AddValue(string.Format(CONDITION_TYPE, tag, zIndex, i.ToString()), (int)ConditionValuesList2[i].type);
            info.AddValue(string.Format(CONDITION_FLOAT, tag, zIndex, i.ToString()), ConditionValuesList2[i].floatValue);
            info.AddValue(string.Format(CONDITION_ID, tag, zIndex, i.ToString()), ConditionValuesList2[i].idValue);
        }

        // Only RelativeCompareValue is saved for each condition, in list order. Loading matches
        // the values back by position.
        info.AddValue(string.Format(TRIGGER_CONDITION_NR, tag, zIndex), triggerConditions.Count);
        for (int i = 0; i < triggerConditions.Count; i++) {
            info.AddValue(string.Format(TRIGGER_CONDITION_RELATIVE, tag, zIndex, i.ToString()), triggerConditions[i].RelativeCompareValue);
        }

        info.AddValue(string.Format(COMPLETE_CONDITION_NR, tag, zIndex), conditions.Count);
        for (int i = 0; i < conditions.Count; i++) {
            info.AddValue(string.Format(COMPLETE_CONDITION_RELATIVE, tag, zIndex, i.ToString()), conditions[i].RelativeCompareValue);
        }
    }

    /// <summary>
    /// Reads the binary layout that SaveObject writes, with the same fields in the same order and
    /// types, so a change to one must be made in the other. Conditions are appended as new objects
    /// that hold only the saved relative values.
    /// </summary>
    public virtual void LoadObject(BinaryReader reader) {
        uniqueId = reader.ReadString();
        targetPlayerId = reader.ReadInt32();
        targetProvinceId = reader.ReadString();
        TaskAlreadyCompleted = reader.ReadBoolean();

        DayWhenBeAviable = reader.ReadInt32();
        IsActive = reader.ReadBoolean();

        // Every list is preceded by its count.
        int zConditonValueList2Size = reader.ReadInt32();
        for (int i = 0; i < zConditonValueList2Size; i++) {
            ConditionValueType zConditionValueTYpe = (ConditionValueType)reader.ReadInt32();
            float zFloatValue = reader.ReadSingle();
            string zIdValue = reader.ReadString();

            ConditionValuesList2.Add(new ConditionValues(zConditionValueTYpe, zFloatValue, zIdValue));
        }

        int zTriggerNr = reader.ReadInt32();
        for (int i = 0; i < zTriggerNr; i++) {
            float zRelaValue = reader.ReadSingle();

            PropertyTaskCondition zConditon = new PropertyTaskCondition();
            zConditon.RelativeCompareValue = zRelaValue;

            triggerConditions.Add(zConditon);
        }

        int zCompleteConditionNr = reader.ReadInt32();
        for (int i = 0; i < zCompleteConditionNr; i++) {
            float zRelaValue = reader.ReadSingle();

            PropertyTaskCondition zConditon = new PropertyTaskCondition();
            zConditon.RelativeCompareValue = zRelaValue;

            conditions.Add(zConditon);
        }
    }

    /// <summary>
    /// Binary counterpart of SerializeMe with the same fields in the same order.
    /// BinaryWriter.Write(string) throws on null, so uniqueId must be set before saving.
    /// </summary>
    public virtual void SaveObject(BinaryWriter writer) {
        writer.Write(uniqueId);

        if (TargetPlayer != null) {
            targetPlayerId = TargetPlayer.ID;
        }
        else {
            targetPlayerId = -1;
        }
        writer.Write(targetPlayerId);

        if (TargetProvince != null) {
            targetProvinceId = TargetProvince.Prov.id;
        }
        else {
            targetProvinceId = string.Empty;
        }
        writer.Write(targetProvinceId);

        writer.Write(TaskAlreadyCompleted);

        writer.Write(DayWhenBeAviable);
        writer.Write(IsActive);

        int zConditiValueList2Size = ConditionValuesList2.Count;
        writer.Write(zConditiValueList2Size);

        for (int i = 0; i < zConditiValueList2Size; i++) {
            // The enum is written as an int, which matches the cast in LoadObject.
            writer.Write((int)ConditionValuesList2[i].type);
            writer.Write(ConditionValuesList2[i].floatValue);
            writer.Write(ConditionValuesList2[i].idValue);
        }

        writer.Write(triggerConditions.Count);
        for (int i = 0; i < triggerConditions.Count; i++) {
            writer.Write(triggerConditions[i].RelativeCompareValue);
        }

        writer.Write(conditions.Count);
        for (int i = 0; i < conditions.Count; i++) {
            writer.Write(conditions[i].RelativeCompareValue);
        }
    }
}
