/*
 * Builds a bare Timer with a single daily TimerLoop and checks the calendar against rendered
 * frames. BuildTimer configures the loop with CreatingAssets set and the timer inside
 * BuildObjects, using JSON for their serialized fields. It gives the timer three speed levels and
 * sets its private timerLoops list by reflection. The constructor sets RethrowExceptions so errors
 * fail the test directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The calendar: Timer advances one day per timeScale seconds and ticks the daily loop's ITicks.
public class TimerTests : IDisposable
{
    class Counter : ITick
    {
        /// <summary>
        /// Counts how many times the daily loop has called Tick.
        /// </summary>
        public int ticks;
        public void Tick() { ticks++; }
    }

    public TimerTests()
    {
        PlayerLoopRunner.Reset();
        PlayerLoopRunner.RethrowExceptions = true;
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static Timer BuildTimer()
    {
        PlayerLoopRunner.CreatingAssets = true;
        TimerLoop daily = new GameObject("DailyLoop").AddComponent<TimerLoop>();
        // Sets the loop type to 0, one run per day, and pausing while the game is paused.
        JsonUtility.FromJsonOverwrite("{\"type\":0,\"runOnceByDay\":true,\"pauseWhenGameIsPaused\":true}", daily);
        PlayerLoopRunner.CreatingAssets = false;
        Timer timer = null;
        PlayerLoopRunner.BuildObjects(() =>
        {
            timer = new GameObject("Timer").AddComponent<Timer>();
            // Three speed levels. The timeScale of level 2 is a quarter of the others, so a day at
            // that level lasts a quarter as long.
            JsonUtility.FromJsonOverwrite("{\"timeProgressLevels\":[{\"timeLevel\":0,\"timeScale\":1},"
                + "{\"timeLevel\":1,\"timeScale\":1},{\"timeLevel\":2,\"timeScale\":0.25}]}", timer);
            // timerLoops is private, so the daily loop is set by reflection.
            typeof(Timer).GetField("timerLoops", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(timer, new List<TimerLoop> { daily });
        });
        return timer;
    }

    [Fact]
    public void DaysPassAndDailyLoopTicksItsObjects()
    {
        Timer timer = BuildTimer();
        Counter counter = new Counter();
        timer.AddObjectToUpdate(counter, TimerLoop.Type.DailyUpdate);
        timer.Run();

        PlayerLoopRunner.RunFrames(95);

        // At the normal speed, 95 frames come to three days, and the counter ticked once for each.
        Assert.Equal(3, timer.CurrTime);
        Assert.Equal(3, counter.ticks);
    }

    [Fact]
    public void PauseStopsTheCalendarAndFastSpeedShortensTheDay()
    {
        Timer timer = BuildTimer();
        Counter counter = new Counter();
        timer.AddObjectToUpdate(counter, TimerLoop.Type.DailyUpdate);
        timer.Run();
        timer.Pause();
        PlayerLoopRunner.RunFrames(95);
        Assert.Equal(0, timer.CurrTime);
        Assert.Equal(0, counter.ticks);

        timer.Unpause();
        timer.SetTimeSpeed(Timer.TimeLevel.fast);
        PlayerLoopRunner.RunFrames(95);
        // The shorter fast day gives at least eight days over the same 95 frames. The counter
        // still ticks once for each day.
        Assert.True(timer.CurrTime >= 8, "days at fast speed: " + timer.CurrTime);
        Assert.Equal(timer.CurrTime, counter.ticks);

        timer.ReleaseObjectToUpdate(counter, TimerLoop.Type.DailyUpdate);
        int before = counter.ticks;
        PlayerLoopRunner.RunFrames(30);
        // After release, thirty more frames add no ticks.
        Assert.Equal(before, counter.ticks);
    }
}
