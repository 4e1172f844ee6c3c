using System;

/// <summary>
/// Popup shown when the human completes a task.
/// </summary>
public class UiPopupTaskComplete : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.TaskCompletPopup = this;
    }

    public void ShowTaskCompleteWindow(Task completedTask, GlobalPlayer player)
    {
        throw new NotImplementedException();
    }
}
