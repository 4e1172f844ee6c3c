/*
 * Runs one theatre of war between two sides, from its creation through a waiting period and daily
 * combat updates until one side's score reaches ±ScoreToWinTheatre. The constructor assigns the
 * sides and charges the start cost, TheatreAccept sets the ready day, and Tick starts the theatre
 * on that day and then calls UpdateRunningThetre every tick. The timer registration made at
 * construction or load must be released by OneSideWinTheatre or TheatreStop, and a won theatre
 * passes through both, ending as WasEnded. State persists through two parallel formats,
 * ISerializable and BinaryReader/BinaryWriter, and ReloadReferences must rebuild the player,
 * opponent and AI links after either one.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class TheatreOfWar : ITick, ISerializable
{
    /// <summary>
    /// Win threshold on both sides of zero: Progress at +100 or above is a left-side win, and -100
    /// or below is a right-side win.
    /// </summary>
    public static readonly int ScoreToWinTheatre = 100;
    /// <summary>
    /// The same loop type is passed to AddObjectToUpdate and ReleaseObjectToUpdate, so registration
    /// and release always target the same timer loop.
    /// </summary>
    private static TimerLoop.Type timerLoopType;
    /// <summary>
    /// Keys for the SerializationInfo path; GetObjectData and the serialization constructor must
    /// use identical strings for each value.
    /// </summary>
    private const string PROGRESS = "PROGRESS";
    private const string EXTRA_PROGRESS = "EXTRA_PROGRESS";
    private const string STATE = "STATE";
    private const string PROVINCE_ID = "PROVINCE_ID";
    private const string LEFT_SIDE_PLAYER = "LEFT_SIDE_PLAYER";
    private const string RIGHT_SIDE_PLAYER = "RIGHT_SIDE_PLAYER";
    private const string DAY_TO_EXECUTE = "DAY_TO_EXECUTE";
    private const string DELAYED_TIME = "DELAYED_TIME";
    private const string DAY_WHEN_READY = "DAY_WHEN_READY";
    private const string DAY_WHEN_ACCEPTED = "DAY_WHEN_ACCEPTED";
    private const string DAYS_TO_CHANGE_PROVINCE = "DAYS_TO_CHANGE_PROVINCE";
    private const string DAYS_IN_PROVINCE = "DAYS_IN_PROVINCE";
    private const string STARTING_MONEY_COST = "STARTING_MONEY_COST";
    private const string STARTING_AP_COST = "STARTING_AP_COST";
    private const string CURRENT_DAY = "CURRENT_DAY";
    private const string POPUP_ALREADY_VISIBLE = "POPUP_ALREADY_VISIBLE";

    private const string START_BY_WAR_ATTACKER = "START_BY_WAR_ATTACKER";
    private const string LAST_TIME_OFFENSIVE = "LAST_TIME_OFFENSIVE";


    /// <summary>
    /// Not written by either save path; the War is supplied from outside and is expected to be set
    /// before ReloadReferences runs.
    /// </summary>
    [NonSerialized]
    private War war;
    /// <summary>
    /// Signed score: positive favours the left side and negative favours the right; always assign
    /// through Progress so the event and popups fire.
    /// </summary>
    private int progress;
    /// <summary>
    /// Score added on top of the sum of won operations in UpdateTheatreProgress; it is not
    /// recomputed, so it persists until reset or changed.
    /// </summary>
    private int extraProgress;
    private State state;
    [NonSerialized]
    private PlayerProvince operatingProvince;
    [NonSerialized]
    private TheatreParticipator leftSidePlayer;
    [NonSerialized]
    private TheatreParticipator rightSidePlayer;

    /// <summary>
    /// Days from acceptance to start, kept at least 1 by the DayToExecute setter.
    /// </summary>
    private int dayToExecute = 1;
    /// <summary>
    /// Extra days of waiting added on top of DayToExecute, kept non-negative by its setter.
    /// </summary>
    private int delayedTime;

    /// <summary>
    /// Absolute timer day on which Tick moves an accepted theatre to WasStarted, computed once in
    /// TheatreAccept.
    /// </summary>
    private int dayWhenBeReady;
    private int dayWhenAccept;

    public event Action OnProgressChange;

    /// <summary>
    /// Random stay length for the current operating province; daysInProvince counts up until it is
    /// exceeded.
    /// </summary>
    private int daysToChangeProvince;
    private int daysInProvince;

    /// <summary>
    /// Cost computed at creation and charged to the attacking leader in ordinary wars; stored so it
    /// can be saved and read back.
    /// </summary>
    private int startingMoneyCost;
    private int startingAPCost;

    /// <summary>
    /// Role in the theatre, recomputed each update from the sign of Progress rather than from who
    /// declared the war.
    /// </summary>
    public enum ConflictSide
    {
        Attacker,
        Defender
    }

    /// <summary>
    /// Lifecycle: JustCreated, then WasAccepted via TheatreAccept, then WasStarted on the ready
    /// day. A won theatre becomes WasFinished in OneSideWinTheatre and then WasEnded in
    /// TheatreStop.
    /// </summary>
    public enum State
    {
        JustCreated,
        WasAccepted,
        WasStarted,
        WasEnded,
        WasFinished
    }

    public TheatreOfWar(War theatreWar, ConflictSide sideWhoBeginTheatre)
    {
        // The clock for IsForcedWhitePeaceRequired starts at creation, before any operation has
        // run.
        LastTimeOffensive = GlobalManager.Instance.timer.GetCurentTime();
        GlobalPlayer globalPlayer = GlobalManager.Instance.Player;
        WarManager warManager = GlobalManager.Instance.war;

        // -1 means no score popup has been shown yet, so the first threshold reached always shows
        // one.
        PreviousPopupIndex = -1;

        war = theatreWar; 
        state = State.JustCreated;

        WinnerPopupAlreadyVisible = false;

        // The side that opened the theatre always goes on the left, so positive Progress means
        // that side is ahead.
        WasStartBySideWhoBeginOfWar = sideWhoBeginTheatre == ConflictSide.Attacker;

        if (WasStartBySideWhoBeginOfWar)
        {
            leftSidePlayer = new TheatreParticipator(war.AttackersLider, this);
            rightSidePlayer = new TheatreParticipator(war.DefendersLider, this);
        }
        else
        {
            leftSidePlayer = new TheatreParticipator(war.DefendersLider, this);
            rightSidePlayer = new TheatreParticipator(war.AttackersLider, this);
        }

        // Each participant links to the other; operations and riot support reach the enemy through
        // Opponent.
        rightSidePlayer.Opponent = LeftSidePlayer;
        leftSidePlayer.Opponent = RightSidePlayer;

        // From here on Tick is called by the timer, until the theatre is released on a win or a
        // stop.
        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);

        // The integer cast truncates, and the setter raises the result to at least 1. For example,
        // distance 7.5 at speed 2 gives 3 days, and distance 0.4 gives 0, which becomes 1.
        DayToExecute = (int)(this.War.MinimalDistanceBetween / warManager.armyTravelSpeed);

        startingMoneyCost = warManager.GetWarCreateCostInMoney(war);
        startingAPCost = warManager.GetWarCreateCostInAP(war);

        // Terror wars and internal wars are free; in every other war the attacking leader pays,
        // whichever side opened the theatre.
        if (!this.War.IsTerrorWar && !this.War.IsInternalWar)
        {
            this.War.AttackersLider.Economy.Money.ParameterValue -= StartingMoneyCost;
            this.War.AttackersLider.ActionPoints.ParameterValue -= StartingAPCost;
        }

        // On this first call daysInProvince goes from 0 to 1, which exceeds the initial
        // daysToChangeProvince of 0, so a province is always picked here when both players exist.
        CheckToChangeOperatingProvince();

        // Runs after the operating province has been chosen, so start units are set up once the
        // theatre has a location.
        LeftSidePlayer.SetupStartUnits();
        RightSidePlayer.SetupStartUnits();

        if (this.War.IsPlayerWar)
            GlobalManager.Instance.war.AddCerateTheatreWindowToShow(this);
    }

    public TheatreOfWar()
    {

    }
    /// <summary>
    /// Reads the same keys GetObjectData writes. The participants' Player links and the War are
    /// left for ReloadReferences to rebuild.
    /// </summary>
    public TheatreOfWar(SerializationInfo info, StreamingContext context)
    {
        progress = info.GetInt32(PROGRESS);
        extraProgress = info.GetInt32(EXTRA_PROGRESS);
        state = (State)info.GetValue(STATE, typeof(State));
        WasStartBySideWhoBeginOfWar = info.GetBoolean(START_BY_WAR_ATTACKER);
        string operatingProvinceId = (string)info.GetValue(PROVINCE_ID, typeof(string));
        // Only the id is stored; the province object is looked up again in the current country
        // data.
        operatingProvince = GlobalManager.Instance.Countries.GetPlayerProvinceById(operatingProvinceId);
        leftSidePlayer = (TheatreParticipator)info.GetValue(LEFT_SIDE_PLAYER, typeof(TheatreParticipator));
        rightSidePlayer = (TheatreParticipator)info.GetValue(RIGHT_SIDE_PLAYER, typeof(TheatreParticipator));
        DayToExecute = info.GetInt32(DAY_TO_EXECUTE);
        DelayedTime = info.GetInt32(DELAYED_TIME);
        dayWhenBeReady = info.GetInt32(DAY_WHEN_READY);
        dayWhenAccept = info.GetInt32(DAY_WHEN_ACCEPTED);
        daysToChangeProvince = info.GetInt32(DAYS_TO_CHANGE_PROVINCE);
        daysInProvince = info.GetInt32(DAYS_IN_PROVINCE);
        startingMoneyCost = info.GetInt32(STARTING_MONEY_COST);
        startingAPCost = info.GetInt32(STARTING_AP_COST);
        CurrentDay = info.GetInt32(CURRENT_DAY);
        WinnerPopupAlreadyVisible = info.GetBoolean(POPUP_ALREADY_VISIBLE);
        LastTimeOffensive = info.GetInt32(LAST_TIME_OFFENSIVE);

        // A loaded theatre is registered with the timer again, whatever its saved state; Tick
        // ignores every state except WasAccepted and WasStarted.
        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
    }

    public War War
    {
        get { return war; }
        set { war = value;}
    }
    public int Progress
    {
        get { return progress; }
        set
        {
            // The sign test below uses the old value before it is overwritten.
            bool isValueChanged = progress != value;
            // Unity's Mathf.Sign returns 1 for zero. So moving from 0 to -5 resets the popup
            // index, while moving from 0 to 5 does not; a reset lets the new leader's first
            // threshold show a popup.
            if (UnityEngine.Mathf.Sign(progress) != UnityEngine.Mathf.Sign(value))
            {
                PreviousPopupIndex = -1;
            }


            progress = value;
            // The event fires on every assignment, even when the value is unchanged; only the
            // popup check depends on an actual change.
            if (OnProgressChange != null)
                OnProgressChange();

            if (isValueChanged)
                HandleScoreChangePopup();
        }
    }

    public int ExtraProgress
    {
        get { return extraProgress; }
        set
        {
            extraProgress = value;
        }
    }

    public bool WinByLeftPlayer
    {
        get
        {
            return Progress >= ScoreToWinTheatre;
        }
    }

    public bool WinByRightPlayer
    {
        get
        {
            return Progress <= -ScoreToWinTheatre;
        }
    }

    public float UnitProgress
    {
        get 
        {
            // Maps the score onto 0 to 1 for display. Progress -100 gives 0, 0 gives 0.5, and 50
            // gives 150/200 = 0.75. The value is not clamped, so a score past ±100 falls outside
            // that range.
            return (float)(ScoreToWinTheatre + Progress) / (2 * ScoreToWinTheatre);
        }
    }

    public State TheatreState
    {
        get { return state; }
    }

    public PlayerProvince OperatingProvince
    {
        get
        {
            return operatingProvince;
        }
    }

    public TheatreParticipator LeftSidePlayer
    {
        get
        {
            return leftSidePlayer;
        }
    }

    public TheatreParticipator RightSidePlayer
    {
        get
        {
            return rightSidePlayer;
        }
    }

    public int DayToExecute 
    {
        get
        {
            return dayToExecute;
        }
        private set
        {
            // Clamped here, so both the constructor and the loaders get at least one day.
            dayToExecute = Mathf.Max(1, value);
        }
    }

    public int DelayedTime
    {
        get
        {
            return delayedTime;
        }
        set
        {
            delayedTime = Mathf.Max(0, value);
        }
    }
    public int DayWhenBeReady
    {
        get
        {
            return dayWhenBeReady;
        }
    }
    public int DayWhenAccept
    {
        get
        {
            return dayWhenAccept;
        }
    }

    /// <summary>
    /// Index into the score-interval list of the last score popup shown, or -1; compared in
    /// HandleScoreChangePopup to avoid repeating popups.
    /// </summary>
    private int PreviousPopupIndex { get; set; }

    public int StartingMoneyCost
    {
        get
        {
            return startingMoneyCost;
        }
    }
    public int StartingAPCost
    {
        get
        {
            return startingAPCost;
        }
    }
    public int CurrentDay { get; private set; }
    private bool WinnerPopupAlreadyVisible { get; set; }
    private bool WasStartBySideWhoBeginOfWar { get; set; }

    public int LastTimeOffensive { get; set; }

    /// <summary>
    /// The read order must match SaveObject exactly: progress, extra, state, province id, start
    /// flag, both participants, timing fields, costs, current day, popup flag, last offensive.
    /// </summary>
    internal void LoadObject(BinaryReader reader)
    {
        progress = reader.ReadInt32();
        extraProgress = reader.ReadInt32();
        state = (State)reader.ReadInt32();
        string operatingProvinceId = reader.ReadString();

        operatingProvince = GlobalManager.Instance.Countries.GetPlayerProvinceById(operatingProvinceId);

        WasStartBySideWhoBeginOfWar = reader.ReadBoolean();

        // Each participant reads its own block from the same stream, so its layout must stay in
        // step with TheatreParticipator.SaveObject.
        leftSidePlayer = new TheatreParticipator();
        leftSidePlayer.LoadObject(reader);

        rightSidePlayer = new TheatreParticipator();
        rightSidePlayer.LoadObject(reader);

        DayToExecute = reader.ReadInt32();
        DelayedTime = reader.ReadInt32();
        dayWhenBeReady = reader.ReadInt32();
        dayWhenAccept = reader.ReadInt32();
        daysToChangeProvince = reader.ReadInt32();
        daysInProvince = reader.ReadInt32();

        startingMoneyCost = reader.ReadInt32();
        startingAPCost = reader.ReadInt32();

        CurrentDay = reader.ReadInt32();

        WinnerPopupAlreadyVisible = reader.ReadBoolean();
        LastTimeOffensive = reader.ReadInt32();

        GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
    }

    /// <summary>
    /// Clears won operations before zeroing Progress, so a later UpdateTheatreProgress cannot
    /// restore the old score. Setting Progress still fires OnProgressChange and may show a score
    /// popup.
    /// </summary>
    public void ResetTheatre()
    {
        LeftSidePlayer.OperationsWon.Clear();
        RightSidePlayer.OperationsWon.Clear();

        Progress = 0;
        ExtraProgress = 0;

        if (LeftSidePlayer.CurrentOperation != null)
            LeftSidePlayer.CurrentOperation.StopOperation();

        if (RightSidePlayer.CurrentOperation != null)
            RightSidePlayer.CurrentOperation.StopOperation();
    }

    /// <summary>
    /// Called after loading. The parameter supplies the leaders, while the closing music check and
    /// update read the War property, so that property must already be set.
    /// </summary>
    public void ReloadReferences(War war)
    {
        GlobalPlayer attacker = war.AttackersLider;
        // A human attacker is forced onto the left side, overriding the saved flag.
        if(attacker.IsHumanPlayer)
        {
            WasStartBySideWhoBeginOfWar = true;
        }

        if (WasStartBySideWhoBeginOfWar)
        {
            leftSidePlayer.Player = war.AttackersLider;
            rightSidePlayer.Player = war.DefendersLider;
        }
        else
        {
            leftSidePlayer.Player = war.DefendersLider;
            rightSidePlayer.Player = war.AttackersLider;
        }

        rightSidePlayer.Opponent = LeftSidePlayer;
        leftSidePlayer.Opponent = RightSidePlayer;

        ReloadParticipator(leftSidePlayer);
        ReloadParticipator(rightSidePlayer);

        if (this.War.IsPlayerWar)
            GlobalManager.Instance.SoundManager.SwitchToWarGamplayMusic();

        // Passing true skips transport unit management on this catch-up update; the win checks
        // inside run only if the saved state is WasStarted.
        UpdateRunningThetre(true);
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(PROGRESS, Progress);
        info.AddValue(EXTRA_PROGRESS, ExtraProgress);
        info.AddValue(STATE, state);
        // A missing province is saved as string.Empty instead of null, so the string write never
        // receives null.
        string operatingProvinceId = OperatingProvince != null ? OperatingProvince.Prov.id : string.Empty;
        info.AddValue(PROVINCE_ID, operatingProvinceId);
        info.AddValue(START_BY_WAR_ATTACKER, WasStartBySideWhoBeginOfWar);
        // The participant objects are serialized whole under their keys, not as ids.
        info.AddValue(LEFT_SIDE_PLAYER, leftSidePlayer);
        info.AddValue(RIGHT_SIDE_PLAYER, rightSidePlayer);
        info.AddValue(DAY_TO_EXECUTE, DayToExecute);
        info.AddValue(DELAYED_TIME, DelayedTime);
        info.AddValue(DAY_WHEN_READY, DayWhenBeReady);
        info.AddValue(DAY_WHEN_ACCEPTED, dayWhenAccept);
        info.AddValue(DAYS_TO_CHANGE_PROVINCE, daysToChangeProvince);
        info.AddValue(DAYS_IN_PROVINCE, daysInProvince);
        info.AddValue(STARTING_MONEY_COST, startingMoneyCost);
        info.AddValue(STARTING_AP_COST, startingAPCost);
        info.AddValue(CURRENT_DAY, CurrentDay);
        info.AddValue(POPUP_ALREADY_VISIBLE, WinnerPopupAlreadyVisible);
        info.AddValue(LAST_TIME_OFFENSIVE, LastTimeOffensive);
    }

    /// <summary>
    /// Mirror of LoadObject; any field added here must be read at the same position there.
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {
        writer.Write(Progress);
        writer.Write(ExtraProgress);
        writer.Write((int)state);
        string operatingProvinceId = OperatingProvince != null ? OperatingProvince.Prov.id : string.Empty;
        writer.Write(operatingProvinceId);
        writer.Write(WasStartBySideWhoBeginOfWar);

        leftSidePlayer.SaveObject(writer);
        rightSidePlayer.SaveObject(writer);
        writer.Write(DayToExecute);
        writer.Write(DelayedTime);
        writer.Write(DayWhenBeReady);
        writer.Write(dayWhenAccept);
        writer.Write(daysToChangeProvince);
        writer.Write(daysInProvince);
        writer.Write(startingMoneyCost);
        writer.Write(startingAPCost);
        writer.Write(CurrentDay);

        writer.Write(WinnerPopupAlreadyVisible);
        writer.Write(LastTimeOffensive);
    }

    /// <summary>
    /// Ends the theatre: it clears visuals, recalls units, cancels nuclear preparations aimed at
    /// the opponent, and stops timer ticks. Internal and terror wars end their whole war here.
    /// Ordinary wars are left to the peace negotiation checks at the end.
    /// </summary>
    public void TheatreStop()
    {
        // Calls HandleParticles with allOff set, which removes fire effects from both players when
        // they have at most one running war.
        UpdateTheatreParticlesSides();
        LeftSidePlayer.RecallAllUnitFromTheatre();
        RightSidePlayer.RecallAllUnitFromTheatre();

        if (LeftSidePlayer.Player != null && LeftSidePlayer.Player.NuclearPotential != null)
            LeftSidePlayer.Player.NuclearPotential.ClearAttackPreparation(RightSidePlayer.Player);

        if (RightSidePlayer.Player != null && RightSidePlayer.Player.NuclearPotential != null)
            RightSidePlayer.Player.NuclearPotential.ClearAttackPreparation(LeftSidePlayer.Player);

        GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, timerLoopType);
        

        if(war.IsInternalWar)
        {
            if(LeftSidePlayer.Player != null)
            {
                LeftSidePlayer.Player.RemoveRiot();
            }
            GlobalManager.Instance.war.EndWar(this.War);
        }
        else if (war.IsTerrorWar)
        {
            // The temporary player is captured before the war is removed and ended, so it can
            // still be cleaned up afterwards.
            GlobalPlayer terrorPlayer = RightSidePlayer.Player;
            this.War.RemoveWarFromPlayers();
            GlobalManager.Instance.war.EndWar(this.War);
            if(terrorPlayer != null)
            {
                if (terrorPlayer.IsTemporaryPlayer)
                {
                    GlobalManager.Instance.AI.RemoveAI(terrorPlayer.AIController);
                    GlobalManager.Instance.Countries.RemoveTemporaryGlobalPlayer(terrorPlayer);
                }
            }
        }

        HandleParticles(LeftSidePlayer.Player, RightSidePlayer.Player, true);

        // Set before the loop below so this theatre does not count as still running; peace music
        // plays only if no other theatre of the human player's wars is still active.
        state = State.WasEnded;
        if(this.War.IsPlayerWar)
        {
            War runningWar = null;
            List<War> runningWars = GlobalManager.Instance.Player.RunningWars;
            for (int i = 0; i < runningWars.Count; i++)
            {
                if (runningWars[i].Theatre != null && runningWars[i].Theatre.TheatreState != State.WasEnded)
                {
                    runningWar = runningWars[i];
                }
            }
            if (runningWar == null)
            {
                GlobalManager.Instance.SoundManager.SwitchToPeaceGamplayMusic();
            }
        }
        if (!this.War.IsInternalWar && !war.IsTerrorWar)
        {
            // The AI peace checks run only for the negotiation whose proposer is the player who
            // actually won.
            if (WinByLeftPlayer && this.War.PeaceNegotiationAttacker.PlayerPeaceProposer == LeftSidePlayer.Player)
            {
                this.War.PeaceNegotiationAttacker.CheckAiPlayerProposition();
                this.War.PeaceNegotiationAttacker.CheckAiPlayerOponenetReaction();
            }
            else
                if (WinByRightPlayer && this.War.PeaceNegotiationDefender.PlayerPeaceProposer == RightSidePlayer.Player)
            {
                this.War.PeaceNegotiationDefender.CheckAiPlayerProposition();
                this.War.PeaceNegotiationDefender.CheckAiPlayerOponenetReaction();
            }
        }
    }

    public bool IsPlayerHaveApToStartTheatre()
    {
        // Compares against the stored cost; in ordinary wars the constructor has already deducted
        // it once.
        return this.War.AttackersLider.ActionPoints.ParameterValue >= StartingAPCost;
    }

    /// <summary>
    /// Accepting again is ignored, so the ready day stays fixed. For example, accepted on day 10
    /// with 3 execute days and 2 delayed days, the theatre becomes ready on day 15.
    /// </summary>
    public void TheatreAccept(bool applyCost)
    {
        if(state != State.WasAccepted)
        {
            state = State.WasAccepted;
            dayWhenAccept = GlobalManager.Instance.timer.GetCurentTime();
            dayWhenBeReady = DayWhenAccept + DayToExecute + DelayedTime;
        }
    }

    public void Tick()
    {
        // CurrentDay is refreshed only while waiting; once started it keeps the start day.
        if(state == State.WasAccepted)
        {
            CurrentDay = GlobalManager.Instance.timer.GetCurentTime();
            if (CurrentDay >= DayWhenBeReady)
            {
                // Starting and the first combat update happen on the same tick.
                TheatreStart();
                UpdateRunningThetre();
            }
        }
        else if (state == State.WasStarted)
        {
            UpdateRunningThetre();
        }
    }

    /// <summary>
    /// Swaps the two sides when the human player's block is on the right, so the human's block is
    /// shown on the left. Progress is recomputed because the sign convention flips with the swap;
    /// the Opponent links stay valid since each side still points to the other.
    /// </summary>
    public void UpdateTheatreSides()
    {
        GlobalPlayer globalPlayer = GlobalManager.Instance.Player;
        if (RightSidePlayer.Player.PlayersInBlock.Contains(globalPlayer))
        {
            TheatreParticipator temp = LeftSidePlayer;
            leftSidePlayer = rightSidePlayer;
            rightSidePlayer = temp;
            UpdateTheatreProgress();
        }
    }
    public void UpdateTheatreParticlesSides()
    {
        HandleParticles(LeftSidePlayer.Player, RightSidePlayer.Player, true);
    }

    /// <summary>
    /// True only when the score is exactly 0 and no offensive operation has started for long
    /// enough. For example, now 200, last offensive 150 and a threshold of 40 gives 50 ≥ 40, so the
    /// result is true.
    /// </summary>
    public bool IsForcedWhitePeaceRequired()
    {
        if (Progress != 0)
            return false;
        int now = GlobalManager.Instance.timer.GetCurentTime();
        //get period of time without Offensive operations
        int periodOfTime = now - LastTimeOffensive;

        return periodOfTime >= GlobalManager.Instance.war.ForceAIWhitePeaceAfterTimeWithoutOffensiveOperations;
    }

    /// <summary>
    /// One combat step. It refreshes armies, then operations, then score, roles, transports,
    /// province and upkeep, and only after that checks for a win. Riot support and fire effects are
    /// updated even on the step that ends the theatre.
    /// </summary>
    private void UpdateRunningThetre(bool isLoadGame = false)
    {
        if (LeftSidePlayer.Player == null || RightSidePlayer.Player == null)
            return;

        LeftSidePlayer.CurrentArmy.CheckForUnitInTransfer(false);
        RightSidePlayer.CurrentArmy.CheckForUnitInTransfer(false);

        HandleOperation(LeftSidePlayer.CurrentOperation);
        HandleOperation(RightSidePlayer.CurrentOperation);

        // Finished operations have been moved into OperationsWon by now, so the score includes
        // them on this same step.
        UpdateTheatreProgress();
        UpdateTheatreSide();
        if (!isLoadGame)
        {
            LeftSidePlayer.CurrentArmy.HandleTransportUnitsManagement();
            RightSidePlayer.CurrentArmy.HandleTransportUnitsManagement();
        }

        CheckToChangeOperatingProvince();

        LeftSidePlayer.UpdateUnitsUnkeepCost();
        RightSidePlayer.UpdateUnitsUnkeepCost();

        // The win checks apply only to a running theatre, so a catch-up update on load in another
        // state never ends it.
        if (state == State.WasStarted)
        {
            // OneSideWinTheatre releases the timer and records the winner; TheatreStop then tears
            // down, so the final state is WasEnded.
            if (Progress >= ScoreToWinTheatre)
            {
                OneSideWinTheatre(LeftSidePlayer);
                this.TheatreStop();
            }
            else if (Progress <= -ScoreToWinTheatre)
            {
                OneSideWinTheatre(RightSidePlayer);
                this.TheatreStop();
            }
            // A terror preparation that reaches 100 ends the theatre whatever the score; the win
            // goes to the temporary player's side. If a score win was just handled above, this
            // check is skipped on that tick.
            else if (this.War != null && this.War.CurrentTerrorism != null && this.War.CurrentTerrorism.PreparationProgress >= 100f)
            {
                TheatreParticipator wonOne = LeftSidePlayer.Player.IsTemporaryPlayer ? LeftSidePlayer : RightSidePlayer;
                OneSideWinTheatre(wonOne);
                this.TheatreStop();
            }
        }

        HandleRiotSupport();
        // Fire burns at the capital of the side that is behind: for positive Progress the right
        // side's capital, for negative the left side's. At 0, or at or past ±100, both are
        // switched off.
        if (Progress > 0 && Progress < ScoreToWinTheatre)
        {
            HandleParticles(RightSidePlayer.Player, LeftSidePlayer.Player, false);
        }
        else if (Progress < 0 && Progress > -ScoreToWinTheatre)
        {
            HandleParticles(LeftSidePlayer.Player, RightSidePlayer.Player, false);
        }
        else
            HandleParticles(LeftSidePlayer.Player, RightSidePlayer.Player, true);
    }

    /// <summary>
    /// Recomputes the riot support cost from the opponent's total power limit. It does so only in
    /// internal wars where a human backs the rebels; the rebel side is the right one if it is
    /// temporary, otherwise the left.
    /// </summary>
    public void UpdateRiotSupportCost()
    {
        if(this.War.IsInternalWar)
        {
            TheatreParticipator riotSide = RightSidePlayer.IsTemporaryPlayer ? RightSidePlayer : LeftSidePlayer;
            if (riotSide.IsRiotControlledByHuman)
            {
                int opponentPowerLimit = riotSide.Opponent.Player.Army.ArmyPower.TotalPowerLimit;
                riotSide.RiotSupport.CalculateCurrentCost(opponentPowerLimit);
            }
        }
    }

    /// <summary>
    /// Per-tick counterpart of UpdateRiotSupportCost, with the same side choice and conditions.
    /// </summary>
    private void HandleRiotSupport()
    {
        if (this.War.IsInternalWar)
        {
            TheatreParticipator riotSide = RightSidePlayer.IsTemporaryPlayer ? RightSidePlayer : LeftSidePlayer;
            if (riotSide.IsRiotControlledByHuman)
            {
                int opponentPowerLimit = riotSide.Opponent.Player.Army.ArmyPower.TotalPowerLimit;
                riotSide.RiotSupport.Tick(opponentPowerLimit);
            }
        }
    }

    /// <summary>
    /// Creates a fire effect at turnOnPlayer's capital if it has none. It removes turnOffPlayer's
    /// effect only when that player has at most one running war, so fire from another war is kept.
    /// With allOff, it calls itself once with the roles swapped, so both players are switched off
    /// and none is switched on.
    /// </summary>
    private void HandleParticles(GlobalPlayer turnOnPlayer, GlobalPlayer turnOffPlayer, bool allOff, bool secondPass = false)
    {
        if (ParticleManager.Instance == null || turnOnPlayer == null || turnOffPlayer == null)
            return;
        if (!allOff && turnOnPlayer.WarParticleEffect == null && turnOnPlayer.CapialProvince != null)
        {
            turnOnPlayer.WarParticleEffect = ParticleManager.Instance.SpawnEffect(ParticleManager.EffectType.Fire, turnOnPlayer.CapialProvince.Pos);
        }
        if (turnOffPlayer.WarParticleEffect != null && (turnOffPlayer.RunningWars.Count <= 1))
        {
            ParticleManager.Instance.RemoveEffect(turnOffPlayer.WarParticleEffect);
            turnOffPlayer.WarParticleEffect = null;
        }

        if (allOff && !secondPass)
        {
            HandleParticles(turnOffPlayer, turnOnPlayer, true, true);
        }
    }

    public void StartOperation(Operation operationDefinition, TheatreParticipator theatreParticipator)
    {

        // A side can run only one operation at a time; a second request while one is active is
        // ignored.
        if (theatreParticipator.CurrentOperation == null && LeftSidePlayer.Player != null && RightSidePlayer != null)
        {
            // Only non-static operations count as offensives and reset the white-peace clock.
            if(!operationDefinition.isStaticOperation)
                LastTimeOffensive = GlobalManager.Instance.timer.GetCurentTime();
            theatreParticipator.CurrentOperation = new OperationOfWar(operationDefinition, this, theatreParticipator);
        }
    }

    /// <summary>
    /// Clears whichever side holds this exact operation; if neither does, nothing changes.
    /// </summary>
    public void StopOperation(OperationOfWar operation)
    {
        if (LeftSidePlayer.CurrentOperation == operation)
        {
            LeftSidePlayer.CurrentOperation = null;
        }
        else if (RightSidePlayer.CurrentOperation == operation)
        {
            RightSidePlayer.CurrentOperation = null;
        }
    }

    /// <summary>
    /// An exact player match is checked first, then block membership, with the left side taking
    /// precedence. It returns null if the player belongs to neither.
    /// </summary>
    public TheatreParticipator GetParticipator(GlobalPlayer player)
    {

        if (LeftSidePlayer.Player == player)
        {
            return LeftSidePlayer;
        }

        if (RightSidePlayer.Player == player)
        {
            return RightSidePlayer;
        }

        return FindParticipator(player);
    }

    /// <summary>
    /// Builds the union of both sides' available operations, adding the opponent's ones only when
    /// missing. It maps each operation to the advantage percentage of this participant over its
    /// opponent.
    /// </summary>
    public Dictionary<Operation, float> GetForcesPowerRatio(TheatreParticipator theatreParticipator)
    {
        Dictionary<Operation, float> operationAndRatio = new Dictionary<Operation, float>();
        TheatreParticipator theatreOpponent = theatreParticipator.Opponent;

        List<TheatreUnits> participatorUnits = theatreParticipator.CurrentArmy.GetTheatreUnits();
        List<TheatreUnits> oponentUnits = theatreOpponent.CurrentArmy.GetTheatreUnits();

        List<Operation> operationsList = theatreParticipator.GetAvailableOperations();
        MergeOperationLists(theatreOpponent.GetAvailableOperations(), operationsList);

        for (int i = 0; i < operationsList.Count; i++)
        {
            Pair<int, int> value = operationsList[i].CalculateForcesRatio(theatreParticipator, theatreOpponent, false);
            float ratio = operationsList[i].GetAdvantagePercentage(value);

            operationAndRatio.Add(operationsList[i], ratio);
        }

        return operationAndRatio;
    }

    /// <summary>
    /// Returns the score from this participant's point of view. The right side gets the negated
    /// Progress, and the result is clamped to ±100. For example, Progress 120 gives the right side
    /// -100. Null or an unknown participant gives 0.
    /// </summary>
    public int GetProgressForParticipator(TheatreParticipator player)
    {
        int theatreProgress = 0;
        if (player == null)
            return theatreProgress;

        if (player == LeftSidePlayer)
            theatreProgress = Progress;
        else if (player == RightSidePlayer)
            theatreProgress = Progress * -1;
        return Mathf.Clamp(theatreProgress, -ScoreToWinTheatre, ScoreToWinTheatre);
    }

    /// <summary>
    /// Recomputes the score, stops ticks and marks the theatre finished before checking the
    /// players. So even when a player is missing, the state is WasFinished and FinishTheatre has
    /// run.
    /// </summary>
    public void OneSideWinTheatre(TheatreParticipator playerWhoWin)
    {
        UpdateTheatreProgress();
        GlobalPlayer winner = playerWhoWin.Player;
        GlobalPlayer loser = playerWhoWin.Opponent.Player;

        GlobalManager.Instance.timer.ReleaseObjectToUpdate(this, timerLoopType);

        state = State.WasFinished;
        this.War.FinishTheatre();
        
        if (winner == null || loser == null)
            return;

        if (this.War.IsInternalWar)
        {
            RiotManager riotManager = GlobalManager.Instance.riot;
            // rebel AI or rebel(support) wins civil war 
           
            if (winner.IsTemporaryPlayer)
            {
                if (playerWhoWin.IsRiotControlledByHuman)
                    riotManager.TriggerWinAsSupportedRiot(this.War);
                else
                    riotManager.TriggerLose(this.War);
            }
            // AI or rebel(support) lose civil war  
            else
            {
                // The rebels lost: a human backer gets a loss popup with the theatre window locked
                // until it is closed; otherwise the riot manager records a win.
                if (playerWhoWin.Opponent.IsRiotControlledByHuman)
                {
                    UiRunningTheatreView theatreWindow = UnityUiRoot.Instance.RunningTheatreWindow;
                    if (theatreWindow.IsWindowVisible)
                        theatreWindow.IsLocked = true;
                    string tittle = LanguageManager.Instance.GetValue("WAR");
                    string message = LanguageManager.Instance.GetValue("SUPPORT_RIOT_THEATRE_LOSE");
                    UnityUiRoot.Instance.PopupWindow.ShowOkPopup(ClosePopupAction, tittle, message, UiPopupSetupManager.PopupType.operationWin, true);
                }
                else
                    riotManager.TriggerWin(this.War);
            }
                
        }

        if (this.War.IsPlayerWar)
        {
            // The flag makes sure the result popup or terror outcome fires only once per theatre,
            // and it is saved with the game.
            if (!WinnerPopupAlreadyVisible)
            {
                if (!this.War.IsInternalWar && (!this.War.IsTerrorWar || this.War.CurrentTerrorism == null))
                {
                    HandlePopup(playerWhoWin, playerWhoWin.Opponent);
                }
                else if (this.War.IsTerrorWar && war.CurrentTerrorism != null)
                {
                    // Against terrorists, a win triggers on the loser's first province and a loss
                    // triggers an attack on the winner's first province; both assume the player
                    // has at least one province.
                    if(!playerWhoWin.Player.IsTemporaryPlayer)
                        this.War.CurrentTerrorism.CurrentTerrorismManager.TriggerWinAgainstTerror(playerWhoWin.Opponent.Player.Provinces[0]);
                    else
                        this.War.CurrentTerrorism.CurrentTerrorismManager.TriggerAttack(playerWhoWin.Player.Provinces[0]);
                }
          
                WinnerPopupAlreadyVisible = true;
            }
        }
        // Peace handling and the configured after-win event apply only when neither side is a
        // temporary player.
        if (!winner.IsTemporaryPlayer && !loser.IsTemporaryPlayer)
        {
            AIPlayer aiPlayer = winner.AIController;
            if (!winner.IsHumanPlayer && aiPlayer != null)
            {
                ActionHandler handler = aiPlayer.GetHandler(ActionHandler.Type.PeaceNegotiationsHandler);
                if (handler != null && handler is PeaceNegotiationsHandler)
                {
                    PeaceNegotiationsHandler peaceHandler = handler as PeaceNegotiationsHandler;
                    peaceHandler.HandleWarsList(true);
                }
            }
            GlobalManager globalManager = GlobalManager.Instance;
            WarManager warManager = globalManager.war;
            if (!string.IsNullOrEmpty(warManager.EventIdToShowAfterWin))
            {

                UiRunningTheatreView theatreWindow = UnityUiRoot.Instance.RunningTheatreWindow;
                WorldEvent worldEvent = globalManager.events.GetEventById(warManager.EventIdToShowAfterWin);
                if (worldEvent != null)
                {
                    // The theatre window is closed first unless the event's hideWindow flag is
                    // set.
                    if (theatreWindow != null && theatreWindow.IsWindowVisible && !worldEvent.hideWindow)
                    {
                        theatreWindow.HideWindow();
                    }
                    globalManager.events.TriggerEvent(warManager.EventIdToShowAfterWin, winner.Country.id, -1, true);
                }
            }
        }
    }

    /// <summary>
    /// Appends only items not already in the destination, keeping the destination's original order
    /// first.
    /// </summary>
    private void MergeOperationLists(List<Operation> source, List<Operation> destination)
    {
        for (int i = 0; i < source.Count; i++)
        {
            if (!destination.Contains(source[i]))
                destination.Add(source[i]);
        }
    }

    private TheatreParticipator FindParticipator(GlobalPlayer player)
    {
        TheatreParticipator theatreParticipator = null;
        if (CheckIfInBlock(LeftSidePlayer, player))
        {
            theatreParticipator = LeftSidePlayer;
        }
        else if (CheckIfInBlock(RightSidePlayer, player))
        {
            theatreParticipator = RightSidePlayer;
        }

        return theatreParticipator;
    }

    /// <summary>
    /// False when the participant or its player is missing, or when that player belongs to no
    /// block.
    /// </summary>
    private bool CheckIfInBlock(TheatreParticipator theatreParticipator, GlobalPlayer player)
    {
        if (theatreParticipator == null || theatreParticipator.Player == null)
            return false;

        Block memberOfBlock = theatreParticipator.Player.MemberOfBlock;
        return memberOfBlock != null ? memberOfBlock.IsPlayerInBlock(player) : false;
    }


    /// <summary>
    /// A finished operation is cleared from its side instead of being updated, freeing the slot for
    /// StartOperation.
    /// </summary>
    private void HandleOperation(OperationOfWar operationToHandle)
    {
        if(operationToHandle != null)
        {
            if (operationToHandle.Finished)
            {
                StopOperation(operationToHandle);
            }
            else
            {
                operationToHandle.UpdateOperation();
            }
        }
    }

    /// <summary>
    /// Called only from Tick on the ready day; for the human player's wars it also opens the
    /// running theatre window.
    /// </summary>
    private void TheatreStart()
    {
        state = State.WasStarted;
        if (this.War.IsPlayerWar)
            UnityUiRoot.Instance.RunningTheatreWindow.Show(this);
    }

    /// <summary>
    /// Score = left wins − right wins + ExtraProgress. For example, left won 20 and 15, right won
    /// 10, and extra is -5, so Progress = 35 − 10 − 5 = 20. It is assigned only when different, so
    /// the event and popup are not triggered without a change.
    /// </summary>
    public void UpdateTheatreProgress()
    {
        int newProgressValue = 0;

        newProgressValue += GetProgressByOperations(LeftSidePlayer.OperationsWon);
        newProgressValue -= GetProgressByOperations(RightSidePlayer.OperationsWon);
        int progressWithExtra = newProgressValue + ExtraProgress;
        if (Progress != progressWithExtra)
            Progress = progressWithExtra;
    }

    private int GetProgressByOperations(List<Operation> operationList)
    {
        int progress = 0;
        for (int i = 0; i < operationList.Count; i++)
        {
            progress += operationList[i].scoreToAddWhenWin;
        }

        return progress;
    }

    /// <summary>
    /// Both sides are reset to Defender, and only the leading side becomes Attacker; at 0 both stay
    /// Defender.
    /// </summary>
    private void UpdateTheatreSide()
    {
        leftSidePlayer.ConflictSide = ConflictSide.Defender;
        rightSidePlayer.ConflictSide = ConflictSide.Defender;
        if (Progress > 0)
        {
            LeftSidePlayer.ConflictSide = ConflictSide.Attacker;
        }
        else if (Progress < 0)
        {
            RightSidePlayer.ConflictSide = ConflictSide.Attacker;
        }
    }

    /// <summary>
    /// Counts one day per call. When the stay has run out, or there is no province, it picks a new
    /// province and a new random stay length.
    /// </summary>
    private void CheckToChangeOperatingProvince()
    {
        if (LeftSidePlayer.Player == null || RightSidePlayer.Player == null)
            return;
        daysInProvince++;
        if (daysInProvince > daysToChangeProvince || OperatingProvince == null)
        {
            bool selectAttacker = true;

            // The province comes from the side that is behind. Positive Progress picks the right
            // side's provinces, negative picks the left side's, and 0 is a coin flip.
            if (Progress > 0)
            {
                selectAttacker = false;
            }
            else if (Progress == 0)
            {
                selectAttacker = UnityEngine.Random.value > 0.5f;
            }

            List<PlayerProvince> selectedPlayersProvinces = null;
            if (selectAttacker)
            {
                selectedPlayersProvinces = LeftSidePlayer.Player.Provinces;
            }
            else
            {
                selectedPlayersProvinces = RightSidePlayer.Player.Provinces;
            }

			// Terror and internal wars always fight in a province of the temporary player,
			// ignoring the choice above. If that player has no provinces, the previous province is
			// kept.
			if(war.IsTerrorWar || war.IsInternalWar)
			{
                GlobalPlayer terrorPlayer = LeftSidePlayer.IsTemporaryPlayer ? LeftSidePlayer.Player : RightSidePlayer.Player;
                List<PlayerProvince> terrorPlayersProvinces = terrorPlayer.Provinces;
                if(terrorPlayersProvinces!=null && terrorPlayersProvinces.Count>0)
                {
                    operatingProvince = terrorPlayersProvinces [UnityEngine.Random.Range(0, terrorPlayersProvinces.Count)];
                }
			}
			else
			{
	            // In ordinary wars, an empty list leaves no province, which makes the next call
	            // pick again.
	            if (selectedPlayersProvinces == null || selectedPlayersProvinces.Count == 0)
	            {
	                operatingProvince = null;
	            }
	            else
	            {
	                operatingProvince = selectedPlayersProvinces[UnityEngine.Random.Range(0, selectedPlayersProvinces.Count)];
	                operatingProvince.SetRandomPorvinceTerrain();
	            }
			}
            // Unity's integer Random.Range excludes the maximum, so the stay is between min and
            // max − 1 days.
            daysToChangeProvince = UnityEngine.Random.Range(GlobalManager.Instance.war.changeProvinceMinDuration, GlobalManager.Instance.war.changeProvinceMaxDuration);
            daysInProvince = 0;


        }
    }

    /// <summary>
    /// Shows a score popup for the human player's wars when their score crosses an interval. It
    /// names the enemy country or, against terrorists, the terrorist name formatted with the
    /// enemy's first province.
    /// </summary>
    private void HandleScoreChangePopup()
    {
        if(this.War != null && this.War.IsPlayerWar)
        {
            GlobalPlayer player = GlobalManager.Instance.Player;
            if (player.AIController == null)
                return;
            TheatreParticipator participator = GetParticipator(player);

            if (participator != null)
            {

                TheatreParticipator enemy = participator.Opponent;
                string friendlyCountry = enemy.Player.Country.interialName;

                int score = GetProgressForParticipator(participator);
                    
                if (enemy.IsTemporaryPlayer && !enemy.Player.IsRiotPlayer)
                {
                    TerrorismManager.TerrorismPreparation terrorismPreparation = this.War.CurrentTerrorism;
                    if (terrorismPreparation != null && terrorismPreparation.CurrentTerrorismManager != null)
                    {
                        string terroristKey = terrorismPreparation.CurrentTerrorismManager.TerroristNameKey;
                        friendlyCountry = string.Format(LanguageManager.Instance.GetValue(terroristKey), enemy.Player.Provinces[0].Prov.interialName);
                    }
                    
                }
                int index = GetPopupIndex(score);
                // A popup shows when rising to a higher interval, or when falling two or more
                // below the last one shown. For example, with a previous index of 2, index 3
                // shows, 1 does not, and 0 does. The index is stored only when a popup shows.
                if (index > PreviousPopupIndex || index < (PreviousPopupIndex - 1))
                {
                    PreviousPopupIndex = index;
                    string messageTittle = LanguageManager.Instance.GetValue("WAR");
                    string message = GlobalManager.Instance.war.TheatreScoreChange;
                    message = LanguageManager.Instance.GetValue(message);
                    message = string.Format(message, friendlyCountry, score.ToString());
                    UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, messageTittle, message, UiPopupSetupManager.PopupType.operationScore, true);
                }
            }
        }
    }

    /// <summary>
    /// Returns the position of the last interval the absolute score reaches, or -1 if it reaches
    /// none. For example, intervals 10, 25, 50 and score -30 give 30, so the index is 1.
    /// </summary>
    private int GetPopupIndex(int score)
    {
        int checkScore = score != 0 ? Mathf.Abs(score) : score;

        List <int> scoreChangeIntervals = GlobalManager.Instance.war.ScoreChangePopupIntervalsHumanAI;
        int prevPopupIndex = -1;
        for(int i = 0; i < scoreChangeIntervals.Count; i++)
        {
            int interval = scoreChangeIntervals[i];
            if (checkScore >= interval)
                prevPopupIndex = i;
        }
        return prevPopupIndex;
    }

    /// <summary>
    /// Picks a won or lost title, using separate keys for civil wars. The message names the side
    /// that is not the human or human-backed one, and the theatre window is locked until
    /// ClosePopupAction runs.
    /// </summary>
    private void HandlePopup(TheatreParticipator winner, TheatreParticipator loser)
    {
        string tittle = string.Empty;
        GlobalPlayer player = GlobalManager.Instance.Player;
        TheatreParticipator participator = GetParticipator(player);
        if (participator == null)
            return;
        bool isNotCivilWar = !participator.CurrentTheatre.War.IsInternalWar;
        WarManager warManager = GlobalManager.Instance.war;
        if (winner == participator)
        {
            
            tittle = isNotCivilWar ? warManager.WonWarKey : warManager.WonAgainstRebels;
        }
        else if (loser == participator)
        {
            tittle = isNotCivilWar ? warManager.LostWarKey : warManager.LostAgainstRebels;
        }

        tittle = LanguageManager.Instance.GetValue(tittle);

        GlobalPlayer wonInstanceOfRebelsOrPlayer = winner.Player.IsHumanPlayer || winner.IsRiotControlledByHuman ? loser.Player : winner.Player;
        string message = LanguageManager.Instance.GetValue(GlobalManager.Instance.war.TheatreAgainstCountryKey);
        message = string.Format(message,wonInstanceOfRebelsOrPlayer.Country.interialName);
        UiRunningTheatreView theatreWindow = UnityUiRoot.Instance.RunningTheatreWindow;
        if (theatreWindow.IsWindowVisible)
            theatreWindow.IsLocked = true;
        UnityUiRoot.Instance.PopupWindow.ShowOkPopup(ClosePopupAction, tittle, message, UiPopupSetupManager.PopupType.rebelWin, true);
    }

    /// <summary>
    /// Unlocks the theatre window when the result popup is dismissed, if the window is still
    /// visible.
    /// </summary>
    private void ClosePopupAction()
    {
        UiRunningTheatreView theatreWindow = UnityUiRoot.Instance.RunningTheatreWindow;
        if (theatreWindow.IsWindowVisible)
            theatreWindow.IsLocked = false;
    }


    /// <summary>
    /// Restores links that the save formats do not keep. A temporary player is found by id and made
    /// the war's defending leader; riot and terror players without AI get their behaviour again.
    /// Theatre links for the operation and army are also set back.
    /// </summary>
    private void ReloadParticipator(TheatreParticipator participator)
    {
        if (participator != null)
        {
            if (participator.Player == null && participator.IsTemporaryPlayer)
            {
                GlobalPlayer temporyPlayer = GlobalManager.Instance.Countries.GetTemoraryPlayerFromId(participator.PlayerId);
                participator.Player = temporyPlayer;
                this.War.DefendersLider = participator.Player;
            }
            if (participator.Player != null && participator.Player.IsRiotPlayer)
            {
                if (participator.Player.AIController == null)
                {
                    AIManager ai = GlobalManager.Instance.AI;
                    ai.SetAIBehaviour(participator.Player.name, ai.riotAIBehaviourObject, true, participator.Player);
                }
            }

			if (war.IsTerrorWar) 
			{
                if (participator.IsTemporaryPlayer)
                {
                    GlobalPlayer terrorPlayer = participator.Player;
                    if (terrorPlayer.AIController == null)
                    {
                        AIManager ai = GlobalManager.Instance.AI;
                        ai.SetAIBehaviour(terrorPlayer.name, ai.terrorismAIBehaviourObject, true, terrorPlayer);
                    }
                }
			}


            participator.CurrentTheatre = this;
            if (participator.CurrentOperation != null)
            {
                participator.CurrentOperation.CurrentTheatre = this;
                participator.CurrentOperation.LoadReferences();
            }
            // The army is pointed back at its owner before loading its references, so they can
            // resolve through the participant.
            participator.CurrentArmy.ArmyOwner = participator;
            participator.CurrentArmy.LoadReferences();

            if(participator.IsRiotControlledByHuman)
            {
                participator.LoadRiotSupportLocalization();
            }
        }
    }
}
