/*
 * Statistics window that registers itself with the UI root and calls InitEvents on its four lists
 * when spawned, runs an optional one-shot callback when hidden, and shows or closes the stacked
 * background blend along with the window.
 */
using UnityEngine;

public class UiStatisticsWindow : UiBaseWindow
{
  [SerializeField]
  private UiCountryStatisticsList countriesList;
  [SerializeField]
  private UiActiveProjectsStatisticsList projectsList;
  [SerializeField]
  private UiProvincePlayerStatisticsList provoncePlayerList;
  [SerializeField]
  private UiProvinceStatisticsList provinceStatisticsList;

  private System.Action _actionOnClose;

  public override void OnSpawn()
  {
    UnityUiRoot.Instance.WindowStatistics = this;
    countriesList.InitEvents();
    projectsList.InitEvents();
    provoncePlayerList.InitEvents();
    provinceStatisticsList.InitEvents();
  }

  public void ShowWithAction(System.Action onWindowClose)
  {
    _actionOnClose = onWindowClose;
    Show();
  }

  protected override void OnBeforeHideWindow()
  {
    // The field is cleared before the call, so the callback runs once per ShowWithAction.
    var act = _actionOnClose;
    _actionOnClose = null;
    if (act != null)
    {
      act();
    }
    base.OnBeforeHideWindow();
    var bgBlend = UnityUiRoot.Instance.BackgroundBlend;
    bgBlend.CloseStacked();
  }

  protected override void OnBeforeShowWindow()
  {
    if (countriesList.isActiveAndEnabled)
    {
      // Disabling and re-enabling the component around RefreshViews makes Unity run the list's
      // OnDisable and OnEnable.
      countriesList.enabled = false;
      countriesList.RefreshViews();
      countriesList.enabled = true;
    }

    var bgBlend = UnityUiRoot.Instance.BackgroundBlend;

    bgBlend.ShowStacked();
  }
}
