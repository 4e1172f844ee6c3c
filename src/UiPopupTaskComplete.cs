using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup shown when the human completes a task; the task's reward is given as it is shown.
/// </summary>
public class UiPopupTaskComplete : UiBaseWindow
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text moneyText;
    [SerializeField]
    private Text actionPointsText;
    [SerializeField]
    private Text warmongerText;

    public Task CurrentTask { get; private set; }

    /// <summary>
    /// Tasks completed while the popup shows another one, shown after it in turn.
    /// </summary>
    private Queue<Task> tasksQueue = new Queue<Task>();

    bool WasPausedBeforeShown { get; set; }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.TaskCompletPopup = this;
    }

    public void ShowTaskCompleteWindow(Task completedTask, GlobalPlayer player)
    {
        completedTask.ApplyRewardFormTask(player);

        if (CurrentTask != null)
        {
            tasksQueue.Enqueue(completedTask);
            return;
        }

        LoadTask(completedTask);
        Show();
    }

    private void LoadTask(Task task)
    {
        CurrentTask = task;
        task.LoadLocalization();
        title.text = task.title;
        try
        {
            description.text = string.Format(task.desctiption, task.ConditionValuesList2.ToArray());
        }
        catch (FormatException ex)
        {
            Debug.LogError(ex.ToString());
            description.text = task.desctiption;
        }

        SetupRewardIcon(scoreText, task.scoreWhenWin);
        SetupRewardIcon(moneyText, task.moneyWhenWin);
        SetupRewardIcon(actionPointsText, task.actionPointsWhenWin);
        SetupRewardIcon(warmongerText, task.warmongerWhenWin);
    }

    /// <summary>
    /// Closes the popup; the task window then lists the tasks left, and the next completed task
    /// is shown.
    /// </summary>
    public void ClickOK()
    {
        CurrentTask = null;
        HideWindow();
        UnityUiRoot.Instance.TaskWindow.RefreshTask();

        if (tasksQueue.Count > 0)
        {
            LoadTask(tasksQueue.Dequeue());
            Show();
        }
    }

    /// <summary>
    /// Writes the reward and shows its icon (the label's parent) only for a reward that is given.
    /// </summary>
    private void SetupRewardIcon(Text label, int value)
    {
        label.text = value.ToString();
        if (label.transform.parent != null)
            label.transform.parent.gameObject.SetActive(value != 0);
    }

    protected override void ShowWindowSound()
    {
        SoundsManager SM = GlobalManager.Instance.SoundManager;

        if (SM != null)
            SM.PlaySound(SM.SuccessTaskSound);
    }

    protected override void OnBeforeShowWindow()
    {
        Timer timer = GlobalManager.Instance.timer;
        // Remembers the pause state so hiding only unpauses a timer this window paused.
        WasPausedBeforeShown = timer.IsPaused;

        if (!WasPausedBeforeShown)
        {
            timer.Pause();
        }
    }

    protected override void OnBeforeHideWindow()
    {
        if (!WasPausedBeforeShown)
        {
            GlobalManager.Instance.timer.Unpause();
        }
        WasPausedBeforeShown = false;
    }
}
