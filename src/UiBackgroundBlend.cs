/// <summary>
/// Darkened background behind windows; shows and closes are counted, so stacked windows share it.
/// </summary>
public class UiBackgroundBlend : UiBaseWindow
{
    private int stackedCount;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.BackgroundBlend = this;
    }

    public void ShowStacked()
    {
        stackedCount++;
        Show();
    }

    /// <summary>
    /// Hides the blend when the last window that stacked it closes.
    /// </summary>
    public void CloseStacked()
    {
        if (stackedCount > 0)
        {
            stackedCount--;
        }

        if (stackedCount == 0)
        {
            HideWindow();
        }
    }
}
