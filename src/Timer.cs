/*
 * Runs the campaign clock as a Unity component: a coroutine advances a day counter and a calendar
 * date once per tick, then starts the child TimerLoop objects that tick registered ITick objects.
 * The speed level picks the tick length from the inspector array, and each speed change is pushed
 * to loops that follow game speed. Run must be called to start the day coroutine, and StartNew or
 * LoadValues must set the date first. SetTimeBeforSave must run before saving, because both save
 * paths write timeProgressAfterLoad rather than the live speed, and Run applies that stored speed
 * on its next call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

public class Timer 
    : MonoBehaviour, iSaver 
{
    /// <summary>
    /// Listeners receive the new level after Pause, Unpause, Run or SetTimeSpeed changes it.
    /// </summary>
    public delegate void ChangeTimeSpeed(TimeLevel level);
    public ChangeTimeSpeed OnChangeTimeSpeed;

    /// <summary>
    /// The numeric value of each level indexes timeProgressLevels, so the inspector array must hold
    /// pause, normal and fast entries in that order.
    /// </summary>
    public enum TimeLevel
    {
        pause,
        normal,
        fast
    }

    [Serializable]
    public class TimeProceessLevel
    {
        public TimeLevel timeLevel;
        public string name = string.Empty;
        /// <summary>
        /// Seconds of real time per game day at this level; the day coroutine waits this long
        /// between ticks.
        /// </summary>
        public float timeScale = 1f;
    }

    #region Fields

    bool isRunning = false;

    DateTime currDate;

    int days;
    int months;
    /// <summary>
    /// Wait in seconds before the next day tick. It is refreshed only for non-pause levels, so
    /// during a pause it keeps the last running level's value.
    /// </summary>
    float timeToNextThick = 1f;

    TimeLevel crTimeProgress;
    [SerializeField]
    TimeProceessLevel[] timeProgressLevels;
    /// <summary>
    /// Speed to return to on Unpause; only levels above pause are honoured there.
    /// </summary>
    TimeLevel prevTimeProgress;

    [SerializeField]
    List<TimerLoop> timerLoops = new List<TimerLoop>();

    /// <summary>
    /// Scene instances cloned from the timerLoops prefabs in Awake; these, not the prefabs, receive
    /// registrations and speed changes.
    /// </summary>
    List<TimerLoop> runningTimerLoops = new List<TimerLoop>();

    /// <summary>
    /// Written by TimerLoop.UpdateElements as a flag: 1 while a loop is ticking its objects, 0
    /// otherwise. Other loops use it to wait.
    /// </summary>
    int busyLoopsNr = 0;

    bool loopRunning = true;

    /// <summary>
    /// Set by UpdateDate to true on the day the date rolls over into a new month, and false on
    /// every other day.
    /// </summary>
    bool currDayIsLastInTheMonth;

    /// <summary>
    /// Speed that Run applies, set from save data or captured by SetTimeBeforSave.
    /// </summary>
    TimeLevel timeProgressAfterLoad;
    #endregion

    #region Properties
    public DateTime CurrDate
    {
        get { return currDate; }
    }

    public bool IsTimeRunning
    {
        get
        {
            return isRunning;
        }
    }

    public bool IsPaused
    {
        get { return crTimeProgress == TimeLevel.pause; }
    }

    public string CurrentDateString
    {
        get
        {
            return string.Format("{0}/{1}/{2}", CurrDate.Day.ToString(), CurrDate.Month.ToString(), CurrDate.Year.ToString());
        }
    }    

    #region Campaign Time

    /// <summary>
    /// in seconds.
    /// 
    /// unfortunately, this is not simple 'gametime'
    /// </summary>
    public float TimeSinceGameStart
    {
        // Counts elapsed days times the normal level's seconds per day; for example 30 days at a
        // scale of 2 give 60.
        get { return days * timeProgressLevels[(int)TimeLevel.normal].timeScale; }
    }

    public int BusyLoopsNr
    {
        get
        {
            return busyLoopsNr;
        }

        set
        {
            busyLoopsNr = value;
        }
    }

    public bool CurrDayIsLastInTheMonth
    {
        get
        {
            return currDayIsLastInTheMonth;
        }
    }

    public TimeLevel CurrentTimeProgress
    {
        get
        {
            return crTimeProgress;
        }
    }

    public int CurrTime
    {
        get
        {
            return days;
        }
    }

    #endregion
    #endregion

    #region Build In Methods

    void Awake()
    {
        loopRunning = true;
        // Keeps the clock and its child loops alive across scene loads.
        DontDestroyOnLoad(this);
        crTimeProgress = TimeLevel.normal;
        timeProgressAfterLoad = crTimeProgress;
        // Set before any loop starts, since StartLoop and StartDayLoop do nothing while timerOwner
        // is null.
        TimerLoop.timerOwner = this;
        for(int i = 0; i < timerLoops.Count;i++)
        {
            var instace = Instantiate<TimerLoop>(timerLoops[i]);
            instace.transform.parent = this.transform;
            runningTimerLoops.Add(instace);
        }
        // Loops that are neither daily nor scenario-start run continuously from here; the others
        // are started by the day coroutine.
        for(int i = 0; i < runningTimerLoops.Count; i++)
        {
            if (!(runningTimerLoops[i].RunOnceByDay || runningTimerLoops[i].StartWhenScenarioStart))
            {
                runningTimerLoops[i].StartLoop();
            }
        }
    }

    #endregion

    #region Public Methods

    public void StartNew()
    {
        // Resets the counters and sets the date to the scenario start; the first tick then makes
        // days 1 and the date one day later.
        days = 0;
        months = 0;
        var scenarios = GlobalManager.Instance.Scenario;
        currDate = new DateTime(scenarios.startYear, scenarios.startMonth, scenarios.startDay);
    }

    public void Pause()
    {
        if (crTimeProgress != TimeLevel.pause)
        {
            prevTimeProgress = crTimeProgress;
            this.SetTimeSpeed(TimeLevel.pause);
            if(OnChangeTimeSpeed != null)
                OnChangeTimeSpeed(crTimeProgress);
        }
    }

    public void Unpause()
    {
        if (crTimeProgress == TimeLevel.pause)
        {
            // If the saved level is pause or was never set, normal speed is used instead.
            if (prevTimeProgress > TimeLevel.pause)
                this.SetTimeSpeed(prevTimeProgress);
            else
                this.SetTimeSpeed(TimeLevel.normal);

            if (OnChangeTimeSpeed != null)
                OnChangeTimeSpeed(crTimeProgress);
        }
    }

    public void Run()
    {
        isRunning = true;
        this.SetTimeSpeed(timeProgressAfterLoad);
        // Starts the day coroutine, which keeps running until OnDestroy sets loopRunning to false.
        StartCoroutine(TimeLoop());
        if (OnChangeTimeSpeed != null)
            OnChangeTimeSpeed(crTimeProgress);
    }

    public void OnDestroy()
    {
        // Ends the day coroutine's while loop and empties every child loop's object list.
        loopRunning = false;
        StopAllCoroutines();
        for (int i = 0; i < runningTimerLoops.Count; i++)
            runningTimerLoops[i].Clear();
    }

    #region SAVE

    /// <summary>
    /// Writes three Int32 values in this order; LoadState reads them back in the same order.
    /// </summary>
    public void SaveState(BinaryWriter bw)
    {
        bw.Write(days);
        bw.Write(months);
        bw.Write((int)(crTimeProgress));
    }

    public void LoadState(BinaryReader br)
    {
        days = br.ReadInt32();
        months = br.ReadInt32();
        crTimeProgress = (TimeLevel)(br.ReadInt32());
        // Reapplies the loaded level so isRunning, the tick length and loop scales match it.
        this.SetTimeSpeed(crTimeProgress);
    }

    public void SetTimeBeforSave()
    {
        timeProgressAfterLoad = crTimeProgress;
    }

    #endregion

    /// <summary>
    /// Only the first running loop with the matching type receives the object; if no loop has that
    /// type, the call has no effect.
    /// </summary>
    public void AddObjectToUpdate(ITick thing, TimerLoop.Type timeLoopType)
    {
        for (int i = 0; i < runningTimerLoops.Count; i++)
        {
            if (runningTimerLoops[i].LoopType == timeLoopType)
            {
                runningTimerLoops[i].AddObjectToUpdate(thing);
                break;
            }
        }
    }

    public void ReleaseObjectToUpdate(ITick thing, TimerLoop.Type timeLoopType)
    {
        for(int i = 0; i < runningTimerLoops.Count;i++)
        {
            if(runningTimerLoops[i].LoopType == timeLoopType)
            {
                runningTimerLoops[i].ReleaseObjectToUpdate(thing);
                break;
            }
        }
    }

    public void SetTimeSpeed(TimeLevel lev)
    {
        int val = (int)lev;
        // Levels outside the inspector array are ignored and leave every setting unchanged.
        if (val >= 0 && val < timeProgressLevels.Length)
        {
            crTimeProgress = lev;

            if (crTimeProgress == TimeLevel.pause)
            {
                isRunning = false;
            }
            else
            {                
                isRunning = true;
                timeToNextThick = timeProgressLevels[(int)crTimeProgress].timeScale;
            }

            if (OnChangeTimeSpeed != null)
                OnChangeTimeSpeed(crTimeProgress);

            // Loops that follow game speed get the seconds-per-day value, which TimerLoop clamps
            // to 0.1–10; others, and every loop while paused, are reset to 1.
            for(int i = 0; i < runningTimerLoops.Count; i++)
            {
                if (runningTimerLoops[i].SynchromizeWithGameLoop && isRunning)
                    runningTimerLoops[i].TimeScale = timeToNextThick;
                else
                    runningTimerLoops[i].TimeScale = 1f;
            }
        }
    }

    public TimeLevel GetTimeSpeed()
    {
        return crTimeProgress;
    }

    public int GetCurentTime()
    {
        return days;
    }

    public int GetCurentTimeInMonths()
    {
        return months;
    }

    public int GetCurentDay()
    {
        return this.CurrDate.Day;
    }

    public int GetCurentMonth()
    {
        return this.CurrDate.Month;
    }

    public int GetCurentYear()
    {
        return this.CurrDate.Year;
    }

    public bool IsIntervalueHit(int value)
    {
        // True on each multiple of value days, for example day 14 with value 7. A value of 0
        // throws DivideByZeroException.
        return days % value == 0;
    }

    public bool IsMonthsIntervalueHit(int value)
    {
        // True only on a month-rollover day when the month count is a multiple of value, for
        // example months 3 with value 3.
        return currDayIsLastInTheMonth && months % value == 0;
    }

    #endregion

    #region Private Methods

    void UpdateDate()
    {
        int mon = CurrDate.Month;
        int year = CurrDate.Year;
        // Comparing months before and after the step detects rollovers, for example 31/1 to 1/2.
        currDate = CurrDate.AddDays(1);
        if (mon != CurrDate.Month)
        {
            months++;
            currDayIsLastInTheMonth = true;
        }
        else
        {
            currDayIsLastInTheMonth = false;
        }

        // After each day step the play-to-date achievements are rechecked, if the achievements
        // manager exists.
        if (AchievementsManager.Instance != null)
        {
            var man = AchievementsManager.Instance;
            man.CheckAchievementsList<AchievementPlayScenarioToDate>(man.PlayScenarioToDateAchievements);
        }
    }

    private DateTime GetStartDate()
    {
        var sce = GlobalManager.Instance.Scenario;
        int year = sce.startYear, month = sce.startMonth, day = sce.startDay;
        return new DateTime(year, month, day); ;
    }
    /// <summary>
    /// Formats the scenario start plus timeInDays as day/month/year; for a start of 1/1/2000, 45
    /// gives 15/2/2000.
    /// </summary>
    public string GetDateInSpecificDay(int timeInDays)
    {
        DateTime start = GetStartDate();        
        start = start.AddDays(timeInDays);
        string outputText = string.Format("{0}/{1}/{2}", start.Day.ToString(), start.Month.ToString(), start.Year.ToString());
        return outputText;
    }

    /// <summary>
    /// Whole days from the current date to the given one, negative for a past date; from 1/1/2000
    /// to 31/1/2000 it returns 30.
    /// </summary>
    public int GetDaysToDate(int year, int month, int day)
    {
        DateTime end = new DateTime(year, month, day);
        TimeSpan timeSpan = end - CurrDate;
        return timeSpan.Days;
    }

    public string GetInSpecificMonth(int timeInMonths)
    {
        DateTime start = GetStartDate();
        start = start.AddMonths(timeInMonths);
        string outputText = string.Format("{0}/{1}/{2}", start.Day.ToString(), start.Month.ToString(), start.Year.ToString());
        return outputText;
    }

    /// <summary>
    /// month is a count of months since the start, as in the months counter. The current date is
    /// moved by the difference, then snapped to the 1st. For example, on 15/3 with months 2 and
    /// month 4, it moves to 15/5, then 1/5, and returns 47.
    /// </summary>
    public int GetDaysToGivenMonth(int month)
    {
        int year = GetCurentYear();
        int crmonth = GetCurentMonth();
        int day = GetCurentDay();
        DateTime curr = new DateTime(year, crmonth, day);

        int curmonth = GetCurentTimeInMonths();
        
        DateTime next = curr.AddMonths(month - curmonth);
        next = new DateTime(next.Year, next.Month, 1);
        int days = Convert.ToInt32((next -curr).TotalDays);
        return days;
    }

    System.Collections.IEnumerator TimeLoop()
    {
        while (loopRunning)
        {
            // The wait happens before the check, so paused time still loops but doesn't add days.
            yield return new WaitForSeconds(timeToNextThick);
            if (isRunning)
            {
                days++;
                UpdateDate();             
               
                for(int i = 0; i < runningTimerLoops.Count;i++)
                {
                    
                    var loop = runningTimerLoops[i];
                    // Daily loops tick once per day. Scenario-start loops are asked to start every
                    // day, but StartLoop's own guard keeps a single coroutine.
                    if (loop.RunOnceByDay)
                    {
                        loop.StartDayLoop();
                    }
                    else if (loop.StartWhenScenarioStart)
                    {
                        loop.StartLoop();
                    }
                                        
                }                
            }
        }
    }   

    #endregion

    #region iSaver

    public void LoadValues(TimeState source)
    {
        // A null state leaves all current values as they are.
        if (source == null)
        {
            return;
        }
        days = source.Days;
        months = source.Months;
        timeProgressAfterLoad = source.TimeProgress;

        // DateTime throws ArgumentOutOfRangeException if the saved day, month and year don't form
        // a valid date.
        currDate = new DateTime(source.CurrentYear, source.CurrentMonth, source.CurrentDay);
    }
    public TimeState GetManagerSaveState()
    {
        //save state - returnes ISerializable object
        TimeState ts = new TimeState()
        {
            Days = days,
            Months = months,

            CurrentDay = GetCurentDay(),
            CurrentMonth = GetCurentMonth(),
            CurrentYear = GetCurentYear(),

            TimeProgress = timeProgressAfterLoad
        };
        return ts;
    }

    #region Binary Serializer

    public void SaveObject(BinaryWriter writer)
    {
        TimeState ts = new TimeState();
        ts.Days = days;
        ts.Months = months;
        ts.CurrentDay = GetCurentDay();
        ts.CurrentMonth = GetCurentMonth();
        ts.CurrentYear = GetCurentYear();
        ts.TimeProgress = timeProgressAfterLoad;

        ts.SaveObject(writer);
    }

    public TimeState LoadObject(BinaryReader reader)
    {
        TimeState ts = new TimeState();
        ts.LoadObject(reader);
        return ts;
    }
    #endregion

    #region Json Serializer - state class
    /// <summary>
    /// Use state class when saving as JSON.
    /// </summary>
    [Serializable]
    public class TimeState : ISerializable
    {
        public TimeState() { }

        /// <summary>
        /// Constructor used by ISerializable deserialization; reads the same keys GetObjectData
        /// writes.
        /// </summary>
        public TimeState(SerializationInfo info, StreamingContext context)
        {
            Days = info.GetInt32(DAYS);
            Months = info.GetInt32(MONTHS);
            CurrentDay = info.GetInt32(CURRENT_DAY);
            CurrentMonth = info.GetInt32(CURRENT_MONTH);
            CurrentYear = info.GetInt32(CURRENT_YEAR);
            TimeProgress = (TimeLevel)info.GetInt32(TIME_LEVEL);

        }

        public int Days { get; set; }
        public int Months { get; set; }
        public int CurrentDay { get; set; }
        public int CurrentMonth { get; set; }
        public int CurrentYear { get; set; }
        public TimeLevel TimeProgress { get; set; }

        private const string DAYS = "DAYS";
        private const string MONTHS = "MONTHS";
        private const string CURRENT_DAY = "CURRENT_DAY";
        private const string CURRENT_MONTH = "CURRENT_MONTH";
        private const string CURRENT_YEAR = "CURRENT_YEAR";
        private const string TIME_LEVEL = "TIME_LEVEL";
        
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(DAYS, Days);
            info.AddValue(MONTHS, Months);
            info.AddValue(CURRENT_DAY, CurrentDay);
            info.AddValue(CURRENT_MONTH, CurrentMonth);
            info.AddValue(CURRENT_YEAR, CurrentYear);
            info.AddValue(TIME_LEVEL, (int)TimeProgress);
        }
    #endregion

        #region Timer Loader & Saver - Binary
        //Binary Loader & Binary saver for Timer Class
        internal void SaveObject(BinaryWriter writer)
        {
            // Six Int32 values in this order; LoadObject must read them in the same order.
            writer.Write(Days);
            writer.Write(Months);
            writer.Write(CurrentDay);
            writer.Write(CurrentMonth);
            writer.Write(CurrentYear);
            writer.Write((int)TimeProgress);
        }

        internal void LoadObject(BinaryReader reader)
        {
            Days = reader.ReadInt32();
            Months = reader.ReadInt32();
            CurrentDay = reader.ReadInt32();
            CurrentMonth = reader.ReadInt32();
            CurrentYear = reader.ReadInt32();
            TimeProgress = (TimeLevel)reader.ReadInt32();
        }
        #endregion
    }

    #endregion

}
