/*
 * Ticks a list of ITick objects for the shared Timer, either on a repeating coroutine or once when
 * the Timer signals a new day. Timer instantiates these loops, routes registrations to them by
 * Type, and sets their time scale on every speed change. Objects are released by nulling their
 * slot, and UpdateElements removes those slots while it ticks the rest.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class TimerLoop : MonoBehaviour
{
    /// <summary>
    /// Number of fixed-update waits a repeating loop spends waiting for another loop to finish
    /// before it ticks anyway.
    /// </summary>
    static int maxChecks = 10;

    public enum Type
    {
        DailyUpdate,
        GuiUpdate,
        RelationUpdate,
        DaylyCountryUpdate,
        ProvincesGui
    }

    [SerializeField]
    bool debugProfilerLogs;

    Stopwatch stopWatch;

    private FileStream fs;

    private StreamWriter stream;

    #region Fields

    bool isRunning = false;

    [SerializeField]
    bool runOnceByDay = true;

    [SerializeField]
    bool startWhenScenarioStart = true;

    [SerializeField]
    Type type;

    [SerializeField]
    float runByDayStartTimeOffest;
   
    [SerializeField]
    float timeInSecondsBetweenUpdate = 0.1f;

    [SerializeField]
    bool pauseWhenGameIsPaused = true;

    [SerializeField]
    bool synchromizeWithGameLoop;

    List<ITick> thingsToUpdate = new List<ITick>();

    /// <summary>
    /// Shared by all loops and set once in Timer.Awake; both start methods return early while it is
    /// null.
    /// </summary>
    public static Timer timerOwner;

    float timeScale = 1f;

    #endregion

    #region Properties

    public Type LoopType
    {
        get
        {
            return type;
        }
    }

    public bool RunOnceByDay
    {
        get
        {
            return runOnceByDay;
        }
    }

    public bool StartWhenScenarioStart
    {
        get
        {
            return startWhenScenarioStart;
        }
    }

    public float TimeInSecondsBetweenUpdate
    {
        get
        {
            // Base interval times the scale; for example 0.1 s with a scale of 2 gives 0.2 s.
            return timeInSecondsBetweenUpdate * timeScale;
        }
    }

    public bool SynchromizeWithGameLoop
    {
        get
        {
            return synchromizeWithGameLoop;
        }
    }

    public float TimeScale
    {
        set
        {
            // Values outside 0.1–10 are clamped, so 20 becomes 10.
            this.timeScale = Mathf.Clamp(value, 0.1f, 10f);
        }
    }

    #endregion

    #region Build-in Methods

    void Start()
    {

    }

    public void OnDestroy()
    {
        StopAllCoroutines();
    }

    #endregion

    #region Public Methods

    public void Clear()
    {
        StopAllCoroutines();
        isRunning = false;
        thingsToUpdate.Clear();
    }

    public void AddObjectToUpdate(ITick thing)
    {
        bool canAdd = true;
        // Duplicates are checked by reference, so an object that is already present is not added
        // again.
        for(int i = 0; i< thingsToUpdate.Count;i++)
        {
            if(thingsToUpdate[i] == thing)
            {
                canAdd = false;
                break;
            }
        }
        if(canAdd)
            thingsToUpdate.Add(thing);
           
    }    

    public void ReleaseObjectToUpdate(ITick thing)
    {
        int index = thingsToUpdate.IndexOf(thing);
        if (index >= 0 && index < thingsToUpdate.Count)
        {
            // The slot is nulled rather than removed, so indices stay stable even if this runs
            // during a tick; UpdateElements removes the slot later.
            thingsToUpdate[index] = null;
        }
    }

    public void StartLoop()
    {
        if (timerOwner != null && !this.RunOnceByDay)
        {
            // isRunning prevents a second coroutine while one runs; Clear resets it when it stops
            // the loop.
            if (!isRunning)
                StartCoroutine(TimerTimeLoop());
        }
    }

    public void StartDayLoop()
    {
        if (timerOwner != null && RunOnceByDay)
        {
            // DayLoop finishes before its first yield, so the objects tick during this call.
            StartCoroutine(DayLoop());
        }
    }

    #endregion

    #region Private Methods

    IEnumerator TimerTimeLoop()
    {
        isRunning = true;
        // Runs until StopAllCoroutines, from Clear or OnDestroy, ends it.
        while (true)
        {
            // While another loop is ticking, waits up to maxChecks fixed updates for it to finish.
            if (timerOwner.BusyLoopsNr > 0)
            {
                int i = 0;
                while (i < maxChecks)
                {
                    yield return new WaitForFixedUpdate();

                    if (timerOwner.BusyLoopsNr == 0)
                        break;
                    i++;
                }
            }
            UpdateElements();
            yield return new WaitForSeconds(this.TimeInSecondsBetweenUpdate);
        }
    }

    IEnumerator DayLoop()
    {
        // Daily ticks are skipped while the game is paused only when pauseWhenGameIsPaused is set;
        // a loop with it off always ticks its objects here.
        if (!pauseWhenGameIsPaused || !timerOwner.IsPaused)
        {
            UpdateElements();             
        }
        yield break;
    }

    private void UpdateElements()
    {
        // Sets the shared flag to 1 rather than incrementing it, and resets it to 0 at the end.
        timerOwner.BusyLoopsNr = 1;
        // Walking backwards lets RemoveAt drop nulled slots without skipping the next entry;
        // objects tick in reverse order of registration.
        for (int i = thingsToUpdate.Count - 1; i >= 0; i--)
        {
            var thing = thingsToUpdate[i];
            if (thingsToUpdate[i] == null)
            {
                thingsToUpdate.RemoveAt(i);
            }
            else
            {
                thing.Tick();
            }
        }
        timerOwner.BusyLoopsNr = 0;
    }
    #endregion
}
