/*
 * One row of the province table: LoadElement receives a province from the scrolling view, and
 * Reload writes its rank, figures, culture, owner country and flag into the labels, highlighting
 * the local player's provinces. Clicking a row moves the map camera to that province and hides the
 * statistics window.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiProvinceStatisticsRow : UiScrollingElement<PlayerProvince>
{
  [SerializeField]
  private Text nameLabel;
  [SerializeField]
  private Text gdpLabel;
  [SerializeField]
  private Text populationLabel;
  [SerializeField]
  private Text cultureLabel;
  [SerializeField]
  private Text scoreLabel;
  [SerializeField]
  private Text unhappyLabel;
  [SerializeField]
  private Text resourcesLabel;
  [SerializeField]
  private Image playerSpecificColorField;
  [SerializeField]
  private Text countryName;
  [SerializeField]
  private Image countryFlag;

  private GlobalManager globalMgr;

  public PlayerProvince CurrentProvince { get; private set; }

  public LanguageManager CurrentLanguage { get; private set; }

  public override void LoadElement(PlayerProvince newElement)
  {
    base.LoadElement(newElement);
    // Reload runs only when a different province reference arrives; the same province keeps its
    // current labels.
    if (CurrentProvince == newElement)
    {
      return;
    }

    CurrentProvince = newElement;
    Reload();
  }

  public override void Reload()
  {
    if (CurrentProvince == null)
    {
      return;
    }

    // Index is zero-based, so the row at index 0 reads "1. " before the name.
    int provId = Index + 1;
    nameLabel.text = string.Format("{0}. {1}",
      provId.ToString(), CurrentProvince.Prov.interialName);
    gdpLabel.text = CurrentProvince.GDP.ToString("F0");
    populationLabel.text = CurrentProvince.Population.ToString("F0");
    cultureLabel.text = CurrentProvince.Prov.CurrentCulture.interialName;
    scoreLabel.text = CurrentProvince.Prov.scorePoints.ToString();
    // Unhappiness is shown as a percentage clamped at zero with one decimal, e.g. 0.256 gives
    // "25.6" and -0.1 gives "0.0".
    unhappyLabel.text = Mathf.Max(
      0.0f, CurrentProvince.CurrentUnhappy * 100.0f).ToString("F1");
    resourcesLabel.text = CurrentProvince.Resources.ToString();

    if (CurrentProvince.Owner == globalMgr.Player)
    {
      playerSpecificColorField.color = Color.yellow;
    }
    else
    {
      playerSpecificColorField.color = Color.white;
    }

    GlobalPlayer player = CurrentProvince.Owner;
    // Without an owner, the country name and flag are left as they were.
    if (player != null)
    {
      countryName.text = player.Country.interialName;
      countryFlag.sprite = player.Country.flagSprite;
    }
  }

  public override void ClickOn()
  {
    if(CurrElement != null)
    {
      var cameraController = GlobalManager.Instance.camSelector;
      if(cameraController != null && CurrElement.InstanceOnMap != null)
      {
        cameraController.SetTarget(CurrElement.InstanceOnMap.Pos);
        UnityUiRoot.Instance.WindowStatistics.HideWindow();
      }
    }
  }

  /// <summary>
  /// Re-renders when a pooled row is reactivated; before any province is loaded, Reload returns at
  /// once.
  /// </summary>
  private void OnEnable()
  {
    Reload();
  }

  protected override void Awake()
  {
    base.Awake();
    CurrentLanguage = LanguageManager.Instance;
    globalMgr = GlobalManager.Instance;
  }
}
