/*
 * Registers world events from this manager, from additional managers, from map deals and from
 * election sets. It then, once per timer tick, decides which events fire, queues them for display
 * and runs the option the player picked over its set days. StartNew fills three checking lists
 * (normal, random, scenario) and the id dictionary, then registers with the game timer, which
 * drives Tick. An event that fires is copied with GetCopy before it goes into the show queue, so
 * the registered definition keeps its own state. ShowEventWindow opens the window or picks option
 * 0 on its own, and SelectEventOption turns a choice into a scheduled EventToInplement. Saving
 * goes through EventManagerSaveState, and LoadValues rebuilds the lists and re-activates options
 * that were already running.
 */
using UnityEngine;

using System.Collections.Generic;

using System.Collections;

using System.Linq;



using System;

using System.Text;

using System.IO;

using System.Runtime.Serialization;



using ProjectUV.Effect;

using DLC;

using DLC.NGO;

public class EventManager : MonoBehaviour, ITick, iSaver
{

    /// <summary>
    /// Id-keyed registry read by GetEventById. Entries are added only through AddEventToGlobalList,
    /// which refuses an id that is already present, so the first event registered under an id
    /// stays.
    /// </summary>
    private Dictionary<string, WorldEvent> allEvents = new Dictionary<string, WorldEvent>();

    /// <summary>
    /// Events ready to show now, in FIFO order. CheckEventToShow takes at most one per call, so
    /// several events firing in the same tick are shown on following ticks.
    /// </summary>
    private Queue<EventToShow> eventsToShow = new Queue<EventToShow>();



    /// <summary>
    /// Flat record of one neutralization modifier as stored in a save. mappingType, field, ownerId
    /// and otherId together identify which live modifier gets currentValue back in
    /// CopyNeutralization.
    /// </summary>
    public struct NeutralizationData
    {

        public float currentValue;

        public ParameterProvider.ParameterMappingType mappingType;

        public string field;

        public int ownerId;

        /// <summary>
        /// -1 when the saved modifier had no other player, as written by SerializeMe and
        /// SaveObject.
        /// </summary>
        public int otherId;

    }



    /// <summary>
    /// One chosen event option spread over time. Tick activates it on dayWhenBeExecuted, calls
    /// NeutralizeOption on every tick in between, and deactivates and removes it on dayWhenBeEnded.
    /// It carries two save formats: keyed SerializationInfo values and a positional BinaryWriter
    /// layout.
    /// </summary>
    [System.Serializable]

    public class EventToInplement
    {

        public WorldEvent wEvent;

        public int optionId;

        /// <summary>
        /// Compared for equality with the timer's current time in Tick, and set by
        /// SelectEventOption to at least one day after the choice.
        /// </summary>
        public int dayWhenBeExecuted;

        /// <summary>
        /// Set by SelectEventOption to at least one day after dayWhenBeExecuted, and passed to
        /// ActivateOption when a save is reloaded.
        /// </summary>
        public int dayWhenBeEnded;

        /// <summary>
        /// False while Tick waits for the start day; true once the option has run and Tick waits
        /// for the end day.
        /// </summary>
        public bool wasActivated;





        #region Save/Load Implementation strings
        /// <summary>
        /// In these keys, {0} is the index of the entry, so many entries can share one
        /// SerializationInfo, and {1} is the position inside that entry's target or neutralization
        /// list. For example, entry 2, target 0 uses "IMPL_TARGET_PLAYER_2_0".
        /// </summary>
        const string IMPL_EVENT_ID = "IMPL_EVENT_ID_{0}";

        const string IMPL_OPTION_ID = "IMPL_OPTION_ID_{0}";

        const string IMPL_DAY_WHEN_ACTIVE = "IMPL_DAY_WHEN_ACTIVE_{0}";

        const string IMPL_DAY_WHEN_END = "IMPL_DAY_WHEN_END_{0}";

        const string IMPL_WAS_ACTIVATE = "IMPL_WAS_ACTIVATE_{0}";

        const string IMPL_PLAYER_ID = "IMPL_PLAYER_ID_{0}";

        const string IMPL_IS_DOUBLE_TARGET = "IS_DOUBLE_TARGET_{0}";

        const string IMPL_TARGET = "IMPL_TARGET_{0}";

        const string IMPL_SECONDARY_TARGET = "IMPL_SECONDARY_TARGET_{0}";

        const string IMPL_TARGET_NR = "IMPL_TARGET_NR_{0}";

        const string IMPL_IS_TARGETED_PLAYER = "IMPL_IS_TARGETED_PLAYER_{0}_{1}";

        const string IMPL_TARGET_PLAYER = "IMPL_TARGET_PLAYER_{0}_{1}";

        const string IMPL_TARGET_ORGANIZATION = "IMPL_TARGET_ORGANIZATION_{0}_{1}";

        const string IMPL_NEUTRAL_NR = "IMPL_NEUTRAL_NR_{0}";

        const string IMPL_NEUTRAL_CURR = "IMPL_NEUTRAL_CURR_{0}_{1}";

        const string IMPL_NEUTRAL_OWNER = "IMPL_NEUTRAL_OWNER_{0}_{1}";

        const string IMPL_NEUTRAL_OTHER = "IMPL_NEUTRAL_OTHER_{0}_{1}";

        const string IMPL_NEUTRAL_MAPPING = "IMPL_NEUTRAL_MAPPING_{0}_{1}";

        const string IMPL_NEUTRAL_FIELD = "IMPL_NEUTRAL_FIELD_{0}_{1}";

        #endregion

        /// <summary>
        /// Set only by DeserializeMe and LoadObject. Copy turns it into a player through the
        /// country registry. -1 is stored when there was no player.
        /// </summary>
        int playerToUseId; // use only for deserialization
        GlobalPlayer playerToUse;
        public GlobalPlayer PlayerToUse { get => playerToUse; set => playerToUse = value; }


        /// <summary>
        /// Targets the event had when the option was chosen. Tick writes them back onto
        /// wEvent.SelectedTargets before activating or deactivating, because those calls work on
        /// the event object.
        /// </summary>
        List<EffectTarget> selectedTargets;

        /// <summary>
        /// Passed to ActivateOption and NeutralizeOption. Saved as NeutralizationData records, not
        /// as objects.
        /// </summary>
        List<ParameterModifierDynamic> neutralizeModifiers;

        /// <summary>
        /// Filled only by the two loaders; CopyNeutralization reads it to restore modifier values.
        /// </summary>
        List<NeutralizationData> serializedNeutralizationList;



        /// <summary>
        /// Chooses DeactivateDoubleTargetOption in Tick, and decides whether the two target player
        /// ids are written and read.
        /// </summary>
        public bool IsDoubleTargetEvent { get; set; }

        public GlobalPlayer TargetPlayer { get; set; }

        public GlobalPlayer SecondaryTargetPlayer { get; set; }



        public List<EffectTarget> SelectedTargets { get => selectedTargets; set => selectedTargets = value; }



        public List<ParameterModifierDynamic> NeutralizeModifiers { get => neutralizeModifiers; set => neutralizeModifiers = value; }

        public List<NeutralizationData> SerializedNeutralizationList { get => serializedNeutralizationList; set => serializedNeutralizationList = value; }



        /// <summary>
        /// All three lists are created up front, so the loaders can Add to them and Tick can pass
        /// them without null checks.
        /// </summary>
        public EventToInplement()
        {

            selectedTargets = new List<EffectTarget>();

            neutralizeModifiers = new List<ParameterModifierDynamic>();

            serializedNeutralizationList = new List<NeutralizationData>();

        }



        /// <summary>
        /// Builds a live entry from a loaded one in LoadValues. The event is copied with GetCopy,
        /// so the two entries do not share an event object. The player is resolved from the
        /// source's stored id, which only DeserializeMe and LoadObject set. Modifier lists are not
        /// copied here; CopyNeutralization restores their values after activation.
        /// </summary>
        public void Copy(EventToInplement source)
        {

            this.wEvent = source.wEvent != null ? source.wEvent.GetCopy() : null;

            this.optionId = source.optionId;

            this.dayWhenBeExecuted = source.dayWhenBeExecuted;

            this.dayWhenBeEnded = source.dayWhenBeEnded;

            this.wasActivated = source.wasActivated;

            this.IsDoubleTargetEvent = source.IsDoubleTargetEvent;

            this.TargetPlayer = source.TargetPlayer;

            this.SecondaryTargetPlayer = source.SecondaryTargetPlayer;

            GlobalPlayer playerToUse = GlobalManager.Instance.Countries.GetPlayerFromId(source.playerToUseId);

            this.PlayerToUse = playerToUse;

            // A new list is built from the source's targets, so the two entries hold separate
            // lists; the EffectTarget objects themselves are shared.
            SelectedTargets.Clear();

            this.SelectedTargets = new List<EffectTarget>(source.selectedTargets);

        }



        /// <summary>
        /// For each live modifier, looks for saved records with the same mapping type, field, owner
        /// id and other player id, and takes the saved currentValue. If several records match, the
        /// last one wins; a modifier with no match keeps its value. For example, a record (mapping
        /// X, "stability", owner 4, other -1, 0.3) sets 0.3 on the modifier owned by player 4 that
        /// has no other player.
        /// </summary>
        public void CopyNeutralization(EventToInplement source)
        {

            for (int i = 0; i < NeutralizeModifiers.Count; i++)
            {

                ParameterProvider.ParameterMappingType mappingType = NeutralizeModifiers[i].CurrEffect.ParameterMapping;

                string field = NeutralizeModifiers[i].CurrEffect.ParameterToModify;



                for (int j = 0; j < source.SerializedNeutralizationList.Count; j++)
                {

                    if (mappingType == source.SerializedNeutralizationList[j].mappingType)
                    {

                        if (field == source.SerializedNeutralizationList[j].field)
                        {

                            if (NeutralizeModifiers[i].Owner.ID == source.SerializedNeutralizationList[j].ownerId)
                            {

                                // otherId is -1 when the saved modifier had no OtherPlayer, so
                                // this matches only live modifiers whose OtherPlayerId also gives
                                // -1.
                                if (NeutralizeModifiers[i].OtherPlayerId == source.SerializedNeutralizationList[j].otherId)
                                {

                                    NeutralizeModifiers[i].CurrentValue = source.SerializedNeutralizationList[j].currentValue;

                                }

                            }

                        }

                    }

                }

            }

        }




        /// <summary>
        /// Reads entry number index from keys written by SerializeMe. The event is looked up first
        /// in the registry, then compared with the relations manager's critical relations event. If
        /// neither matches, wEvent stays null and LoadValues drops the entry after Copy.
        /// </summary>
        public void DeserializeMe(int index, SerializationInfo info)
        {

            var events = GlobalManager.Instance.events;

            var pc = GlobalManager.Instance.Countries;

            string IND = index.ToString();

            string eventId = info.GetString(string.Format(IMPL_EVENT_ID, IND));

            WorldEvent foundedEvent = events.GetEventById(eventId);

            if (foundedEvent != null)
            {

                this.wEvent = foundedEvent;

            }
            else
            {

                WorldEvent effect = GlobalManager.Instance.relations.CriticalRelationsEvent;

                if (effect != null && effect.id == eventId)
                {

                    this.wEvent = effect;

                }

            }



            this.optionId = info.GetInt32(string.Format(IMPL_OPTION_ID, IND));

            this.dayWhenBeExecuted = info.GetInt32(string.Format(IMPL_DAY_WHEN_ACTIVE, IND));

            this.dayWhenBeEnded = info.GetInt32(string.Format(IMPL_DAY_WHEN_END, IND));

            this.wasActivated = info.GetBoolean(string.Format(IMPL_WAS_ACTIVATE, IND));

            this.playerToUseId = info.GetInt32(string.Format(IMPL_PLAYER_ID, IND));



            // Targets are read in the order SerializeMe wrote them. If the player flag key is
            // missing, GetBoolean throws SerializationException and the target is read as a
            // player. A player or organization that no longer resolves is skipped, so
            // SelectedTargets can end up shorter than targetCount.
            int targetCount = info.GetInt32(string.Format(IMPL_TARGET_NR, IND));

            bool isTargetedPlayer = false;

            for (int i = 0; i < targetCount; i++)
            {

                try
                {

                    isTargetedPlayer = info.GetBoolean(string.Format(IMPL_IS_TARGETED_PLAYER, IND, i));

                }
                catch (SerializationException)
                {

                    isTargetedPlayer = true;

                }

                if (isTargetedPlayer)
                {

                    int playerTargetId = info.GetInt32(string.Format(IMPL_TARGET_PLAYER, IND, i.ToString()));

                    GlobalPlayer targetPlayer = pc.GetPlayerFromId(playerTargetId);

                    if (targetPlayer != null)
                    {

                        SelectedTargets.Add(new EffectTarget(targetPlayer));

                    }

                }
                else
                {

                    string targetOrganization = info.GetString(string.Format(IMPL_TARGET_ORGANIZATION, IND, i.ToString()));

                    var organization = NgoManager.Instance.GetOrganization(targetOrganization);

                    if (organization != null)
                    {

                        SelectedTargets.Add(new EffectTarget(organization));

                    }

                }

            }



            // The two target ids are present only when the flag was written true; -1 stands for a
            // missing player and resolves through GetPlayerFromId.
            this.IsDoubleTargetEvent = info.GetBoolean(string.Format(IMPL_IS_DOUBLE_TARGET, IND));

            if (IsDoubleTargetEvent)
            {

                int targetId = info.GetInt32(string.Format(IMPL_TARGET, IND));

                TargetPlayer = pc.GetPlayerFromId(targetId);

                targetId = info.GetInt32(string.Format(IMPL_SECONDARY_TARGET, IND));

                SecondaryTargetPlayer = pc.GetPlayerFromId(targetId);

            }



            // Records are kept as plain data here, because live modifiers only exist after
            // ActivateOption; LoadValues applies them through CopyNeutralization.
            int count = info.GetInt32(string.Format(IMPL_NEUTRAL_NR, IND));

            for (int i = 0; i < count; i++)
            {

                string text = i.ToString();

                NeutralizationData data = new NeutralizationData();

                data.currentValue = info.GetSingle(string.Format(IMPL_NEUTRAL_CURR, IND, text));

                data.ownerId = info.GetInt32(string.Format(IMPL_NEUTRAL_OWNER, IND, text));

                data.otherId = info.GetInt32(string.Format(IMPL_NEUTRAL_OTHER, IND, text));

                data.field = info.GetString(string.Format(IMPL_NEUTRAL_FIELD, IND, text));

                data.mappingType = (ParameterProvider.ParameterMappingType)info.GetInt32(string.Format(IMPL_NEUTRAL_MAPPING, IND, text));

                SerializedNeutralizationList.Add(data);

            }

        }



        /// <summary>
        /// Writes this entry under keys made from index, and DeserializeMe reads the same keys
        /// back. Players are written as ids, with -1 for null. The target count is always written
        /// (0 when the list is null), while the double-target ids are written only when the flag is
        /// set, matching the reader. wEvent must be set, because its id is read first.
        /// </summary>
        public void SerializeMe(int index, SerializationInfo info)
        {

            string IND = index.ToString();

            info.AddValue(string.Format(IMPL_EVENT_ID, IND), wEvent.id);

            info.AddValue(string.Format(IMPL_OPTION_ID, IND), optionId);

            info.AddValue(string.Format(IMPL_DAY_WHEN_ACTIVE, IND), dayWhenBeExecuted);

            info.AddValue(string.Format(IMPL_DAY_WHEN_END, IND), dayWhenBeEnded);

            info.AddValue(string.Format(IMPL_WAS_ACTIVATE, IND), wasActivated);

            if (PlayerToUse != null)
            {

                info.AddValue(string.Format(IMPL_PLAYER_ID, IND), PlayerToUse.ID);

            }

            else
            {

                info.AddValue(string.Format(IMPL_PLAYER_ID, IND), -1);

            }

            info.AddValue(string.Format(IMPL_IS_DOUBLE_TARGET, IND), IsDoubleTargetEvent);

            if (IsDoubleTargetEvent)
            {

                int targetId = TargetPlayer != null ? TargetPlayer.ID : -1;

                info.AddValue(string.Format(IMPL_TARGET, IND), targetId);

                targetId = SecondaryTargetPlayer != null ? SecondaryTargetPlayer.ID : -1;

                info.AddValue(string.Format(IMPL_SECONDARY_TARGET, IND), targetId);

            }



            if (SelectedTargets != null)
            {

                int count = SelectedTargets.Count;

                info.AddValue(string.Format(IMPL_TARGET_NR, IND), count);

                bool isTargetPlayer = false; ;

                for (int i = 0; i < count; i++)
                {

                    EffectTarget target = SelectedTargets[i];

                    // Each target writes a player flag, then either the player ID or the
                    // organization id under the same index pair, so the reader knows which key to
                    // ask for.
                    isTargetPlayer = target.TargetType == EffectTarget.ETargetType.PLAYER;

                    info.AddValue(string.Format(IMPL_IS_TARGETED_PLAYER, IND, i), isTargetPlayer);

                    if (isTargetPlayer)
                    {

                        info.AddValue(string.Format(IMPL_TARGET_PLAYER, IND, i.ToString()), target.TargetPlayer.ID);

                    }
                    else
                    {

                        info.AddValue(string.Format(IMPL_TARGET_ORGANIZATION, IND, i.ToString()), target.TargetOrganization.organizationId);

                    }

                }

            }

            else
            {

                info.AddValue(string.Format(IMPL_TARGET_NR, IND), 0);

            }



            // Each modifier becomes five values: current value, owner id, other player id (-1 when
            // null), mapping type as an int, and the modified field name.
            int neutralizeCount = NeutralizeModifiers.Count;

            info.AddValue(string.Format(IMPL_NEUTRAL_NR, IND), neutralizeCount);

            for (int i = 0; i < neutralizeCount; i++)
            {

                string text = i.ToString();

                ParameterModifierDynamic data = NeutralizeModifiers[i];

                info.AddValue(string.Format(IMPL_NEUTRAL_CURR, IND, text), data.CurrentValue);

                info.AddValue(string.Format(IMPL_NEUTRAL_OWNER, IND, text), data.Owner.ID);

                if (data.OtherPlayer != null)
                {

                    info.AddValue(string.Format(IMPL_NEUTRAL_OTHER, IND, text), data.OtherPlayer.ID);

                }

                else
                {

                    info.AddValue(string.Format(IMPL_NEUTRAL_OTHER, IND, text), -1);

                }

                info.AddValue(string.Format(IMPL_NEUTRAL_MAPPING, IND, text), (int)data.CurrEffect.ParameterMapping);

                info.AddValue(string.Format(IMPL_NEUTRAL_FIELD, IND, text), data.CurrEffect.ParameterToModify);

            }

        }



        /// <summary>
        /// Positional binary layout that LoadObject reads in exactly this order. The order is:
        /// event id, option, the two days, activated flag, player id, double flag with two optional
        /// ids, target count with a flag and id per target, neutralization count with five fields
        /// per record, and for the "Critical relations event" id an option count and each option.
        /// Adding, removing or reordering a write shifts every later read.
        /// </summary>
        public void SaveObject(BinaryWriter writer)
        {

            writer.Write(wEvent.id);

            writer.Write(optionId);

            writer.Write(dayWhenBeExecuted);

            writer.Write(dayWhenBeEnded);

            writer.Write(wasActivated);

            if (PlayerToUse != null)
            {

                writer.Write(PlayerToUse.ID);

            }
            else
            {

                writer.Write(-1);

            }

            writer.Write(IsDoubleTargetEvent);



            if (IsDoubleTargetEvent)
            {

                int targetId = TargetPlayer != null ? TargetPlayer.ID : -1;

                writer.Write(targetId);

                targetId = SecondaryTargetPlayer != null ? SecondaryTargetPlayer.ID : -1;

                writer.Write(targetId);

            }



            if (SelectedTargets != null)
            {

                int count = SelectedTargets.Count;

                writer.Write(count);

                bool isTargetPlayer = false; ;

                for (int i = 0; i < count; i++)
                {

                    EffectTarget target = SelectedTargets[i];

                    isTargetPlayer = target.TargetType == EffectTarget.ETargetType.PLAYER;

                    writer.Write(isTargetPlayer);

                    if (isTargetPlayer)
                    {

                        writer.Write(target.TargetPlayer.ID);

                    }
                    else
                    {

                        writer.Write(target.TargetOrganization.organizationId);

                    }

                }

            }

            else
            {

                writer.Write(0);

            }



            // The neutralization fields go out in the order value, owner, other, mapping, field.
            // This differs from DeserializeMe's key order but matches LoadObject.
            writer.Write(NeutralizeModifiers.Count);

            for (int i = 0; i < NeutralizeModifiers.Count; i++)
            {

                string text = i.ToString();

                ParameterModifierDynamic data = NeutralizeModifiers[i];

                writer.Write(data.CurrentValue);

                writer.Write(data.Owner.ID);

                if (data.OtherPlayer != null)
                {

                    writer.Write(data.OtherPlayer.ID);

                }

                else
                {

                    writer.Write(-1);

                }

                writer.Write((int)data.CurrEffect.ParameterMapping);

                writer.Write(data.CurrEffect.ParameterToModify);

            }



            // Only this event id also stores its options, because LoadObject rebuilds them by
            // appending fresh options to the resolved event.
            if (wEvent.id == "Critical relations event")
            {

                int optionCount = wEvent.options.Count;

                writer.Write(optionCount);

                for (int j = 0; j < optionCount; j++)
                {

                    wEvent.options[j].SaveObject(writer);

                }

            }

        }



        /// <summary>
        /// Mirrors SaveObject field by field. If any read is skipped or moved, every following
        /// value is misread. Event resolution follows the same registry-then-critical-relations
        /// order as DeserializeMe.
        /// </summary>
        public void LoadObject(BinaryReader reader)
        {

            var events = GlobalManager.Instance.events;

            var pc = GlobalManager.Instance.Countries;



            string eventId = reader.ReadString();

            WorldEvent foundedEvent = events.GetEventById(eventId);

            if (foundedEvent != null)
            {

                this.wEvent = foundedEvent;

            }
            else
            {

                WorldEvent effect = GlobalManager.Instance.relations.CriticalRelationsEvent;

                if (effect != null && effect.id == eventId)
                {

                    this.wEvent = effect;

                }

            }



            this.optionId = reader.ReadInt32();

            this.dayWhenBeExecuted = reader.ReadInt32();

            this.dayWhenBeEnded = reader.ReadInt32();

            this.wasActivated = reader.ReadBoolean();

            this.playerToUseId = reader.ReadInt32();

            this.IsDoubleTargetEvent = reader.ReadBoolean();

            if (IsDoubleTargetEvent)
            {

                int targetId = reader.ReadInt32();

                TargetPlayer = pc.GetPlayerFromId(targetId);

                targetId = reader.ReadInt32();

                SecondaryTargetPlayer = pc.GetPlayerFromId(targetId);

            }



            int targetCount = reader.ReadInt32();

            bool isTargetedPlayer = false;

            for (int i = 0; i < targetCount; i++)
            {

                // If reading the flag throws SerializationException, the target is read as a
                // player, the same rule as DeserializeMe.
                try
                {

                    isTargetedPlayer = reader.ReadBoolean();

                }
                catch (SerializationException)
                {

                    isTargetedPlayer = true;

                }

                if (isTargetedPlayer)
                {

                    int playerTargetId = reader.ReadInt32();

                    GlobalPlayer targetPlayer = pc.GetPlayerFromId(playerTargetId);

                    if (targetPlayer != null)
                    {

                        SelectedTargets.Add(new EffectTarget(targetPlayer));

                    }

                }
                else
                {

                    string targetOrganization = reader.ReadString();

                    var organization = NgoManager.Instance.GetOrganization(targetOrganization);

                    if (organization != null)
                    {

                        SelectedTargets.Add(new EffectTarget(organization));

                    }

                }

            }



            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {

                string text = i.ToString();

                NeutralizationData data = new NeutralizationData();

                data.currentValue = reader.ReadSingle();

                data.ownerId = reader.ReadInt32();

                data.otherId = reader.ReadInt32();

                data.mappingType = (ParameterProvider.ParameterMappingType)reader.ReadInt32();

                data.field = reader.ReadString();

                SerializedNeutralizationList.Add(data);

            }

            // Options saved for the critical relations event are read back, appended to the
            // resolved event's option list, and its localization is reloaded.
            if (eventId == "Critical relations event")
            {

                int optionCount = reader.ReadInt32();

                for (int i = 0; i < optionCount; i++)
                {

                    WorldEventOption option = new WorldEventOption();

                    option.LoadObject(reader);

                    wEvent.options.Add(option);

                }

                wEvent.LoadLocalization();

            }

        }

    }

    #region Event

    /// <summary>
    /// This manager's own events. When other managers are merged with addToEventsList, their events
    /// are appended here too; GetEventWithId and ExecuteAllEvetOptions search this list.
    /// </summary>
    [HideInInspector]
    public List<WorldEvent> eventsList;



    /// <summary>
    /// Other EventManager objects whose eventsList is merged into this one by StartNew.
    /// </summary>
    [SerializeField]
    List<EventManager> additionalEventPrefabs = new List<EventManager>();

    #region Global Settings

    [Header("Debug options")]

    [SerializeField]

    bool _showTriggerEventEffects = false;

    /// <summary>
    /// Percent chance per check day. It is compared with Random.Range(0, 100), which returns 0..99,
    /// so 0 never fires and 100 always does; with 50, a roll of 49 passes and 50 fails.
    /// </summary>
    public int chanceToDayEvent = 50;

    /// <summary>
    /// Normal and random checks run only on days divisible by this value; 0 removes the interval
    /// filter, though day 0 is still skipped.
    /// </summary>
    public int checkEventInterval = 1;



    /// <summary>
    /// The random-event coroutine yields a frame whenever the loop index is a multiple of this
    /// value; 0 makes it yield before every draw.
    /// </summary>
    public int randomEventCalculationPerFrame = 10;

    /// <summary>
    /// Passed to the timer when StartNew registers this manager.
    /// </summary>
    public static TimerLoop.Type timerLoopType;



    public string temporaryTextKey = "EVENT_EFFECT_TEMPORARY";

    public string dayLeftForEffects = "EFFECT_DAY_LEFT";

    #endregion Global Settings

    #region  Scenario Events Seetings

    /// <summary>
    /// Percent chance, rolled like chanceToDayEvent, on days divisible by
    /// checkScenarioEventInterval.
    /// </summary>
    [Header("Scenario events settings")]

    public int chanceToDayScenarioEvent = 50;

    public int checkScenarioEventInterval = 1;

    #endregion Scenario Events Seetings

    #region Events Before Elections

    [Header("Events before elections")]

    [SerializeField]

    EventsBeforeElections democracyEvents;



    [SerializeField]

    EventsBeforeElections authoritarianismEvents;



    [SerializeField]

    EventsBeforeElections totalitarianismEvents;



    /// <summary>
    /// Only exposed through DaysBeforeElections; the code that reads it is elsewhere.
    /// </summary>
    [SerializeField]

    private int daysBeforeElections = 30;



    [SerializeField]

    private int daysBetweenElecitonsEvents = 3;



    /// <summary>
    /// Cap passed to EventsBeforeElections.HandlePlayer.
    /// </summary>
    [SerializeField]

    private int maxElectionEvents = 2;



    #endregion Events Before Elections



    /// <summary>
    /// Event last opened by ShowEventWindow. SelectEventOption accepts a choice only for this event
    /// unless told to ignore the check, then clears it.
    /// </summary>
    WorldEvent curentlyCheckedEvent;

    /// <summary>
    /// Scheduled option runs that Tick walks through each tick, activating, neutralizing and ending
    /// them by day.
    /// </summary>
    List<EventToInplement> eventToInplement = new List<EventToInplement>();



    /// <summary>
    /// Events waiting some days before showing. HandleDelayedEvents lowers each delay once per tick
    /// and moves the ready ones into eventsToShow.
    /// </summary>
    List<EventToShow> delayedEventsToShow = new List<EventToShow>();

    /// <summary>
    /// Events that are neither scenario nor random; CheckEvents scans them and fires at most one
    /// per call.
    /// </summary>
    List<WorldEvent> outsideCheckingList = new List<WorldEvent>();

    List<WorldEvent> randomCheckingList = new List<WorldEvent>();

    List<WorldEvent> scenarioCheckingList = new List<WorldEvent>();

    /// <summary>
    /// Events flagged CheckAfterNewGame, with no two sharing an id; TriggerFirstDayEvents fires
    /// them with their conditions checked.
    /// </summary>
    List<WorldEvent> eventsToCheckAfterNewGameList = new List<WorldEvent>();



    /// <summary>
    /// Scratch list reused by HandleAIPlayers and cleared at each call, so one check's matches
    /// never leak into the next.
    /// </summary>
    List<GlobalPlayer> availablePlayers = new List<GlobalPlayer>();



    #region NGO List

    /// <summary>
    /// NGO events checked on every NGO tick; each is removed once it has been scheduled or queued.
    /// </summary>
    List<NgoEvent> ngoTriggerEvents = new List<NgoEvent>();

    List<NgoEvent> ngoRandomEvents = new List<NgoEvent>();

    #endregion NGO List



    public bool ShowTriggerEventEffects { get => _showTriggerEventEffects; }

    public List<EventManager> AdditionalEventPrefabs { get => additionalEventPrefabs; }

    public Dictionary<string, WorldEvent> AllEvents { get => allEvents; }



    public EventsBeforeElections DemocracyEvents => democracyEvents;

    public EventsBeforeElections AuthoritarianismEvents => authoritarianismEvents;

    public EventsBeforeElections TotalitarianismEvents => totalitarianismEvents;

    public int DaysBeforeElections => daysBeforeElections;

    public int DaysBetweenElectionsEvents => daysBetweenElecitonsEvents;



    #region MapDealsVar

    [SerializeField]

    MapDealsManager mapDeals;

    public MapDealsManager MapDeals => mapDeals;

    #endregion MapDealsVar



    public List<WorldEvent> EventsToCheckAfterNewGameList => eventsToCheckAfterNewGameList;



    public List<NgoEvent> NgoTriggerEvents => ngoTriggerEvents;

    public List<NgoEvent> NgoRandomEvents => ngoRandomEvents;



    /// <summary>
    /// Running counter that gives every registered event a distinct eid across all managers. It is
    /// kept as a field so AddAdditionalEventManagers continues the same numbering.
    /// </summary>
    int eventNr;

    /// <summary>
    /// Registration order sets the eids: own events from 0, then each additional manager, then
    /// map-deal events. For example, 10 own events get 0..9, and the first additional manager
    /// starts at 10. Election events go only into the id registry, not into any checking list.
    /// Timer registration comes last, after all lists are filled.
    /// </summary>
    public void StartNew()
    {

        eventNr = AddEventsToLists(name, eventsList, 0);

        for (int i = 0; i < additionalEventPrefabs.Count; i++)
        {

            if (additionalEventPrefabs[i] != null)
            {

                eventNr = AddEventsToLists(additionalEventPrefabs[i].name,
                                           additionalEventPrefabs[i].eventsList,
                                           eventNr,
                                           true);

            }

        }

        // Map-deal events are forced to trigger-only, so CheckEvents and HandleEvent skip them and
        // they fire only through explicit trigger calls.
        if (mapDeals.SourceEvents != null)
        {

            eventNr = AddEventsToLists(mapDeals.SourceEvents.name,
                                       mapDeals.SourceEvents.eventsList,
                                       eventNr,
                                       true, true);

        }

        // Election events are registered in the id dictionary only, so GetEventById finds them
        // while the periodic checks never pick them.
        if (DemocracyEvents != null)
        {

            AddElectionEventsToLists(DemocracyEvents);

            DemocracyEvents.Localize();

        }

        if (AuthoritarianismEvents != null)
        {

            AddElectionEventsToLists(AuthoritarianismEvents);

            AuthoritarianismEvents.Localize();

        }

        if (TotalitarianismEvents != null)
        {

            AddElectionEventsToLists(TotalitarianismEvents);

            TotalitarianismEvents.Localize();

        }

        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);

    }



    /// <summary>
    /// Continues eid numbering from eventNr. An event whose id is already registered is still added
    /// to the checking lists, but keeps the older entry in the dictionary and logs a warning.
    /// </summary>
    public void AddAdditionalEventManagers(List<EventManager> eventManagersToAdd)
    {

        for (int i = 0; i < eventManagersToAdd.Count; i++)
        {

            if (eventManagersToAdd[i] != null)
            {

                eventNr = AddEventsToLists(eventManagersToAdd[i].name,
                                     eventManagersToAdd[i].eventsList,
                                     eventNr,
                                     true);

            }

        }

    }



    /// <summary>
    /// Runs once per timer step. Order: map deals; delayed countdown; show one queued event;
    /// process scheduled options; scenario roll; NGO tick; then normal and random checks. Because
    /// the delayed countdown runs before CheckEventToShow, an event whose delay ends this tick can
    /// be shown in the same tick when the queue was empty.
    /// </summary>
    public void Tick()
    {

        mapDeals.Tick();



        HandleDelayedEvents();



        CheckEventToShow();



        int curTime = GlobalManager.Instance.timer.GetCurentTime();



        // Each entry is a small state machine. Before activation it waits for its start day; after
        // activation it is neutralized every tick until its end day, when it is deactivated and
        // removed.
        for (int i = 0; i < eventToInplement.Count; i++)
        {

            EventToInplement current = eventToInplement[i];

            if (current == null || current.wEvent == null)
            {

                // Removing at i and stepping back keeps the next entry from being skipped.
                eventToInplement.RemoveAt(i);

                i--;

            }

            else
            {

                if (!current.wasActivated)
                {

                    // Targets are written onto the event before ActivateOption, because the event
                    // reads them from its own SelectedTargets.
                    if (current.dayWhenBeExecuted == curTime)
                    {

                        current.wEvent.SelectedTargets = current.SelectedTargets;

                        current.wEvent.ActivateOption(current.optionId,
                                                          current.PlayerToUse,
                                                          current.NeutralizeModifiers);

                        current.wasActivated = true;

                    }

                }

                else if (eventToInplement[i].dayWhenBeEnded == curTime)
                {

                    // Targets are written back for the same reason before deactivation.
                    // Double-target options need both stored players to undo their effect.
                    WorldEvent effect = current.wEvent;

                    effect.SelectedTargets = current.SelectedTargets;

                    if (!current.IsDoubleTargetEvent)
                    {

                        current.wEvent.DeactivateOption(current.optionId,

                                                          current.PlayerToUse);

                    }

                    else
                    {

                        current.wEvent.DeactivateDoubleTargetOption(current.optionId,

                                                                        current.PlayerToUse,

                                                                        current.TargetPlayer,

                                                                        current.SecondaryTargetPlayer);

                    }

                    // Stepping the index back after RemoveAt keeps the next entry from being
                    // skipped.
                    eventToInplement.RemoveAt(i);

                    i--;

                }

                else
                {

                    // Runs on every tick between activation and the end day.
                    current.wEvent.NeutralizeOption(current.NeutralizeModifiers);

                }

            }

        }





        // On interval days, scenario counters go down and then the scenario chance is rolled; on
        // other days only the counters go down. With interval 0, scenario events are never rolled
        // but counters still drop every tick.
        if (checkScenarioEventInterval != 0 &&

            curTime % checkScenarioEventInterval == 0)
        {

            DecreaseCheckTimes(scenarioCheckingList);

            if (UnityEngine.Random.Range(0, 100) < chanceToDayScenarioEvent)
            {

                HandleRandomEvents(scenarioCheckingList);

            }

        }

        else
        {

            DecreaseCheckTimes(scenarioCheckingList);

        }



        // NGO events run only while the NGO DLC is available and not disabled.
        if (DLC.DlcManager.IsDlcAvailable(DLC.DlcManager.EDlcType.NGO)
            && !DLC.NGO.NgoManager.IsNgoDisabled)
        {

            NgoTick(curTime);

        }



        // && binds tighter than ||, so the tick returns when (interval is non-zero and the day is
        // not a multiple of it) or the day is 0. With interval 3, days 3, 6 and 9 continue and day
        // 0 returns. Unlike scenario counters, normal and random counters drop only on days that
        // pass this test.
        if (checkEventInterval != 0 &&

            curTime % checkEventInterval != 0 ||

            curTime == 0)
        {

            return;

        }



        DecreaseCheckTimes(outsideCheckingList);

        DecreaseCheckTimes(randomCheckingList);



        // CheckEvents tries the normal list first and starts the random coroutine only when no
        // normal event fired.
        if (UnityEngine.Random.Range(0, 100) < chanceToDayEvent)
        {

            CheckEvents();

        }

    }



    /// <summary>
    /// Trigger events are checked on every call. A random NGO event is drawn only on interval days,
    /// with chance = base + fail bonus; for example, 20 + 15 gives a 35% roll. After a successful
    /// roll the fail counter resets, even if no event was then shown. After a failed roll the
    /// counters drop and the fail counter grows; NgoManager decides how the bonus relates to it.
    /// </summary>
    private void NgoTick(int currDay)
    {

        CheckNgoTriggeredEvents();



        var ngoManager = NgoManager.Instance;

        var ngoEventInterval = ngoManager.CheckNgoEventInterval;



        int baseChanceToNgoEvent = ngoManager.BaseChanceToNgoEvent;

        int randomEventDrawFailBonusChance = ngoManager.RandomEventDrawFailBonusChance;

        if (ngoEventInterval != 0 && currDay % ngoEventInterval == 0)
        {

            int chanceToDay = baseChanceToNgoEvent + randomEventDrawFailBonusChance;

            if (UnityEngine.Random.Range(0, 100) < chanceToDay)
            {

                // An event is eligible when its organization is active, when it is the appear
                // event of a hidden organization, or when it is in an ignored organization's
                // ignored list. An event with no organization found is eligible only if some
                // organization is active.
                var filteredRandomEvents = NgoRandomEvents.FindAll(ngoEvent =>
                {

                    var neededOrganization = ngoManager.GetOrganization(ngoEvent.organizationId);



                    if (neededOrganization == null)

                    {

                        return ngoManager.GetIsAnyOrganizationActive();

                    }



                    if (neededOrganization.OrganizationState == Organization.EOrganizationState.ACTIVE)

                    {

                        return true;

                    }



                    if (neededOrganization.OrganizationState == Organization.EOrganizationState.HIDDEN

                       && neededOrganization.appearEvent.id == ngoEvent.id)

                    {

                        return true;

                    }



                    if (neededOrganization.OrganizationState == Organization.EOrganizationState.IGNORED

                       && neededOrganization.ignoredOrganizationEventsList.Contains(ngoEvent))

                    {

                        return true;

                    }



                    return false;

                });



                // The filtered list is a new list, so HandleEvent's own applyOnlyOnce removal
                // changes only that copy; the pool is trimmed below.
                var randomEvent = HandleRandomEvents(filteredRandomEvents, true);



                if (randomEvent != null && randomEvent.applyOnlyOnce)
                {

                    NgoRandomEvents.Remove(randomEvent);

                }



                ngoManager.IntervalWithNgoEventDrawFail = 0;

            }

            else
            {

                DecreaseCheckTimes(NgoRandomEvents);

                ngoManager.IntervalWithNgoEventDrawFail++;

            }

        }

    }



    /// <summary>
    /// Localization is loaded before the event enters the pool. If the id is already registered,
    /// the event is still added to the pool, but the dictionary keeps the older entry.
    /// </summary>
    public void AddNgoTriggerEvent(NgoEvent triggerEvent)
    {

        triggerEvent.LoadLocalization();

        NgoTriggerEvents.Add(triggerEvent);

        AddEventToGlobalList(triggerEvent);

    }



    /// <summary>
    /// Only the two NGO pools are emptied; events stay in the id registry.
    /// </summary>
    public void ClearNgoEventsLists()
    {

        NgoTriggerEvents.Clear();

        NgoRandomEvents.Clear();

    }



    /// <summary>
    /// A delay of -1 takes TriggerEventWithConditions' immediate path, so each event's conditions
    /// and targets are checked now.
    /// </summary>
    public void TriggerFirstDayEvents()
    {

        if (EventsToCheckAfterNewGameList == null)

        {

            return;

        }

        for (int i = 0; i < EventsToCheckAfterNewGameList.Count; i++)

        {

            TriggerEventWithConditions(EventsToCheckAfterNewGameList[i].id, -1);

        }

    }



    /// <summary>
    /// Picks the election event set matching the player's political system and lets it handle the
    /// player. Other system types, or a missing set, do nothing.
    /// </summary>
    public void HandlePlayerBeforeElections(GlobalPlayer player)
    {

        PoliticSystem.Type type = player.PoliticSystem.type;

        if (type == PoliticSystem.Type.Democracy &&

            DemocracyEvents != null)
        {

            DemocracyEvents.HandlePlayer(player, maxElectionEvents);

        }

        else if (type == PoliticSystem.Type.Autoritarism &&

                 AuthoritarianismEvents != null)
        {

            AuthoritarianismEvents.HandlePlayer(player, maxElectionEvents);

        }

        else if (type == PoliticSystem.Type.Totalitarim &&

                 TotalitarianismEvents)
        {

            TotalitarianismEvents.HandlePlayer(player, maxElectionEvents);

        }

    }



    /// <summary>
    /// The event object is queued as given, without GetCopy. A delay of 0 or less queues it for
    /// display now. A positive delay replaces any pending delayed entry for the same event object
    /// and player, so adding it again restarts the countdown.
    /// </summary>
    public void AddEventToShow(WorldEvent newEvent, int startDelay = -1)
    {

        EventToShow showEvent = new EventToShow(newEvent.eventPlayer, newEvent, startDelay, newEvent.SelectedTargets);



        if (startDelay <= 0)
        {

            eventsToShow.Enqueue(showEvent);

        }

        else
        {

            var oldEventShow = GetDelayedEventToShow(newEvent);

            if (oldEventShow != null)

            {

                delayedEventsToShow.Remove(oldEventShow);

            }



            delayedEventsToShow.Add(showEvent);

        }

    }



    /// <summary>
    /// Returns the live list, so changes made by the caller change what CheckEvents and the
    /// coroutine scan.
    /// </summary>
    public List<WorldEvent> GetRandomEvents()
    {

        return this.randomCheckingList;

    }



    public List<WorldEvent> GetNormalEvents()
    {

        return this.outsideCheckingList;

    }



    public List<WorldEvent> GetScenarioEvents()
    {

        return this.scenarioCheckingList;

    }



    /// <summary>
    /// Matches by event reference and player reference; TriggerEvent and ActivateEvent instead
    /// match pending entries by event id.
    /// </summary>
    public EventToShow GetDelayedEventToShow(WorldEvent delayedEvent)
    {

        GlobalPlayer eventTargetPlayer = delayedEvent.eventPlayer;

        var alreadyAddedEvent = delayedEventsToShow.Find((currentEvent) => currentEvent.CurrentEvent == delayedEvent && currentEvent.EventPlayer == eventTargetPlayer);

        return alreadyAddedEvent;

    }



    public void AddNgoTriggerEventsRange(List<NgoEvent> triggerEventsList)
    {

        for (int i = 0; i < triggerEventsList.Count; i++)

        {

            AddNgoTriggerEvent(triggerEventsList[i]);

        }

    }



    public void AddNgoRandomEventsRange(List<NgoEvent> randomEventsList)
    {

        for (int i = 0; i < randomEventsList.Count; i++)

        {

            AddNgoRandomEvent(randomEventsList[i]);

        }

    }



    public void AddNgoRandomEvent(NgoEvent ngoEvent)
    {

        ngoEvent.LoadLocalization();

        NgoRandomEvents.Add(ngoEvent);

        AddEventToGlobalList(ngoEvent);

    }



    /// <summary>
    /// The counter is reset so the event is eligible at the next check. Only isRandomEvent picks
    /// the list here; the scenario flag is not consulted.
    /// </summary>
    public void AddEvent(WorldEvent wEvent)
    {

        wEvent.TicksToNextCheck = 0;

        if (wEvent.isRandomEvent)

        {

            randomCheckingList.Add(wEvent);

        }

        else

        {

            outsideCheckingList.Add(wEvent);

        }

    }



    /// <summary>
    /// Looks only in eventsList, not the NGO pools, and makes the human player the event player
    /// before running every option in turn against target.
    /// </summary>
    public void ExecuteAllEvetOptions(string eventId, GlobalPlayer target)
    {

        GlobalPlayer player = GlobalManager.Instance.Player;



        WorldEvent e = eventsList.Find(ev => ev.id == eventId);

        e.eventPlayer = player;

        e.CalculateTargets(player);

        e.CheckConditions(target);



        for (int i = 0; i < e.options.Count; i++)

        {

            e.ActivateOption(i, target, null, false, 0, true);

        }



    }





    /// <summary>
    /// Linear search of eventsList, then of both NGO pools. Unlike GetEventById, it does not see
    /// election events, which live only in the dictionary.
    /// </summary>
    public WorldEvent GetEventWithId(string id)
    {

        WorldEvent foundedWorldEvent = eventsList.Find(ev => ev.id == id);

        if (foundedWorldEvent == null)
        {

            foundedWorldEvent = GetNgoEventWithId(id);

        }

        return foundedWorldEvent;

    }



    /// <summary>
    /// Builds a combined list on every call, random pool first, so if both pools hold the id, the
    /// random one is returned.
    /// </summary>
    public NgoEvent GetNgoEventWithId(string id)
    {

        var ngoEvents = new List<NgoEvent>(ngoRandomEvents);

        ngoEvents.AddRange(NgoTriggerEvents);

        NgoEvent foundEvent = ngoEvents.Find(eventToFind => eventToFind.id == id);

        return foundEvent;

    }



    /// <summary>

    /// Returns world event with given id.

    /// </summary>

    /// <param name="id">Id of world event.</param>

    /// <returns>Returns null if event with given id isn't in the list.</returns>

    public WorldEvent GetEventById(string id)
    {

        WorldEvent foundedEvent = null;

        AllEvents.TryGetValue(id, out foundedEvent);

        return foundedEvent;

    }



    /// <summary>

    /// Check if event was already triggered and can't be once again triggered in this game.

    /// </summary>

    /// <param name="eventId">Id of world event.</param>

    /// <returns>Returns false if worldEvent with given id is not in the list. </returns>

    public bool WasEventAlreadyTriggered(string eventId)
    {

        WorldEvent currentEvent = GetEventById(eventId);

        if (currentEvent != null)

        {

            return currentEvent.EventTriggered;

        }

        return false;

    }



    /// <summary>
    /// Side effect: eventPlayer becomes the player when the check passes and null when it fails, so
    /// a failed check clears any player set earlier.
    /// </summary>
    public bool CheckEventOnPlayer(GlobalPlayer player, WorldEvent currentEvent)
    {

        bool check = currentEvent.CheckEvent(player);



        currentEvent.eventPlayer = check ? player : null;



        return check;

    }



    /// <summary>
    /// Needs at least one option. For an AI target with HideWindowForAI, or for any event with
    /// hideWindow, option 0 is chosen without a window. Otherwise the window is loaded and shown,
    /// and the target fills eventPlayer if it is unset. curentlyCheckedEvent is set first so the
    /// window's later SelectEventOption call is accepted. Achievements are checked whenever the
    /// option test passes.
    /// </summary>
    public void ShowEventWindow(WorldEvent worldEvent, GlobalPlayer eventCountryTarget)
    {

        bool hasOption = worldEvent.options.Count > 0;

        if (!hasOption)

        {

            Debug.LogError(string.Format("Event with id '{0}' must have one or more options to choose", worldEvent.id));

            return;

        }

        curentlyCheckedEvent = worldEvent;



        UiEventWindow window = UnityUiRoot.Instance.EventWindow;



        if (worldEvent.HideWindowForAI && eventCountryTarget != null

           && !eventCountryTarget.IsHumanPlayer)

        {

            if (hasOption)

            {

                SelectEventOption(worldEvent, worldEvent.options[0], eventCountryTarget, true);

            }

        }

        else if (!worldEvent.hideWindow)

        {

            if (worldEvent.eventPlayer == null)

            {

                worldEvent.eventPlayer = eventCountryTarget;

            }

            window.Load(worldEvent);

            window.Show();

        }

        else if (hasOption)

        {

            SelectEventOption(worldEvent, worldEvent.options[0], eventCountryTarget, true);

        }



        var achievementManager = AchievementsManager.Instance;

        if (achievementManager != null)

        {

            achievementManager.CheckAchievementsList<AchievementEventTriggered>(achievementManager.TriggeredEventsAchievements);

        }



    }



    /// <summary>
    /// Turns a choice into a scheduled entry. For example, on day 100 with applyTimeDuration 0 and
    /// durationTime 5, the entry runs on day 101 (Max(1, 0) adds 1) and ends on day 106. The option
    /// index is found by reference, giving -1 if the option is not on the event. The targets list
    /// is shared with the event, not copied.
    /// </summary>
    public void SelectEventOption(WorldEvent worldEvent, WorldEventOption eventOption, GlobalPlayer player, bool ignoreCurrentEvent = false)

    {

        if (curentlyCheckedEvent == worldEvent || ignoreCurrentEvent)

        {

            int optionIndex = worldEvent.options.FindIndex(opt => opt == eventOption);

            EventToInplement addEvent = new EventToInplement();

            addEvent.optionId = optionIndex;

            addEvent.wEvent = worldEvent;

            addEvent.PlayerToUse = player;

            addEvent.dayWhenBeExecuted = GlobalManager.Instance.timer.GetCurentTime()

                                            + Mathf.Max(1, eventOption.applyTimeDuration);

            addEvent.dayWhenBeEnded = addEvent.dayWhenBeExecuted

                                        + Mathf.Max(1, eventOption.durationTime);

            addEvent.wasActivated = false;



            addEvent.SelectedTargets = worldEvent.SelectedTargets;



            addEvent.IsDoubleTargetEvent = eventOption.IsDoubleTargetOption;

            addEvent.TargetPlayer = eventOption.TargetPlayer;

            addEvent.SecondaryTargetPlayer = eventOption.SecondaryTargetPlayer;

            eventToInplement.Add(addEvent);

            curentlyCheckedEvent = null;

        }

    }



    /// <summary>
    /// Returns false and keeps the existing entry when the id is taken. EventTriggered is reset
    /// only for newly added events.
    /// </summary>
    public bool AddEventToGlobalList(WorldEvent wEvent)

    {

        bool canBeAdded = GetEventById(wEvent.id) == null;

        if (canBeAdded)

        {

            wEvent.EventTriggered = false;

            AllEvents.Add(wEvent.id, wEvent);

        }

        return canBeAdded;

    }



    /// <summary>

    /// Trigger event that have conditions that will met in futuremost time. Ex. no_of_troops > 0.

    /// </summary>

    /// <param name="eventId">Event id.</param>

    /// <param name="delay">Delay in days, 0 or less for immediate.</param>

    /// <param name="useDebug">If true, will print loggs when event cannot be triggered.</param>

    public void TriggerEventWithConditions(string eventId, int delay, bool useDebug = false)

    {

        // The missing-id warning is logged whatever useDebug is. With a positive delay,
        // conditions, cooldown and targets are not checked now; HandleDelayedEvents checks them
        // when the delay runs out. The queued object is a copy. An applyOnlyOnce event leaves the
        // normal checking list even when it was only delayed.
        WorldEvent eventToTrigger = GetEventWithId(eventId);



        if (eventToTrigger == null)

        {

            if (useDebug)

            {

                Debug.Log(string.Format("Couldn't find world event with id: {0}", eventId));

            }

            Debug.LogWarningFormat("WRONG_ID effect - trigger ewent with condition : event - {0}", eventId);

            return;

        }



        if (eventToTrigger != null && (delay > 0 || CheckEvent(eventToTrigger)))

        {

            if (delay <= 0)

            {

                eventToTrigger.ActivateCooldown();

                eventToTrigger.CalculateTargets(eventToTrigger.eventPlayer);



                if (eventToTrigger.RequiresTarget && eventToTrigger.SelectedTargets.Count == 0)

                {



                    if (useDebug)

                    {

                        Debug.Log(string.Format("Event with id: {0} requires targets, and there's none suitable at the moment", eventId));

                    }



                    return;

                }

            }

            WorldEvent eventToShow = eventToTrigger.GetCopy();

            // A negative delay is stored as 0.
            var startDelay = delay < 0 ? 0 : delay;

            EventToShow showEvent = new EventToShow(eventToShow.eventPlayer, eventToShow, startDelay, eventToShow.SelectedTargets);



            if (delay > 0)

            {

                delayedEventsToShow.Add(showEvent);

            }

            else

            {

                eventsToShow.Enqueue(showEvent);



            }

            if (eventToTrigger.applyOnlyOnce)

            {

                outsideCheckingList.Remove(eventToTrigger);

            }

        }

        else if (eventToTrigger != null && useDebug)

        {

            Debug.Log(string.Format("Event with id: {0} hasn't met conditions", eventId));

        }



    }





    #region Private Methods



    /// <summary>

    /// Decrease timer and move to current events if ready.

    /// </summary>

    void HandleDelayedEvents()

    {

        // Walks backwards so RemoveAt leaves the entries still to visit at their indices. For
        // example, an entry added with delay 3 reaches 2, 1 and then 0, and is checked on the
        // third tick. Conditions are checked again on expiry; an event that fails, or that needs
        // targets and finds none, is dropped rather than retried.
        for (int i = delayedEventsToShow.Count - 1; i >= 0; i--)

        {

            EventToShow delayedEvent = delayedEventsToShow[i];

            delayedEvent.EventDelay--;



            if (delayedEvent.EventDelay <= 0)

            {

                delayedEventsToShow.RemoveAt(i);

                // The stored player is put back on the event before checking. CheckEvent can
                // overwrite eventPlayer, for example HandleAIPlayers picking another country.
                delayedEvent.CurrentEvent.eventPlayer = delayedEvent.EventPlayer;

                WorldEvent eventToShow = delayedEvent.CurrentEvent;

                bool conditionsMet = CheckEvent(eventToShow);



                if (conditionsMet)

                {

                    if (eventToShow.RequiresTarget)

                    {



                        eventToShow.CalculateTargets(eventToShow.eventPlayer);

                        if (eventToShow.SelectedTargets.Count == 0)

                        {

                            continue;

                        }

                    }

                    eventsToShow.Enqueue(new EventToShow(eventToShow.eventPlayer, eventToShow, 0, eventToShow.SelectedTargets));

                }

            }

        }

    }



    /// <summary>

    /// Stage events to show imidiatly.

    /// </summary>

    /// <param name="eventId">Event id.</param>

    /// <param name="countryId">If null, human player is target.</param>

    /// <param name="startDelay">Delay in days before event will be shown.</param>

    public void TriggerEvent(string eventId, string countryId = null, int startDelay = -1, bool showImediate = false)

    {

        // Works on the registered event itself, setting its player and targets, and queues a copy.
        // A delayed entry is added only when no pending entry has the same id and player; its
        // targets list is the registered event's list. An immediate trigger removes any such
        // pending entry first. showImediate shows the head of the queue now, which may be an event
        // queued earlier.
        var gm = GlobalManager.Instance;



        GlobalPlayer targetPlayer = null;

        if (countryId != null || countryId == string.Empty)

        {

            targetPlayer = gm.Countries.GetPlayerFromCountryId(countryId);

        }

        if (targetPlayer == null)

        {

            targetPlayer = gm.Player;

        }



        WorldEvent currentEvent = GetEventWithId(eventId);

        if (currentEvent == null)

        {

            Debug.LogWarning(string.Format("Event with this id {0} didn't exist", eventId));

            return;

        }



        currentEvent.eventPlayer = targetPlayer;



        currentEvent.CalculateTargets(targetPlayer);

        if (currentEvent.RequiresTarget && currentEvent.SelectedTargets.Count == 0)

        {

            Debug.LogWarning(string.Format("target for event {0} not found.", eventId));

            return;

        }



        var alreadyAddedEvent = delayedEventsToShow.Find((shownEvent) => shownEvent.CurrentEvent.id == currentEvent.id && shownEvent.EventPlayer == targetPlayer);

        bool hasDelayedEvent = alreadyAddedEvent != null;



        if (startDelay > 0)

        {



            if (hasDelayedEvent == false)

            {

                WorldEvent effectToShow = currentEvent.GetCopy();

                delayedEventsToShow.Add(new EventToShow(targetPlayer, effectToShow, startDelay, currentEvent.SelectedTargets));

            }



        }

        else

        {

            if (hasDelayedEvent)
            {

                delayedEventsToShow.Remove(alreadyAddedEvent);

            }

            currentEvent.EventDelay = 0;

            currentEvent.eventPlayer = targetPlayer;

            WorldEvent eventToShow = currentEvent.GetCopy();

            eventsToShow.Enqueue(new EventToShow(targetPlayer, eventToShow, 0, eventToShow.SelectedTargets));



            if (showImediate)
            {

                CheckEventToShow();

            }



        }

    }



    /// <summary>

    /// Check non random events.

    /// </summary>

    private void CheckEvents()
    {

        // Walks the normal list backwards and stops at the first event that is queued.
        // Trigger-only events and events with ticks left are skipped. Checking resets an event's
        // counter to checkingDuration whether or not it matched. An event that matched but had no
        // targets does not stop the scan, and if nothing is queued, the random coroutine starts.
        bool shouldStopExecution = false;



        for (int i = outsideCheckingList.Count - 1; i >= 0; i--)
        {

            var worldEvent = outsideCheckingList[i];

            if (worldEvent.TicksToNextCheck <= 0 && !worldEvent.canBeOnlyTriggered)

            {

                worldEvent.TicksToNextCheck = worldEvent.checkingDuration;

                bool conditionMatched = CheckEvent(worldEvent);



                if (conditionMatched)
                {

                    worldEvent.ActivateCooldown();

                    worldEvent.CalculateTargets(worldEvent.eventPlayer);

                    if (worldEvent.RequiresTarget && worldEvent.SelectedTargets.Count == 0)

                    {

                        continue;

                    }

                    WorldEvent eventToShow = worldEvent.GetCopy();

                    eventsToShow.Enqueue(new EventToShow(eventToShow.eventPlayer, eventToShow, 0, eventToShow.SelectedTargets));

                    if (worldEvent.applyOnlyOnce)

                    {

                        // The backwards loop stops right after this removal, so removing at i is
                        // safe.
                        outsideCheckingList.RemoveAt(i);

                    }

                    shouldStopExecution = true;

                    break;

                }

            }

        }



        if (!shouldStopExecution)

        {

            StartCoroutine(HandleRandomEvents());

        }

    }



    /// <summary>

    /// Check event conditions for players matching its target type.

    /// </summary>

    /// <param name="worldEvent">Event to check</param>

    private bool CheckEvent(WorldEvent worldEvent)

    {

        // AI_PLAYER checks every country except the human; ALL passes null as the excluded player,
        // so every country including the human is checked; HUMAN_PLAYER checks only the human. Any
        // other target type returns false.
        GlobalPlayer humanPlayer = GlobalManager.Instance.Player;

        var el = worldEvent.eventTargetType;

        switch (el)

        {

            case WorldEvent.EventTargetType.AI_PLAYER:

                return HandleAIPlayers(worldEvent, humanPlayer, availablePlayers);

            case WorldEvent.EventTargetType.HUMAN_PLAYER:

                return (CheckEventOnPlayer(humanPlayer, worldEvent));

            case WorldEvent.EventTargetType.ALL:

                return HandleAIPlayers(worldEvent, null, availablePlayers);

        }

        return false;

    }



    /// <summary>

    /// Return if any AI player fullfil requirements.

    /// </summary>

    /// <param name="currentEvent"> World event </param>

    /// <param name="humanPlayer"> Human player </param>

    /// <param name="availablePlayers"> Temporary list -> empty at the faster point of view </param>



    private bool HandleAIPlayers(WorldEvent currentEvent, GlobalPlayer humanPlayer, List<GlobalPlayer> availablePlayers)

    {

        // Every country is checked, and each check sets eventPlayer as a side effect. Afterwards,
        // eventPlayer is set to the single match or to a random match. With 3 matches,
        // Random.Range(0, 3) picks index 0, 1 or 2. With no match, eventPlayer is left as the last
        // check set it, which is null.
        List<GlobalPlayer> countries = GlobalManager.Instance.Countries.Gplayers;



        availablePlayers.Clear();

        for (int i = 0; i < countries.Count; i++)

        {

            GlobalPlayer temPlayer = countries[i];

            if (temPlayer != humanPlayer || humanPlayer == null)

            {

                bool conditionMet = CheckEventOnPlayer(temPlayer, currentEvent);

                if (conditionMet)

                {

                    availablePlayers.Add(temPlayer);

                }

            }

        }



        var availablePlayerCount = availablePlayers.Count;

        if (availablePlayerCount == 1)

        {

            currentEvent.eventPlayer = availablePlayers[0];

        }

        else if (availablePlayerCount > 1)

        {

            currentEvent.eventPlayer = availablePlayers[UnityEngine.Random.Range(0, availablePlayerCount)];

        }



        return availablePlayerCount > 0;

    }



    /// <summary>

    /// Decrease time interval between event calculation.

    /// </summary>

    private void DecreaseCheckTimes<T>(List<T> eventsList) where T : WorldEvent
    {

        // Counters stop at 0 and never go negative; a counter at 0 means the event is due for a
        // check.
        for (int i = 0; i < eventsList.Count; i++)

        {

            if (eventsList[i].TicksToNextCheck > 0)

            {

                eventsList[i].TicksToNextCheck--;

            }

        }

    }



    /// <summary>

    /// Show next queued event.

    /// </summary>

    private void CheckEventToShow()

    {

        // Shows at most one event per call. An entry with no event or no player is dequeued and
        // dropped. Both the registered original and the shown copy are marked triggered, so
        // WasEventAlreadyTriggered reports the event.
        if (eventsToShow.Count > 0)

        {

            EventToShow showEvent = eventsToShow.Dequeue();

            if (showEvent.CurrentEvent != null && showEvent.EventPlayer != null)

            {

                WorldEvent effectCurrentEvent = showEvent.CurrentEvent;



                WorldEvent worldEvent = GetEventById(effectCurrentEvent.id);

                if (worldEvent != null)

                {

                    worldEvent.EventTriggered = true;

                }



                effectCurrentEvent.EventTriggered = true;

                effectCurrentEvent.SelectedTargets = showEvent.SelectedTargets;

                ShowEventWindow(effectCurrentEvent, showEvent.EventPlayer);

            }

        }

    }



    /// <summary>

    /// Add election events to global list.

    /// </summary>

    private void AddElectionEventsToLists(EventsBeforeElections events)
    {

        // Only the dictionary is filled; election events are shown through EventsBeforeElections.
        for (int i = 0; i < events.EventsList.Count; i++)

        {

            AddEventToGlobalList(events.EventsList[i].CurrentEvent);

        }

    }



    /// <summary>

    /// Add events of given manager to checking and global lists.

    /// </summary>

    /// <returns>Next free event number.</returns>

    private int AddEventsToLists(string managerName, List<WorldEvent> eventList, int startingNumber,
                                  bool addToEventsList = false, bool forceOnlyTrigger = false)
    {

        // For example, startingNumber 10 with four events gives eids 10..13 and returns 14. An
        // event flagged as scenario goes to the scenario list even if it is also random. Events of
        // other managers are appended to this manager's eventsList and localized only when
        // addToEventsList is true. A duplicate id is logged, but the event stays in its checking
        // list.
        int evNr = startingNumber;

        {

            for (int i = 0; i < eventList.Count; i++)

            {

                var worldEvent = eventList[i];

                worldEvent.eid = evNr;

                worldEvent.EventTriggered = false;

                if (forceOnlyTrigger)

                {

                    worldEvent.canBeOnlyTriggered = true;

                }

                evNr++;

                worldEvent.TicksToNextCheck = 0;

                if (worldEvent.isScenarioEvent)

                {

                    scenarioCheckingList.Add(worldEvent);

                }

                else if (worldEvent.isRandomEvent)

                {

                    randomCheckingList.Add(worldEvent);

                }

                else

                {

                    outsideCheckingList.Add(worldEvent);

                }

                if (addToEventsList)

                {

                    eventsList.Add(worldEvent);

                    worldEvent.LoadLocalization();

                }

                if (worldEvent.CheckAfterNewGame)

                {

                    if (EventsToCheckAfterNewGameList.Find(obj => obj.id == worldEvent.id) == null)

                    {

                        EventsToCheckAfterNewGameList.Add(worldEvent);

                    }

                }

                if (!AddEventToGlobalList(worldEvent))

                {

                    Debug.LogWarningFormat("Event witch id {0} alredy exist [Manager Object Name: {1}]",

                                             eventList[i].id,

                                             managerName);

                }

            }

        }

        return evNr;

    }





    /// <summary>
    /// Walks backwards because entries are removed during the loop. Each event checks itself with
    /// no player. Events of an ignored organization wait. A delayed event goes through
    /// AddEventToShow as the registered object and leaves the pool. An immediate event leaves the
    /// pool only when ActivateEvent found targets; otherwise it is tried again next tick.
    /// </summary>
    private void CheckNgoTriggeredEvents()
    {

        for (int i = NgoTriggerEvents.Count - 1; i >= 0; i--)

        {

            if (!NgoTriggerEvents[i].canBeOnlyTriggered && NgoTriggerEvents[i].CheckEvent(null))

            {

                Organization neededOrganization = NgoManager.Instance.GetOrganization(NgoTriggerEvents[i].organizationId);

                if (neededOrganization != null && neededOrganization.OrganizationState == Organization.EOrganizationState.IGNORED)

                {



                    continue;

                }

                if (NgoTriggerEvents[i].EventDelay > 0)
                {

                    NgoManager.Instance.IntervalWithNgoEventDrawFail = 0;

                    AddEventToShow(NgoTriggerEvents[i], NgoTriggerEvents[i].EventDelay);

                    NgoTriggerEvents.Remove(NgoTriggerEvents[i]);

                }

                else
                {

                    if (ActivateEvent(NgoTriggerEvents[i]))
                    {

                        NgoManager.Instance.IntervalWithNgoEventDrawFail = 0;

                        NgoTriggerEvents.Remove(NgoTriggerEvents[i]);

                    }

                }

            }

        }

    }



    /// <summary>
    /// Targets the human player and fails when required targets are missing. Any pending delayed
    /// entry with the same id and player is dropped, so the event is not shown twice, and a copy is
    /// queued.
    /// </summary>
    private bool ActivateEvent(WorldEvent wEvent)
    {

        GlobalPlayer targetPlayer = GlobalManager.Instance.Player;

        wEvent.eventPlayer = targetPlayer;

        wEvent.CalculateTargets(targetPlayer);



        if (wEvent.RequiresTarget && wEvent.SelectedTargets.Count == 0)

        {

            return false;

        }



        var alreadyAddedEvent = delayedEventsToShow.Find((currentEvent) => currentEvent.CurrentEvent.id == wEvent.id && currentEvent.EventPlayer == targetPlayer);

        bool hasDelayedEvent = alreadyAddedEvent != null;

        if (hasDelayedEvent)
        {

            delayedEventsToShow.Remove(alreadyAddedEvent);

        }

        WorldEvent eventToShow = wEvent.GetCopy();

        eventsToShow.Enqueue(new EventToShow(targetPlayer, eventToShow, 0, eventToShow.SelectedTargets));



        return true;

    }



    /// <summary>
    /// Sets result true only when a copy was queued. Trigger-only events and events with ticks left
    /// do nothing. A checked event's counter resets to checkingDuration even when its conditions
    /// fail.
    /// </summary>
    private void HandleEvent<T>(T randEvent, List<T> randomEventsList, int index, ref bool result) where T : WorldEvent
    {

        result = false;

        if (randEvent.canBeOnlyTriggered)

        {

            return;

        }

        else if (randEvent.TicksToNextCheck <= 0)

        {

            randEvent.TicksToNextCheck = randEvent.checkingDuration;

            bool conditionMet = CheckEvent(randEvent);



            if (conditionMet)

            {

                randEvent.ActivateCooldown();

                randEvent.CalculateTargets(randEvent.eventPlayer);



                if (randEvent.RequiresTarget && randEvent.SelectedTargets.Count == 0)

                {

                    return;

                }

                WorldEvent eventToShow = randEvent.GetCopy();

                eventsToShow.Enqueue(new EventToShow(eventToShow.eventPlayer, eventToShow, 0, eventToShow.SelectedTargets));

                if (randEvent.applyOnlyOnce)

                {



                    // Removal happens on the list passed in; for NGO draws that list is a filtered
                    // copy.
                    randomEventsList.Remove(randEvent);

                }

                result = true;

            }

        }

    }



    /// <summary>
    /// Makes up to one random draw per event. The index is drawn over the live list, but its range
    /// is the temporary list's count, which shrinks after each unsuccessful draw. With 5 events,
    /// the first draw picks from 0..4, the next from 0..3, and so on, and the same event can be
    /// drawn again. Returns the event that was queued, or null.
    /// </summary>
    private T HandleRandomEvents<T>(List<T> randomEventsList, bool isNgoRandom = false) where T : WorldEvent
    {

        var randomEventsTemporaryList = new List<T>(randomEventsList);

        bool result = false;

        for (int i = randomEventsTemporaryList.Count - 1; i >= 0; i--)
        {

            if (randomEventsList.Count > 0)
            {

                var randEvent = randomEventsList[UnityEngine.Random.Range(0, randomEventsTemporaryList.Count)];



                HandleEvent(randEvent, randomEventsList, i, ref result);

                if (result == true)
                {

                    return randEvent;

                }



                randomEventsTemporaryList.RemoveAt(i);

            }

        }

        return null;

    }



    /// <summary>
    /// Coroutine form of the generic draw over randomCheckingList, started by CheckEvents. It
    /// yields to the end of the frame every randomEventCalculationPerFrame iterations to spread the
    /// checks over frames. A random event can therefore reach the queue some frames after the tick
    /// that started it.
    /// </summary>
    private IEnumerator HandleRandomEvents()
    {

        var randomEventsTemporaryList = new List<WorldEvent>(randomCheckingList);

        bool result = false;

        for (int i = randomEventsTemporaryList.Count - 1; i >= 0; i--)
        {

            if (randomCheckingList.Count > 0)
            {

                var randEvent = randomCheckingList[UnityEngine.Random.Range(0, randomEventsTemporaryList.Count)];



                if (randomEventCalculationPerFrame == 0 ||

                    i % randomEventCalculationPerFrame == 0)
                {

                    yield return new WaitForEndOfFrame();

                }



                HandleEvent<WorldEvent>(randEvent, randomCheckingList, i, ref result);



                if (result == true)
                {

                    break;

                }



                randomEventsTemporaryList.RemoveAt(i);

            }

        }

    }

    #endregion Private Methods



    #endregion Event

    /// <summary>
    /// Only builds the save state from the stream; the caller must hand it to LoadValues to change
    /// this manager.
    /// </summary>
    internal EventManagerSaveState LoadObject(BinaryReader reader)
    {

        EventManagerSaveState eventManagerSaveState = new EventManagerSaveState();

        eventManagerSaveState.LoadObject(reader);

        return eventManagerSaveState;

    }



    /// <summary>
    /// Saves shallow copies of every list and the show queue in order. The already-activated list
    /// holds every registered event with applyOnlyOnce set, whether or not it has fired.
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {

        EventManagerSaveState eventManagerSaveState = new EventManagerSaveState();

        eventManagerSaveState.outsideEventsList = new List<WorldEvent>(outsideCheckingList);

        eventManagerSaveState.randomEventList = new List<WorldEvent>(randomCheckingList);

        eventManagerSaveState.scenarioEventList = new List<WorldEvent>(scenarioCheckingList);

        eventManagerSaveState.ngoTriggerEvents = new List<NgoEvent>(NgoTriggerEvents);

        eventManagerSaveState.ngoRandomEvents = new List<NgoEvent>(NgoRandomEvents);

        eventManagerSaveState.eventsToInplement = new List<EventManager.EventToInplement>(eventToInplement);

        eventManagerSaveState.delayedEvents = new List<EventToShow>(delayedEventsToShow);

        eventManagerSaveState.eventsToShow = new List<EventToShow>();

        foreach (var eventToShow in eventsToShow)

        {

            eventManagerSaveState.eventsToShow.Add(eventToShow);

        }

        eventManagerSaveState.eventsAlreadyActivated = new List<WorldEvent>();

        foreach (var worldEvent in this.AllEvents.Values)

        {

            if (worldEvent.applyOnlyOnce)

            {

                eventManagerSaveState.eventsAlreadyActivated.Add(worldEvent);

            }

        }

        eventManagerSaveState.SaveObject(writer);

    }



    /// <summary>
    /// Builds the same snapshot as SaveObject without writing it.
    /// </summary>
    public EventManagerSaveState GetManagerSaveState()

    {

        EventManagerSaveState eventManagerSaveState = new EventManagerSaveState();



        eventManagerSaveState.outsideEventsList = new List<WorldEvent>(outsideCheckingList);

        eventManagerSaveState.randomEventList = new List<WorldEvent>(randomCheckingList);

        eventManagerSaveState.scenarioEventList = new List<WorldEvent>(scenarioCheckingList);

        eventManagerSaveState.ngoTriggerEvents = new List<NgoEvent>(NgoTriggerEvents);

        eventManagerSaveState.ngoRandomEvents = new List<NgoEvent>(NgoRandomEvents);

        eventManagerSaveState.eventsToInplement = new List<EventManager.EventToInplement>(eventToInplement);

        eventManagerSaveState.delayedEvents = new List<EventToShow>(delayedEventsToShow);

        eventManagerSaveState.eventsToShow = new List<EventToShow>();

        foreach (var eventToShow in eventsToShow)

        {

            eventManagerSaveState.eventsToShow.Add(eventToShow);

        }

        eventManagerSaveState.eventsAlreadyActivated = new List<WorldEvent>();

        foreach (var worldEvent in this.AllEvents.Values)

        {

            if (worldEvent.applyOnlyOnce)

            {

                eventManagerSaveState.eventsAlreadyActivated.Add(worldEvent);

            }

        }

        return eventManagerSaveState;

    }



    /// <summary>
    /// Each list is replaced by a new list built from the save state. NGO pools are restored only
    /// when the NGO DLC is available. Scheduled entries are rebuilt with Copy, and those whose
    /// event could not be resolved are dropped. Entries already activated and with a resolved
    /// player are activated again with their end day. CopyNeutralization runs after ActivateOption
    /// because a new entry's modifier list starts empty, so saved values can only match modifiers
    /// present after activation.
    /// </summary>
    public void LoadValues(EventManagerSaveState source)

    {

        outsideCheckingList.Clear();

        outsideCheckingList = new List<WorldEvent>(source.outsideEventsList);

        randomCheckingList.Clear();

        randomCheckingList = new List<WorldEvent>(source.randomEventList);

        scenarioCheckingList.Clear();

        scenarioCheckingList = new List<WorldEvent>(source.scenarioEventList);



        if (DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO))

        {

            NgoTriggerEvents.Clear();

            ngoTriggerEvents = new List<NgoEvent>(source.ngoTriggerEvents);

            NgoRandomEvents.Clear();

            ngoRandomEvents = new List<NgoEvent>(source.ngoRandomEvents);

        }

        delayedEventsToShow.Clear();

        delayedEventsToShow = new List<EventToShow>(source.delayedEvents);

        eventsToShow.Clear();

        for (int i = 0; i < source.eventsToShow.Count; i++)

        {

            eventsToShow.Enqueue(source.eventsToShow[i]);

        }



        eventToInplement.Clear();

        for (int i = 0; i < source.eventsToInplement.Count; i++)

        {

            EventToInplement eventToInplement = new EventToInplement();

            eventToInplement.Copy(source.eventsToInplement[i]);



            if (eventToInplement.wEvent == null)

            {

                continue;

            }

            this.eventToInplement.Add(eventToInplement);

            if (eventToInplement.wasActivated

                 && eventToInplement.PlayerToUse != null

                 && eventToInplement.wEvent != null)

            {

                eventToInplement.wEvent.SelectedTargets = eventToInplement.SelectedTargets;



                if (eventToInplement.IsDoubleTargetEvent)

                {

                    // Before re-activation, the stored targets are written onto the option so
                    // double-target effects use the saved players; the index is checked against
                    // the option count first.
                    if (eventToInplement.optionId < eventToInplement.wEvent.options.Count)

                    {



                        WorldEventOption option = eventToInplement.wEvent.options[eventToInplement.optionId];

                        option.IsDoubleTargetOption = true;

                        option.TargetPlayer = eventToInplement.TargetPlayer;

                        option.SecondaryTargetPlayer = eventToInplement.SecondaryTargetPlayer;

                    }

                }



                eventToInplement.wEvent.ActivateOption(eventToInplement.optionId,

                                                                eventToInplement.PlayerToUse,

                                                                eventToInplement.NeutralizeModifiers,

                                                                true,

                                                                eventToInplement.dayWhenBeEnded);

                eventToInplement.wasActivated = true;

                eventToInplement.CopyNeutralization(source.eventsToInplement[i]);

            }

        }

    }



    public void SaveState(BinaryWriter bw)

    {

    }



    public void LoadState(BinaryReader br)

    {

    }

}
