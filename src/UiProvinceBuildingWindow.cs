/*
 * Shows one province building in one of two modes: build mode from ShowWindow, which compares
 * costs with what the current player has and decides whether the confirm button works, and refund
 * mode from ShowRefundWindow, for a building process already running. Both modes fill the same
 * title, icon, cost rows and pooled effect rows. The chosen province, building and process stay in
 * private properties until a button handler acts on them, clears them and closes the window. Both
 * show methods rely on OnSpawn having run first, because it creates the missing-project selector
 * and loads the localized cost captions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiProvinceBuildingWindow : UiBaseWindow
{
  [SerializeField] private UnityEngine.UI.Image buildingIcon;
  [SerializeField] private Text unitName;
  [SerializeField] private Button confirmButton;
  [SerializeField] private Button refundButton;
  [SerializeField] private GameObject alreadyBuildingObject;
  [Header("Cost settings")]
  [SerializeField] private CostSettings moneyObject;
  [SerializeField] private CostSettings actionPointsObject;
  [SerializeField] private CostSettings resourcesObject;
  [SerializeField] private CostSettings timeObject;
  [Header("Effects settings")]
  [SerializeField] private Transform effectsTransform;
  [SerializeField] private UiTextWithIcon effectPrefab;
  [Header("Text settings")]
  [SerializeField] private Text costLabel;
  [SerializeField] private Color normalLabelColor = Color.white;
  [SerializeField] private Color missingLableColor = Color.red;
  [SerializeField] private string valueFormat = "{0}/{1}";
  [SerializeField] private string costsTextKey;
  [SerializeField] private string refundValuesKey;
  [SerializeField] private UiProjectSelector missingProjectPrefab;
  [SerializeField] private RectTransform missingProjectRegion;

  /// <summary>
  /// Pool of effect rows kept across openings; this class never destroys them, it only hides them
  /// in DeactivateEffects and hands them out again in GetEffectObject.
  /// </summary>
  private List<UiTextWithIcon> effectIcons = new List<UiTextWithIcon>();
  private PlayerProvince CurrentProvince { get; set; }
  private ProvinceBuilding CurrentBuilding { get; set; }
  private ProvinceBuildingProcess CurrentProcess { get; set; }
  private UiProjectSelector ProjectSelector { get; set; } 

  private string CostsText { get; set; }
  private string RefundValuesText { get; set; }

  public override void OnSpawn()
  {
    UnityUiRoot.Instance.ProvinceBuildingWindow = this;
    // The guard keeps a repeated OnSpawn from creating a second selector, so the localized
    // captions are also read only on the first call.
    if (ProjectSelector == null)
    {
      ProjectSelector = Instantiate(missingProjectPrefab);
      ProjectSelector.transform.SetParent(missingProjectRegion);
      ProjectSelector.transform.localScale = Vector3.one;

      var localization = LanguageManager.Instance;
      CostsText = localization.GetValue(costsTextKey);
      RefundValuesText = localization.GetValue(refundValuesKey);
    }
  }

  public void ShowWindow(PlayerProvince province, ProvinceBuilding building)
  {
    // The process left from an earlier refund opening is dropped and the buttons are switched to
    // build mode before the null check, so even an early return leaves build mode set.
    CurrentProcess = null;
    refundButton.gameObject.SetActive(false);
    confirmButton.gameObject.SetActive(true);

    // With a missing argument the references are cleared and Show is never called, so the window
    // stays as it was.
    if (building == null || province == null)
    {
      ClearReferences();
      return;
    }

    costLabel.text = CostsText;

    CurrentProvince = province;
    CurrentBuilding = building;
    SetTitleAndIcon(CurrentBuilding);
    SetCosts(CurrentBuilding);
    SetEffects(CurrentBuilding);

    // The missing project both fills the selector region and, in UpdateButton, blocks the confirm
    // button.
    Project missingProject = CurrentBuilding.GetMissingProject(HumanPlayer);
    UpdateMissingProject(missingProject);
    UpdateButton(CurrentBuilding, missingProject);

    Show();
  }

  public void ShowRefundWindow(ProvinceBuildingProcess buildingProcess)
  {
    // Refund mode shows only the refund button, so ConfirmButton cannot be pressed against refund
    // data.
    refundButton.gameObject.SetActive(true);
    confirmButton.gameObject.SetActive(false);

    if (buildingProcess == null)
    {
      ClearReferences();
      return;
    }

    costLabel.text = RefundValuesText;

    CurrentProcess = buildingProcess;
    CurrentProvince = CurrentProcess.TargetProvince;
    CurrentBuilding = CurrentProcess.BuildingDefinition;
    SetTitleAndIcon(CurrentBuilding);
    SetRefund(CurrentBuilding);
    SetEffects(CurrentBuilding);
    // Passing null hides the missing-project region, which build mode may have left visible.
    UpdateMissingProject(null);

    // The already-building marker is turned off here because UpdateButton may have turned it on in
    // an earlier build-mode opening.
    alreadyBuildingObject.SetActive(false);

    confirmButton.targetGraphic.color = Color.white;

    Show();
  }

  /// <summary>
  /// Cancels the stored process if there is one; with none it still clears the references and
  /// closes.
  /// </summary>
  public void ConfirmRefundButton()
  {
    if (CurrentProcess != null)
      CurrentProcess.Cancel();

    ClearReferences();
    HideWindow();
  }

  /// <summary>
  /// With nothing selected, for example after a show call with a null argument, this returns
  /// without starting a building or closing the window.
  /// </summary>
  public void ConfirmButton()
  {
    if (CurrentProvince == null || CurrentBuilding == null)
      return;

    CurrentProvince.Owner.Buildings.StartBuilding(CurrentBuilding, CurrentProvince);

    ClearReferences();
    HideWindow();
  }

  private void ClearReferences()
  {
    CurrentProvince = null;
    CurrentBuilding = null;
    CurrentProcess = null;
  }

  private void UpdateMissingProject(Project missingProject)
  {
    var displayProject = missingProject != null;
    SetObjectActive(missingProjectRegion.gameObject, displayProject);

    if (displayProject)
    {
      ProjectSelector.LoadProject(missingProject, this, true);
    }
  }

  /// <summary>
  /// Building is allowed only when the player can afford it, the province has no building process
  /// in its list and no project is missing. Example: one entry in BuildingProcessList makes
  /// alreadyBuilding true, so the button is disabled and grey and the marker is shown, even if the
  /// player can pay.
  /// </summary>
  private void UpdateButton(ProvinceBuilding building, Project missingProject)
  {
    var alreadyBuilding = CurrentProvince.BuildingProcessList.Count > 0;
    var hasResources = building.CanAfford(CurrentPlayer);
    var buildConditionAreMet = hasResources && !alreadyBuilding && missingProject == null;

    confirmButton.enabled = buildConditionAreMet;
    alreadyBuildingObject.SetActive(alreadyBuilding);

    confirmButton.targetGraphic.color = buildConditionAreMet ? Color.white : Color.gray;
  }

  /// <summary>
  /// All pooled rows are hidden first, then one row is shown per effect, so rows left over from a
  /// building with more effects stay hidden.
  /// </summary>
  private void SetEffects(ProvinceBuilding building)
  {
    DeactivateEffects();

    List<ProvinceBuildingEffect> effects = building.BuildingEffects;
    var buildingsManager = GlobalManager.Instance.Buildings;

    for (int i = 0; i < effects.Count; i++)
    {
      UiTextWithIcon currEffectUi = GetEffectObject();
      ProvinceBuildingEffectSettings setting = buildingsManager.GetEffectSettings(effects[i].Effect);

      if (setting != null)
      {
        // LoadEffect runs before TextToShow is read, so the text shown comes from this effect's
        // values.
        setting.LoadEffect(effects[i]);
        currEffectUi.Setup(setting.TextToShow, setting.EffectIcon);
      }
      else
      {
        // An effect type with no settings still gets a row, with placeholder text and no icon.
        currEffectUi.Setup("NOT_SET", null);
      }

      // Activating the row here is what stops GetEffectObject from returning the same row again in
      // this loop.
      currEffectUi.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Returns the first hidden row in the pool; only when every row is active is a new one made
  /// under effectsTransform and added to the pool.
  /// </summary>
  private UiTextWithIcon GetEffectObject()
  {
    for (int i = 0; i < effectIcons.Count; i++)
    {
      if (!effectIcons[i].gameObject.activeSelf)
      {
        return effectIcons[i];
      }
    }

    var newOne = Instantiate(effectPrefab);
    newOne.transform.SetParent(effectsTransform);
    newOne.transform.localScale = Vector3.one;
    effectIcons.Add(newOne);

    return newOne;
  }

  private void DeactivateEffects()
  {
    for (int i = 0; i < effectIcons.Count; i++)
    {
      SetObjectActive(effectIcons[i].gameObject, false);
    }
  }

  private void SetTitleAndIcon(ProvinceBuilding building)
  {
    unitName.text = LanguageManager.Instance.GetValue(building.BuildingNameKey);
    buildingIcon.sprite = building.BuildingIcon;
  }

  /// <summary>
  /// Action points and time are passed as zero, which hides those rows. Money and resources use the
  /// overload without a player value, so they show the plain amount.
  /// </summary>
  private void SetRefund(ProvinceBuilding building)
  {
    SetCost(moneyObject, building.MoneyCost);
    SetCost(actionPointsObject, 0);
    SetCost(resourcesObject, building.ResourcesCost);
    SetCost(timeObject, 0);
  }

  /// <summary>
  /// Action points and resources are shown against the player's current amounts; money and time are
  /// shown as plain numbers.
  /// </summary>
  private void SetCosts(ProvinceBuilding building)
  {
    SetCost(moneyObject, building.MoneyCost);
    SetCost(actionPointsObject, building.ActionPointsCost, CurrentPlayer.ActionPoints.ParameterValue);
    SetCost(resourcesObject, building.ResourcesCost, CurrentPlayer.Economy.NaturalResources.AvailableResources);
    SetCost(timeObject, building.BuildingTime);
  }

  /// <summary>
  /// A zero value hides the whole row, so costs a building lacks take no space.
  /// </summary>
  private void SetCost(CostSettings settings, int value)
  {
    var setObjectActive = value != 0;
    SetObjectActive(settings.currentGameObject, setObjectActive);

    if (setObjectActive)
      settings.label.text = value.ToString();
  }

  /// <summary>
  /// The player's amount is clamped to the range 0 to value. Example with value 5: a player with 3
  /// sees "3/5" in the missing colour, and a player with 8 sees "5/5" in the normal colour. A
  /// negative amount shows as 0.
  /// </summary>
  private void SetCost(CostSettings settings, int value, int playerValue)
  {
    var setObjectActive = value != 0;
    SetObjectActive(settings.currentGameObject, setObjectActive);

    if (setObjectActive)
    {
      var valueToDisplay = Mathf.Clamp(playerValue, 0, value);
      settings.label.text = string.Format(valueFormat, valueToDisplay.ToString(), value.ToString());
      var color = valueToDisplay < value ? missingLableColor : normalLabelColor;
      settings.label.color = color;
    }
  }

  /// <summary>
  /// SetActive is called only when the state would actually change.
  /// </summary>
  private void SetObjectActive(GameObject currentObject, bool setActive)
  {
    if (currentObject.activeSelf != setActive)
      currentObject.SetActive(setActive);
  }

  /// <summary>
  /// One cost row set in the inspector: SetCost toggles currentGameObject and writes its text and
  /// colour into label.
  /// </summary>
  [System.Serializable]
  public class CostSettings
  {
    public GameObject currentGameObject;
    public Image icon;
    public Text label;
  }
}
