/*
 * Holds the catalogue of province buildings and the display settings for each building effect
 * type, and answers lookups into both lists by building id or by effect type. SpawnMenu takes the
 * shared building circle menu from UnityUiRoot and clears its children. It then adds one entry per
 * catalogue building, in list order, and asks the menu to lay out its buttons.
 */
using System.Collections.Generic;

using UnityEngine;

public class BuildingsManager : MonoBehaviour{
    [SerializeField] ProvinceBuildingCircleButton menuButtonPrefab;
    [SerializeField] UiCircleBuildingAtProvince buildingInCircleMenuPrefab;

    [SerializeField, HideInInspector] List<ProvinceBuilding> availableBuildings = new List<ProvinceBuilding>();
    [SerializeField, HideInInspector] List<ProvinceBuildingEffectSettings> effectSettings = new List<ProvinceBuildingEffectSettings>();

    public bool ShowEffectSettings { get; set; }

    public List<ProvinceBuilding> AvailableBuildings {
        get {
            return availableBuildings;
        }
        set {
            availableBuildings = value;
        }
    }

    public List<ProvinceBuildingEffectSettings> EffectSettings {
        get {
            return effectSettings;
        }
        set {
            effectSettings = value;
        }
    }

    /// <summary>
    /// Получить модель постройки по её id
    /// </summary>
    /// <param name="buildingId">id постройки</param>
    /// <returns>ProvinceBuilding если постройка с таким id существует, либо null при его отсутствии</returns>
    public ProvinceBuilding GetBuilding(string buildingId) {
        // Find returns the first entry whose BuildingId equals buildingId, so a duplicated id
        // resolves to its earliest entry; with no match the result is null.
        ProvinceBuilding building = AvailableBuildings.Find((ProvinceBuilding obj) => {
            return obj.BuildingId == buildingId;
        });
        return building;
    }

    public ProvinceBuildingEffectSettings GetEffectSettings(ProvinceBuildingEffectType effectType) {
        // Same first-match rule as GetBuilding: duplicate settings for one effect type resolve to
        // the earliest, and a type with no settings gives null.
        return EffectSettings.Find((ProvinceBuildingEffectSettings obj) => {
            return obj.EffectType == effectType;
        });
    }

    /// <summary>
    /// Создать круговое меню
    /// </summary>
    public void SpawnMenu() {
        UiCircleMenu menu = UnityUiRoot.Instance.BuildingInProvinceCircularMenu;
        Transform instanceParent = menu.transform;
        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame; detaching drops childCount at once, so the loop ends and old entries are gone
        // before CalculateButtons runs.
        while (instanceParent.childCount > 0) {
            Transform child = instanceParent.GetChild(0);
            child.SetParent(null);
            Destroy(child.gameObject);
        }
        for (int i = 0; i < AvailableBuildings.Count; i++) {
            // Each entry loads its building and is then made inactive; CalculateButtons is called
            // only after all entries are attached.
            UiCircleBuildingAtProvince instance = Instantiate(buildingInCircleMenuPrefab);
            instance.transform.SetParent(instanceParent);
            instance.transform.localScale = Vector3.one;
            instance.LoadBuilding(AvailableBuildings[i]);
            instance.gameObject.SetActive(false);
        }
        menu.CalculateButtons();
    }
}
