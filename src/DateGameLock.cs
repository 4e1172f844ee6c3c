/*
 * Closes the application at Awake once today's date is past a configured day.
 */
using UnityEngine;

public class DateGameLock : MonoBehaviour {

    [SerializeField]
    private int Year = 2013;
    [SerializeField]
    private int Month = 10;
    [SerializeField]
    private int Day = 14;
    
	void Awake()
    {
        // Only dates are compared, so the application still runs on the configured day and quits
        // from the next day on. Invalid Year, Month or Day values make the DateTime constructor
        // throw.
        if (System.DateTime.Today.Date > new System.DateTime(Year, Month, Day))
        {
            Debug.LogWarning("Closed by time trial limit");
            Application.Quit();
        }
	}
}
