/*
 * Describes one buildable province structure: ids, icons, build time and costs, an optional
 * required project and a list of effects, all serialized. Callers ask whether a player can build
 * it through the affordability and missing-project checks and through GetProvincesWhereCanBuild,
 * which defers each province to CanStartBuilding. When construction finishes, ActivateOnProvince
 * applies every effect to the province, records the building there and asks the owner to
 * recalculate. For a human owner it also shows a completion popup whose action moves the camera to
 * the province.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Класс с данными и эффектами постройки
/// </summary>
[Serializable]
public class ProvinceBuilding {
    /// <summary>
    /// Language keys chosen by whether the province is a space province; their text sits between
    /// the building name and the province name in the completion popup.
    /// </summary>
    const string BUILDING_IN_PROVINCE_POPUP = "BUILDING_ON";
    const string BUILDING_ON_PROVINCE_SPACE_POPUP = "BUILDING_ON_SPACE";

    public bool ShowInEditor { get; set; }
    [SerializeField]
    string buildingId;
    [SerializeField]
    string buildingNameKey;
    [SerializeField]
    Sprite buildingIcon; // для UUI
    [SerializeField]
    Texture buildingIconNGUI; // для NGUI
    [Header("Building costs")]
    [SerializeField]
    int buildingTime;
    [SerializeField]
    int moneyCost;
    [SerializeField]
    int actionPointsCost;
    [SerializeField]
    int resourcesCost;
    [SerializeField]
    string requiredProjectId;
    [Header("Building effects")]
    [SerializeField]
    List<ProvinceBuildingEffect> buildingEffects = new List<ProvinceBuildingEffect>();

    public string BuildingId {
        get {
            return buildingId;
        }
        set {
            buildingId = value;
        }
    }

    public string BuildingNameKey {
        get {
            return buildingNameKey;
        }
        set {
            buildingNameKey = value;
        }
    }

    public string RequiredProjectId {
        get {
            return requiredProjectId;
        }
        set {
            requiredProjectId = value;
        }
    }

    public Sprite BuildingIcon {
        get {
            return buildingIcon;
        }
        set {
            buildingIcon = value;
        }
    }

    public Texture BuildingIconNGUI {
        get {
            return buildingIconNGUI;
        }
        set {
            buildingIconNGUI = value;
        }
    }

    public int BuildingTime {
        get {
            return buildingTime;
        }
        set {
            buildingTime = value;
        }
    }

    public int MoneyCost {
        get {
            return moneyCost;
        }
        set {
            moneyCost = value;
        }
    }

    public int ActionPointsCost {
        get {
            return actionPointsCost;
        }
        set {
            actionPointsCost = value;
        }
    }

    public int ResourcesCost {
        get {
            return resourcesCost;
        }
        set {
            resourcesCost = value;
        }
    }

    public List<ProvinceBuildingEffect> BuildingEffects {
        get {
            return buildingEffects;
        }
        set {
            buildingEffects = value;
        }
    }

    public ProvinceBuilding() {
    }

    /// <summary>
    /// Конструктор копирования
    /// </summary>
    /// <param name="building"></param>
    public ProvinceBuilding(ProvinceBuilding building) {
        // Plain values and the icon reference are assigned directly, while each effect is rebuilt
        // through its own copy constructor, so changing an effect on the copy leaves the source
        // building's effects untouched.
        BuildingId = building.BuildingId;
        ActionPointsCost = building.ActionPointsCost;
        MoneyCost = building.MoneyCost;
        BuildingTime = building.BuildingTime;
        BuildingNameKey = building.BuildingNameKey;
        BuildingIcon = building.BuildingIcon;
        ResourcesCost = building.ResourcesCost;
        // BuildingEffects here is the empty list from the field initializer, so the cloned effects
        // are appended to a list this copy owns.
        foreach (ProvinceBuildingEffect effect in building.BuildingEffects) {
            ProvinceBuildingEffect newEffect = new ProvinceBuildingEffect(effect);
            BuildingEffects.Add(newEffect);
        }
    }

    /// <summary>
    /// Есть ли для онаой постройки требуемый проект?
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public bool IsMissingProject(GlobalPlayer player) {
        // True exactly when GetMissingProject finds a project that blocks the building.
        return (GetMissingProject(player) != null);
    }

    /// <summary>
    /// Получить требуемый проект
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public Project GetMissingProject(GlobalPlayer player) {
        // A building with no required project, or a null player, never reports a missing project.
        if (player == null || string.IsNullOrEmpty(RequiredProjectId)) return null;

        Project project = player.Programs.GetProject(RequiredProjectId);
        // A project blocks only when the player's programs return it and it is not active; an id
        // they cannot resolve gives null and so does not block.
        if (project == null || project.IsProjectActive == true) return null;
        return project;
    }

    /// <summary>
    /// Можно ли крафтить постройку?
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public bool CanAfford(GlobalPlayer player) {
        // Both comparisons must pass; they read the player's current stores and are not short of
        // the cost when equal to it.
        return (AreActionPointsAvailable(player) && AreResourcesAvailable(player));
    }

    /// <summary>
    /// Достаточно ли у игрока очков действий для постройки этого объекта?
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public bool AreActionPointsAvailable(GlobalPlayer player) {
        // Uses >=, so a player holding exactly the cost, such as 3 points for a cost of 3, passes.
        return player.ActionPoints.ParameterValue >= ActionPointsCost;
    }

    /// <summary>
    /// Достаточно ли у игрока ресурсов для постройки этого объекта?
    /// Проверяется возможность текущим ресурсовым запасом игрока (не доходом)
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public bool AreResourcesAvailable(GlobalPlayer player) {
        return player.Economy.NaturalResources.AvailableResources >= ResourcesCost;
    }

    /// <summary>
    /// Получить список провинций игрока, где ему доступно строительство
    /// </summary>
    /// <param name="player"></param>
    public List<PlayerProvince> GetProvincesWhereCanBuild(GlobalPlayer player) {
        // A null player gets an empty list rather than null.
        List<PlayerProvince> provincesForCraft = new List<PlayerProvince>();
        if (player != null) {
            for (int i = 0; i < player.Provinces.Count; i++) {
                if (player.Provinces[i].CanStartBuilding(player, this, true)) {
                    provincesForCraft.Add(player.Provinces[i]);
                }
            }
        }
        return provincesForCraft;
    }

    /// <summary>
    /// Активация всех эффектов от построенного объекта
    /// </summary>
    /// <param name="province"></param>
    public void ActivateOnProvince(PlayerProvince province) {
        if (province == null) return;

        // Owner may be null; the effects and the building record are still applied, but the
        // recalculation and the popup are skipped.
        GlobalPlayer player = province.Owner;

        // активация постройки
        for (int i = 0; i < BuildingEffects.Count; i++) {
            // Effects apply in list order, each changing the province's figures directly.
            BuildingEffects[i].ActivateEffect(province);
        }
        // добавим инфу о новом объекте в провинцию
        province.BuildingsList.Add(this);

        // The owner recalculates only when the province has one.
        if (player != null) player.AfterChangeProvinceNumber();
        //нотификация о готовности объекта
        if (player != null) {
            // The popup appears only for a human owner, and only when the UI root and its popup
            // window both exist.
            if (player.IsHumanPlayer && UnityUiRoot.Instance != null && UnityUiRoot.Instance.PopupWindow != null) {
                LanguageManager lm = LanguageManager.Instance;
                string popupHeaderText = lm.GetValue("BUILDING_COMPLETE");
                string buildingName = lm.GetValue(BuildingNameKey);

                string popupStrKey = province.Prov.isSpaceProvince == true ? BUILDING_ON_PROVINCE_SPACE_POPUP : BUILDING_IN_PROVINCE_POPUP;

                // The popup body is the localized building name, the localized connective chosen
                // above and the province's interialName, joined by single spaces.
                string popupText =string.Format("{0} {1} {2}", buildingName, lm.GetValue(popupStrKey), province.Prov.interialName);
                string actionText = lm.GetValue("FOCUS");
                UiWindowsManager.PopupDescription pr = UnityUiRoot.Instance.PopupWindow.ShowOkPopup(null, popupHeaderText, popupText, UiPopupSetupManager.PopupType.empty, true, this.BuildingIcon, actionText);
                // The lambda captures this province, so the popup action scrolls to the province
                // that was just built on.
                pr.ActionAtPopupNo = () => this.ScrollToProvince(province);
            }
        }
    }

    void ScrollToProvince(PlayerProvince province) {
        // Does nothing without a province or without camSelector; otherwise it targets the
        // province's map position and selects that map instance.
        if (province != null) {
            CameraController camera = GlobalManager.Instance.camSelector;
            if (camera != null) {
                camera.SetTarget(province.InstanceOnMap.Pos);
                camera.SelectProvince(province.InstanceOnMap);
            }
        }
    }
}
