/*
 * Base behaviour that calls DailyUpdate from LateUpdate once at least DaysBetweenUpdate days have
 * passed on the game timer; PreviousDay starting at -1 lets day 0 fire immediately with the
 * default interval of 1.
 */
using UnityEngine;

public class DailyUpdater : MonoBehaviour {
    protected int DaysBetweenUpdate { get; set; }

    private Timer GameTimer { get { return GlobalManager.Instance.timer; } }
    private int PreviousDay { get; set; }

    protected virtual void DailyUpdate() { }

    protected void Awake() {
        this.DaysBetweenUpdate = 1;
        this.PreviousDay = -1;
    }

    private void LateUpdate() {
        int currentDay = this.GameTimer.GetCurentTime();
        int daysPassed = (currentDay - this.PreviousDay);

        if (daysPassed >= this.DaysBetweenUpdate) {
            this.PreviousDay = currentDay;
            this.DailyUpdate();
        }
    }
}
