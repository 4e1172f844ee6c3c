/*
 * Window for choosing provinces to liberate. Opening it fills the liberation options for the
 * player, pauses the game timer and disables the time controls. Each way of closing goes through
 * HideWindow, which restores them. OnGuiUpdate keeps the warmonger line and the confirm button in
 * step with the current selection.
 */
using UnityEngine;

using UnityEngine.UI;
public class UiProvinceLiberationWindow : UiBaseWindow
{
  [SerializeField] private GameObject confirmButton;

  [SerializeField] private string warmongerPointsKey = "LIBERATION_WARMONGER";
  [SerializeField] private Text warmongerPointsLabel;

  private ProvinceLiberation liberation;
  private string localizationText;
  /// <summary>
  /// Records whether the timer was already paused at opening, so closing unpauses only a game this
  /// window paused.
  /// </summary>
  private bool wasPaused;
  
  public override void OnSpawn()
  {
    UnityUiRoot.Instance.ProvinceLiberation = this;
  }

  public void ShowLiberationWindow()
  {
    // The liberation object is created on first use and reused, which is why each confirm or
    // cancel calls Clear.
    if (liberation == null)
      liberation = new ProvinceLiberation();
    
    localizationText = LanguageManager.Instance.GetValue(warmongerPointsKey);
    base.Show();

    liberation.ShowLiberationOptions(GlobalManager.Instance.Player);

    wasPaused = GlobalManager.Instance.timer.IsPaused;
    GlobalManager.Instance.timer.Pause();
    
    UiTimeControlView.Instance.SetButtonsActive(false);

    // Confirm starts hidden, and OnGuiUpdate shows it once a province is selected.
    confirmButton.SetActive(false);
  }

  public void ConfirmSelection()
  {
    HideWindow();

    // Confirm applies the selection, then Clear resets it for the next opening.
    if (liberation != null)
    {
      liberation.Confirm();
      liberation.Clear();
    }

    if (CurrentSoundsManager != null)
      CurrentSoundsManager.PlaySound(CurrentSoundsManager.ReleaseProvinceButtonSound);

    if (!wasPaused)
      GlobalManager.Instance.timer.Unpause();

    UiTimeControlView.Instance.SetButtonsActive(true);
  }

  public void CancelAction()
  {
    HideWindow();

    if (liberation != null)
      liberation.Clear();
  }

  /// <summary>
  /// Confirm and cancel both reach this override, so the timer and time buttons are restored
  /// however the window closes.
  /// </summary>
  public override void HideWindow()
  {
    base.HideWindow();

    if (!wasPaused)
      GlobalManager.Instance.timer.Unpause();

    UiTimeControlView.Instance.SetButtonsActive(true);
  }

  /// <summary>
  /// Refreshed on every GUI update: the label shows the localized caption and the current warmonger
  /// points, and deselecting the last province hides confirm again.
  /// </summary>
  protected override void OnGuiUpdate()
  {
    if (liberation != null)
    {
      warmongerPointsLabel.text = string.Format("{0} : {1}", localizationText, liberation.GetWarmongerPoints());

      var displayButton = liberation.SelectedProvinces.Count > 0;
      if (confirmButton.activeSelf != displayButton)
        confirmButton.SetActive(displayButton);
    }
  }
}
