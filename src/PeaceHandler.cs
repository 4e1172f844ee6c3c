/*
 * Tracks timed peace agreements between pairs of players, counts them down one day per Tick, and
 * shows the queued peace propositions one at a time. Each Tick decrements every active Peace and
 * removes the ones that have run out, sending an end-of-peace hint for each pair. After that it
 * hands at most one queued PeaceNegotiation to the negotiation window. The active list and the
 * proposition queue are saved and restored in two ways: by key/value SerializationInfo entries and
 * by a positional BinaryReader/BinaryWriter stream, whose read order must match its write order.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic; 

[Serializable()]
public class PeaceHandler : ITick, ISerializable
{
    public enum EPeaceType
    {
        AFTER_WAR,
        NON_AGGRESSION_PACT,
    }

    /// <summary>
    /// One agreement between two players. Key is the first side and Value is the second, exposed as
    /// PlayerA and PlayerB. The agreement expires once its remaining duration reaches zero or
    /// below.
    /// </summary>
    public class Peace : Pair<GlobalPlayer, GlobalPlayer>
    {
        private EPeaceType peaceType;
        private int duration;
        private int endDay;

        /// <summary>
        /// A negative endDay means no end day was given, so it becomes the current timer value plus
        /// duration. For example, time 100 with duration 30 gives day 130. A loaded endDay of zero
        /// or more is kept as it is.
        /// </summary>
        public Peace(GlobalPlayer leftSide, GlobalPlayer rightSide, int duration, int endDay = -1, EPeaceType peaceType = EPeaceType.AFTER_WAR):base(leftSide ,rightSide)
        {
            PeaceType = peaceType;
            this.duration = duration;
            if (endDay < 0)
            {
                this.endDay = GlobalManager.Instance.timer.GetCurentTime() + duration;
            }
            else
            {
                this.endDay = endDay;
            }
        }

        public EPeaceType PeaceType
        {
            get { return peaceType; }
            set { peaceType = value; }
        }

        public int Duration
        {
            get { return duration; }
            // Setting the duration does not recompute endDay, so EndDay still holds the value
            // fixed at construction.
            set
            {
                duration = value;
            }
        }

        public int EndDay
        {
            get
            {
                return endDay;
            }
        }

        public bool PeaceExpired
        {
            get { return duration <= 0; }
        }

        public GlobalPlayer PlayerA
        {
            get { return Key; }
        }

        public GlobalPlayer PlayerB
        {
            get { return Value; }
        }

        public bool ContainsSide(GlobalPlayer side)
        {
            return Key == side || Value == side;
        }

        public bool ContainsSide(Block block)
        {
            if(block == null)
            {
                return false;
            }
            // Compares references, so only the same block instance counts as a match.
            return Key.MemberOfBlock == block || Value.MemberOfBlock == block;
        }

        /// <summary>
        /// Called once per Tick. A peace that starts with duration 1 reaches 0 on its first tick
        /// and reports itself as expired.
        /// </summary>
        public bool DecreaseDay()
        {
            duration--;

            return PeaceExpired;
        }
    }

    private const string PEACE_NR = "PEACE_NR";

    /// <summary>
    /// Per-peace key templates for SerializationInfo. The index is filled into {0}, so the first
    /// peace uses keys like "PLAYER_A_ID0" and "DURATION0".
    /// </summary>
    private const string PLAYER_A = "PLAYER_A_ID{0}";
    private const string PLAYER_B = "PLAYER_B_ID{0}";
    private const string DURATION = "DURATION{0}";
    private const string END_DAY = "END_DAY{0}";
    private const string PEACE_TYPE = "PEACE_TYPE{0}";

    private const string PEACE_QUEUE_NR = "PEACE_QUEUE_NR";
    private const string PEACE_QUEUE = "PEACE_QUEUE_{0}";

    /// <summary>
    /// Agreements that are currently active, in the order they were added. Both the serializer and
    /// the binary writer walk this list in order.
    /// </summary>
    private List<Peace> peaceList = new List<Peace>();
    /// <summary>
    /// Scratch list used only inside Tick to stop duplicate end-of-peace hints within a single
    /// tick. It is cleared before and after each use.
    /// </summary>
    private List<Peace> removedPeaceList = new List<Peace>();
    /// <summary>
    /// Propositions waiting to be shown. Tick dequeues at most one per call, so they appear one
    /// after another in arrival order.
    /// </summary>
    private Queue<PeaceNegotiation> peacePropositionQueue = new Queue<PeaceNegotiation>();

    public PeaceHandler()
    {
        
    }

    /// <summary>
    /// Rebuilds the handler from its SerializationInfo entries, so player IDs must resolve through
    /// GlobalManager.Instance.Countries by the time this runs. A peace whose player ID no longer
    /// resolves to a player is dropped.
    /// </summary>
    public PeaceHandler(SerializationInfo info, StreamingContext context)
    {
        var globalData = GlobalManager.Instance.Countries;
        int peaceCount = info.GetInt32(PEACE_NR);
        for (int i = 0; i < peaceCount; i++)
        {
            var propertyIndex = i.ToString();

            GlobalPlayer playesA = globalData.GetPlayerFromId(info.GetInt32(string.Format(PLAYER_A, propertyIndex)));
            GlobalPlayer playerB = globalData.GetPlayerFromId(info.GetInt32(string.Format(PLAYER_B, propertyIndex)));
            int duration = info.GetInt32(string.Format(DURATION, propertyIndex));
            int endDay = info.GetInt32(string.Format(END_DAY, propertyIndex));
            EPeaceType peaceType;
            // When no PEACE_TYPE entry exists for this index, GetValue throws
            // SerializationException, and the peace falls back to AFTER_WAR.
            try
            {
                peaceType = (EPeaceType)info.GetValue(string.Format(PEACE_TYPE, propertyIndex), typeof(EPeaceType));
            }
            catch (SerializationException)
            {
                peaceType = EPeaceType.AFTER_WAR;
            }
            
            if (playesA != null && playerB != null)
            {
                Peace newPeace = new Peace(playesA, playerB, duration, endDay, peaceType);
                peaceList.Add(newPeace);
            }
        }

        int queueCount = info.GetInt32(PEACE_QUEUE_NR);
        for (int i = 0; i < queueCount; i++)
        {
            var propertyIndex = i.ToString();
            PeaceNegotiation peaceNegotiation = (PeaceNegotiation)info.GetValue(string.Format(PEACE_QUEUE, propertyIndex), typeof(PeaceNegotiation));
            peacePropositionQueue.Enqueue(peaceNegotiation);
        }
    }

    NotificationCenter GameNotifications
    {
        get { return GlobalManager.Instance.notificationCenter; }
    }

    CountriesProvider Countries
    {
        get { return GlobalManager.Instance.Countries; }
    }

    UnityUiRoot UiRoot
    {
        get { return UnityUiRoot.Instance; }
    }

    public void Tick()
    {
        removedPeaceList.Clear();
        // Walks the list backwards so RemoveAt(i) never shifts an element that has not been
        // visited yet.
        for (int i = peaceList.Count - 1; i >= 0; i--)
        {
            Peace currentPeace = peaceList[i];

            if (currentPeace.Key == null || currentPeace.Value == null)
            {
                peaceList.RemoveAt(i);
                continue;
            }

            // DecreaseDay has a side effect: the duration drops by one whether or not the peace is
            // about to be removed.
            if (currentPeace.DecreaseDay())
            {
                GlobalPlayer firstCountry = currentPeace.Key;
                GlobalPlayer seconderCountry = currentPeace.Value;

                if(firstCountry != null && seconderCountry != null)
                {

                    // When several peaces between the same countries or their blocks expire on the
                    // same tick, only the first one produces a hint. Every one of them is still
                    // removed below.
                    if(!PeaceInfoAlreadyShown(firstCountry, seconderCountry, removedPeaceList))
                    {
                        removedPeaceList.Add(currentPeace);

                        AddNewHint(currentPeace, GameNotifications.HintsLocalizationKeys.EndOfPeace, currentPeace.PeaceType);
                    }
                }

                peaceList.RemoveAt(i);
            }
        }

        // Cleared again so the scratch list holds no Peace references between ticks.
        removedPeaceList.Clear();

        if(peacePropositionQueue.Count > 0)
        {
            UiBaseWindow window = UiRoot.WindowsManager.CurrentVisibleWindow;
            // A proposition is shown only when no window is open or the running-theatre window is
            // the visible one. Otherwise it stays queued for a later tick.
            if (window == null || window == UiRoot.RunningTheatreWindow)
            {
                var peaceProp = peacePropositionQueue.Dequeue();
                var negotiationWindow = UiRoot.PeaceNegotiationWindow;

                // Which window method is used depends on who proposed the peace: a human proposer
                // gets the negotiation window, and an AI proposer gets the AI proposition window.
                if(peaceProp.PlayerPeaceProposer.IsHumanPlayer)
                {
                    negotiationWindow.ShowPeaceNegotiationWindow(peaceProp);
                }
                else
                {
                    negotiationWindow.ShowPeacePropositionCretedByAIWindow(peaceProp);
                }
            }
        }
    }

    bool PeaceInfoAlreadyShown(GlobalPlayer leftSide, GlobalPlayer rightSide, List<Peace> listToCheck)
    {
        // An already-notified peace counts as a match if it covers both countries directly, both
        // of their blocks, or one country and the other's block. ContainsSide(Block) returns false
        // for a null block, so countries without a block can only match directly.
        var same = listToCheck.Find(p => (p.ContainsSide(leftSide) && p.ContainsSide(rightSide))
                              || (p.ContainsSide(leftSide.MemberOfBlock) && p.ContainsSide(rightSide.MemberOfBlock))
                              || (p.ContainsSide(leftSide) && p.ContainsSide(rightSide.MemberOfBlock) || (p.ContainsSide(leftSide.MemberOfBlock) && p.ContainsSide(rightSide))));
        return same != null;
    }

    public void GetPlayerPeace(GlobalPlayer player, List<Peace> result)
    {
        // The caller owns the result list. It is cleared first, so the caller can reuse one list
        // across calls.
        result.Clear();
        for (int i = 0; i < peaceList.Count; i++)
        {
            Peace currentPeace = peaceList[i];
            if (currentPeace.ContainsSide(player))
            {
                result.Add(currentPeace);
            }
        }
    }

    public void PushPeaceProposition(PeaceNegotiation peaceNegotiation)
    {
        peacePropositionQueue.Enqueue(peaceNegotiation);
    }

    public void RemovePeaceBetween(GlobalPlayer leftSide, GlobalPlayer rightSide, PeaceHandler.EPeaceType peaceType)
    {
        Peace peace = GetPeaceBetween(leftSide, rightSide, peaceType);
        if (peace != null)
        {
            peaceList.Remove(peace);
            // The detached peace is also marked expired by its duration, so any caller still
            // holding it sees PeaceExpired as true.
            peace.Duration = -1;
            peace = null;
        }
    }

    public void RemovePeace(PeaceHandler.Peace peaceToRemove)
    {
        if (peaceToRemove != null)
        {
            peaceList.Remove(peaceToRemove);
        }
    }

    public void SetPeaceBetween(GlobalPlayer leftSide, GlobalPlayer rightSide, bool showNotification, PeaceHandler.EPeaceType peaceType)
    {
        // Uses the war settings' maxPeaceDuration as the length of the peace.
        SetPeaceBetween(leftSide, rightSide, GlobalManager.Instance.war.maxPeaceDuration, showNotification, peaceType);
    }

    public void SetPeaceBetween(GlobalPlayer leftSide, GlobalPlayer rightSide, int daysDuration, bool showNotification, PeaceHandler.EPeaceType peaceType = PeaceHandler.EPeaceType.AFTER_WAR)
    {
        // Nothing happens when either side is missing or its NoneExist flag is set.
        if (leftSide == null || leftSide.NoneExist || rightSide == null || rightSide.NoneExist)
        {
            return;
        }
        Peace currentPeace = GetPeaceBetween(leftSide, rightSide, peaceType);
        if (currentPeace != null)
        {
            // An existing non-aggression pact keeps its remaining duration. An existing peace of
            // any other type has its countdown restarted at daysDuration.
            if (peaceType != PeaceHandler.EPeaceType.NON_AGGRESSION_PACT)
            {
                currentPeace.Duration = daysDuration;
            }
        }
        else
        {
            currentPeace = new Peace(leftSide, rightSide, daysDuration, -1, peaceType);
            peaceList.Add(currentPeace);
        }
        if (showNotification)
        {
            // The hint is sent for both new and refreshed peaces. AddNewHint is called here
            // without a type, so its AFTER_WAR default applies, and block names are used wherever
            // a side belongs to a block.
            AddNewHint(currentPeace, GameNotifications.HintsLocalizationKeys.NewPeace);
        }
    }

    public Peace GetPeaceBetween(GlobalPlayer leftSide, GlobalPlayer rightSide, PeaceHandler.EPeaceType peaceType)
    {
        for (int i = 0; i < peaceList.Count; i++)
        {
            Peace currentPeace = peaceList[i];
            if (CheckPeaceSides(leftSide, rightSide, currentPeace) && currentPeace.PeaceType == peaceType)
            {
                return currentPeace;
            }
        }
        return null;
    }

    private bool CheckPeaceSides(GlobalPlayer leftSide, GlobalPlayer rightSide, Peace peace)
    {
        bool sameSides = true;
        // The order of the sides does not matter. This is true only when the peace contains both
        // sides. If leftSide equals rightSide, any peace that includes that player matches.
        bool leftContains = peace.ContainsSide(leftSide);
        bool rightContains = peace.ContainsSide(rightSide);

        return rightContains && (leftContains == sameSides);
    }

    private void AddNewHint(Peace currentPeace, string messageKey, EPeaceType peaceType = EPeaceType.AFTER_WAR)
    {
        GlobalPlayer firstCountry = currentPeace.Key;
        GlobalPlayer seconderCountry = currentPeace.Value;
        Block firstBlock = firstCountry.MemberOfBlock;
        Block seconderBlock = seconderCountry.MemberOfBlock;

        // For AFTER_WAR hints, a side that belongs to a block is named by its block name.
        // Otherwise the country's interialName is used.
        string firstCountryName = firstBlock != null && peaceType == EPeaceType.AFTER_WAR ? firstBlock.BlockName : firstCountry.Country.interialName;
        string seconderCountryName = seconderBlock != null && peaceType == EPeaceType.AFTER_WAR ? seconderBlock.BlockName : seconderCountry.Country.interialName;

        if (firstCountry != null && seconderCountry != null)
        {
            HintNotification hint = new HintNotification(messageKey, firstCountryName, seconderCountryName);
            GameNotifications.PushNotification(hint);
        }
    }

    #region Build in serialization

    /// <summary>
    /// Copies only the active peaces, and the two handlers then share the same Peace instances. The
    /// proposition queue is not copied.
    /// </summary>
    public void LoadValues(PeaceHandler source)
    {
        peaceList.Clear();
        for (int i = 0; i < source.peaceList.Count; i++)
        {
            peaceList.Add(source.peaceList[i]);
        }
    }

    /// <summary>
    /// Reads in exactly the order SaveObject writes. First comes the peace count, then for each
    /// peace: player A ID, player B ID, duration, end day, and type as an int. After that come the
    /// queue count and the entries each PeaceNegotiation reads for itself.
    /// </summary>
    internal void LoadObject(System.IO.BinaryReader reader)
    {
        var globalData = GlobalManager.Instance.Countries;
        int peaceCount = reader.ReadInt32();
        for (int i = 0; i < peaceCount; i++)
        {
            GlobalPlayer playesA = globalData.GetPlayerFromId(reader.ReadInt32());
            GlobalPlayer playerB = globalData.GetPlayerFromId(reader.ReadInt32());
            int duration = reader.ReadInt32();
            int endDay = reader.ReadInt32();
            EPeaceType peaceType;
            try
            {
                peaceType = (EPeaceType)reader.ReadInt32();
            }
            catch (SerializationException)
            {
                peaceType = EPeaceType.AFTER_WAR;
            }

            if (playesA != null && playerB != null)
            {
                Peace newPeace = new Peace(playesA, playerB, duration, endDay, peaceType);
                peaceList.Add(newPeace);
            }
        }

        int queueCount = reader.ReadInt32();
        for (int i = 0; i < queueCount; i++)
        {
            // Each negotiation reads its own fields from the stream, so its LoadObject must
            // consume exactly what its SaveObject wrote. Otherwise everything after it is misread.
            PeaceNegotiation peaceNegotiation = new PeaceNegotiation();
            peaceNegotiation.LoadObject(reader);
            peacePropositionQueue.Enqueue(peaceNegotiation);
        }
    }

    /// <summary>
    /// Writes PEACE_NR followed by one set of indexed keys per peace, and PEACE_QUEUE_NR followed
    /// by one PEACE_QUEUE_i entry per queued negotiation. The deserializing constructor reads back
    /// the same key names.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(PEACE_NR, peaceList.Count);

        for (int i = 0; i < peaceList.Count; i++)
        {
            Peace currentPeace = peaceList[i];
            var propertyIndex = i.ToString();

            info.AddValue(string.Format(PLAYER_A, propertyIndex), currentPeace.PlayerA.ID);
            info.AddValue(string.Format(PLAYER_B, propertyIndex), currentPeace.PlayerB.ID);
            info.AddValue(string.Format(DURATION, propertyIndex), currentPeace.Duration);
            info.AddValue(string.Format(END_DAY, propertyIndex), currentPeace.EndDay);
            info.AddValue(string.Format(PEACE_TYPE, propertyIndex), currentPeace.PeaceType);
        }

        info.AddValue(PEACE_QUEUE_NR, peacePropositionQueue.Count);
        // Queue<T> cannot be indexed, so a separate counter numbers the entries. The entries are
        // written in dequeue order.
        int queueIndex = 0;
        foreach (var peace in peacePropositionQueue)
        {
            info.AddValue(string.Format(PEACE_QUEUE, queueIndex.ToString()), peace);
            queueIndex++;
        }
    }

    /// <summary>
    /// Writes in the positional layout that LoadObject reads. The type is stored as an int, so
    /// reordering EPeaceType members would change what existing saves load as.
    /// </summary>
    internal void SaveObject(System.IO.BinaryWriter writer)
    {
        writer.Write(peaceList.Count);

        for (int i = 0; i < peaceList.Count; i++)
        {
            Peace currentPeace = peaceList[i];
            writer.Write(currentPeace.PlayerA.ID);
            writer.Write(currentPeace.PlayerB.ID);
            writer.Write(currentPeace.Duration);
            writer.Write(currentPeace.EndDay);
            writer.Write((int)currentPeace.PeaceType);
        }

        writer.Write(peacePropositionQueue.Count);
        foreach (var peace in peacePropositionQueue)
        {
            peace.SaveObject(writer);
        }
    }
    #endregion
}
