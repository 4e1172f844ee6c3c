using System;

using UnityEngine;
/// <summary>
/// Класс, отвечающий за процесс строительства объекта
/// </summary>
[Serializable]
public class ProvinceBuildingProcess {
    /// <summary>
    /// The definition and province are not serialized, so after loading only timeToEnd survives and
    /// they must be set again.
    /// </summary>
    [NonSerialized]
    ProvinceBuilding buildingDefinition;
    [SerializeField]
    int timeToEnd;    
    [NonSerialized] PlayerProvince targetProvince;

    public ProvinceBuildingProcess() {
    }

    public ProvinceBuildingProcess(ProvinceBuilding definition, PlayerProvince province) {
        if (definition != null && province != null) {
            // A copy is kept so later edits to the shared definition do not change a build already
            // in progress.
            BuildingDefinition = new ProvinceBuilding(definition);
            TimeToEnd = definition.BuildingTime;
            TargetProvince = province;
        }
    }

    public ProvinceBuilding BuildingDefinition {
        get {
            return buildingDefinition;
        }
        private set {
            buildingDefinition = value;
        }
    }

    public int TimeToEnd {
        get {
            return timeToEnd;
        }
        set {
            timeToEnd = value;
        }
    }

    public float Percentage { get; private set; }

    public PlayerProvince TargetProvince {
        get {
            return targetProvince;
        }
        set {
            targetProvince = value;
        }
    }
    /// <summary>
    /// Отмена постройки
    /// </summary>
    public void Cancel() {
        if (TargetProvince != null) TargetProvince.Owner.Buildings.StopBuilding(this);
    }

    /// <summary>
    /// Сделать постройку на заданной провинции активной (завершить строительство)
    /// </summary>
    public void Activate() {
        if (TargetProvince == null) return;
        BuildingDefinition.ActivateOnProvince(TargetProvince);
    }

    /// <summary>
    /// Обновим данные каждый день (отсчет времени и перерасчет процентов выполнения)
    /// </summary>
    /// <returns>Возвращает истину, если процесс завершен, и здание можно активировать</returns>
    public bool NextDay() {
        // Returns true on the day the counter reaches zero or goes below, and Percentage is not
        // recalculated on that call. Example: BuildingTime 3 gives true on the third call.
        TimeToEnd--;
        if (TimeToEnd <= 0) return true;
        CalculateProgress();
        return false;
    }

    public void CalculateProgress() {
        if (BuildingDefinition != null) {
            // Example: BuildingTime 4 with 1 day left gives 0.75. A BuildingTime of 0 divides by
            // zero and yields a non-finite value.
            Percentage = 1 - ((float)TimeToEnd / BuildingDefinition.BuildingTime);
        }
        else {
            Percentage = 0f;
        }
    }
}
