/*
 * Closes the application at Awake once the local clock passes a date set in the inspector, and
 * logs whether the check passed.
 */
using UnityEngine;

public class BlockApplicationAfterDate : MonoBehaviour
{
    [SerializeField]
    protected int blockingDateDay = 1;

    [SerializeField]
    protected int blockingDateMonth = 5;

    [SerializeField]
    protected int blockingDateYear = 2015;

    private void Awake()
    {
        CheckForBlockingLocal();
    }

    private void CheckForBlockingLocal()
    {
        // DateTime.Now includes the time of day, so on the blocking day itself any moment after
        // midnight already counts as later. For example, with the date set to day D, at 10:00 on D
        // the comparison is positive and the application quits.
        System.DateTime nowDate = System.DateTime.Now;

        Debug.Log(nowDate.ToLongDateString());

        var fixDateTime = new System.DateTime(blockingDateYear, blockingDateMonth, blockingDateDay);

        if (nowDate.CompareTo(fixDateTime) > 0)
        {
            Debug.Log("out of date");

            // Application.Quit is ignored in the Unity editor, so there only the log line shows
            // the result.
            Application.Quit();
        }
        else
        {
            Debug.Log("date ok");
        }
    }
}
