/*
 * Lists a progress row for each of the player's running unit build tasks. Each UpdateMe fetches
 * the current tasks and hides the whole panel when there are none. Otherwise it adds rows for
 * tasks it has not seen, updates rows and destroys finished ones, and then forgets finished tasks.
 * runningTasksList records the tasks that already have a row, so each task gets a single row.
 */
using UnityEngine;
using System.Collections.Generic;
using static Army;

public class UiUnitBuildTasksView : UiBasicView
{
    public GameObject taskProgressPrefab;
    
    /// <summary>
    /// Tasks that already got a row. A task is dropped only once IsFinished is true.
    /// </summary>
    private List<BuildUnitTask> runningTasksList = new List<BuildUnitTask>();
    private List<UiUnitBuildTaskProgressView> runningProgressList = new List<UiUnitBuildTaskProgressView>();

	public override void UpdateMe()
    {
        List<BuildUnitTask> runningTasks = PlayerInfo.GetArmyTasks(checkForHumanPlayer);
        if(runningTasks.Count > 0)
        {
            this.gameObject.SetActive(true);
            this.AddNewTasks(runningTasks);
            this.RemoveFinishedProgress();
            this.RemoveFinishedTasks();
        }
        else
        {
            // When the panel is hidden, both lists are left untouched.
            this.gameObject.SetActive(false);
        }
    }

    private void AddNewTasks(List<BuildUnitTask> runningTasks)
    {
        for(int i = 0; i < runningTasks.Count; i++)
        {
            if(!this.runningTasksList.Contains(runningTasks[i]))
            {
                var taskObject = GameObject.Instantiate(this.taskProgressPrefab);
                taskObject.transform.SetParent(this.transform);
                taskObject.transform.localScale = Vector3.one;

                // The task is recorded even if the prefab lacks the component, so the spawn is not
                // retried every frame.
                var task = taskObject.GetComponent<UiUnitBuildTaskProgressView>();
                if(task != null)
                {
                    task.Setup(runningTasks[i]);
                    this.runningProgressList.Add(task);
                }

                this.runningTasksList.Add(runningTasks[i]);
            }
        }
    }

    private void RemoveFinishedProgress()
    {
        // Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
        for (int i = runningProgressList.Count - 1; i >= 0; i--)
        {
            var unitBuildView = this.runningProgressList[i];
            unitBuildView.UpdateMe();
            if (unitBuildView.TaskFinished())
            {
                // Destroy is deferred to the end of the frame, so the row is detached first to
                // drop it from the layout right away.
                this.runningProgressList[i].transform.SetParent(null);
                this.runningProgressList.RemoveAt(i);

                GameObject.Destroy(unitBuildView.gameObject);
            }
        }
    }

    /// <summary>
    /// Removes the finished tasks from the task list.
    /// </summary>
    private void RemoveFinishedTasks()
    {
        for (int i = this.runningTasksList.Count - 1; i >= 0; i--)
        {
            var currentRunningTask = this.runningTasksList[i];
            if (currentRunningTask.IsFinished)
            {
                this.runningTasksList.RemoveAt(i);
            }
        }
    }
}
