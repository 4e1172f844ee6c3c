using System;

/// <summary>
/// Window listing the human's current tasks (missions).
/// </summary>
public class UiTaskWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.TaskWindow = this;
    }

    public void RefreshTask()
    {
        throw new NotImplementedException();
    }
}
