using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window listing the human's current tasks (missions).
/// </summary>
public class UiTaskWindow : UiBaseWindow
{
    /// <summary>
    /// One row per task, with the children Title and Description (Text) and Resign (Button).
    /// </summary>
    [SerializeField]
    private GameObject taskRowPrefab;

    [SerializeField]
    private Transform tasksList;

    [SerializeField]
    private Text noTaskLabel;

    [SerializeField]
    private Text countryTasksTitle;

    private List<GameObject> rows = new List<GameObject>();

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.TaskWindow = this;
    }

    protected override void OnBeforeShowWindow()
    {
        RefreshTask();
    }

    /// <summary>
    /// Lists the main tasks, then the tasks of the country's mini-campaign.
    /// </summary>
    public void RefreshTask()
    {
        for (int i = 0; i < rows.Count; i++)
        {
            Destroy(rows[i]);
        }
        rows.Clear();

        TaskManager tasks = GlobalManager.Instance.tasks;
        AddRows(tasks.ActiveTasks);

        CountryTaskManager countryTasks = tasks.AdditionalTasksManager;
        countryTasksTitle.text = countryTasks != null ? countryTasks.ManagerName : string.Empty;
        if (countryTasks != null)
        {
            AddRows(countryTasks.ActiveTasks);
        }

        noTaskLabel.text = rows.Count == 0 ? LanguageManager.Instance.GetValue(tasks.NoTaskAvailableKey) : string.Empty;
    }

    private void AddRows(List<Task> tasks)
    {
        for (int i = 0; i < tasks.Count; i++)
        {
            Task task = tasks[i];
            task.LoadLocalization();

            GameObject row = Instantiate(taskRowPrefab, tasksList);
            row.transform.Find("Title").GetComponent<Text>().text = task.title;
            row.transform.Find("Description").GetComponent<Text>().text = GetDescription(task);

            Button resign = row.transform.Find("Resign").GetComponent<Button>();
            resign.gameObject.SetActive(!task.DisableResign);
            resign.onClick.AddListener(() => GlobalManager.Instance.tasks.ResignTask(task));
            rows.Add(row);
        }
    }

    /// <summary>
    /// The description is a format string filled from the condition values; a placeholder beyond
    /// them shows the raw text.
    /// </summary>
    private string GetDescription(Task task)
    {
        try
        {
            return string.Format(task.desctiption, task.ConditionValuesList2.ToArray());
        }
        catch (FormatException)
        {
            Debug.LogErrorFormat("taskId:{0}, Format Exception! You can have maximum: {1} index nr", task.uniqueId, task.ConditionValuesList2.Count - 1);
            return task.desctiption;
        }
    }
}
