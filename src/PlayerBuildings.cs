/*
 * Runs a player's province construction. StartBuilding charges action points and money, queues a
 * process on the province and reserves resources. Update advances every queued process by a day; a
 * finished process is activated, removed from the queue, and has its resources released.
 * StopBuilding refunds the money and resources but not the action points. The
 * AddBuildingToProvince effect skips the queue and all costs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerBuildings : BaseParameter
{
	public const string ADD_BUILDING_TO_PROVINCE = "AddBuildingToProvince";

	public PlayerBuildings(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
	{
	}

	#region Properties & Methods
	/// <summary>
	/// Effect target: ending effects are ignored, and the getter always returns the empty instance.
	/// </summary>
	public StringPropertyWithTarget AddBuildingToProvince
	{
		private get
		{
            return StringPropertyWithTarget.EmptyInstance;
		}
		set
		{
            if (value.IsEnding)
            {
                return;
            }

            PlayerProvince province = Owner.GetProvince(value.TargetId);
            ProvinceBuilding building = GlobalManager.Instance.Buildings.GetBuilding(value.Value);
            // Activates the building at once, without charging or queuing, but only when it is
            // neither active nor already under construction.
            if (building != null && province != null && !province.IsBuildingActive(value.Value) && !province.IsBuildingInProcess(value.Value))
            {
                ProvinceBuildingProcess buildingProcess = new ProvinceBuildingProcess(building, province);
                buildingProcess.Activate();
            } 
		}
	}

	/// <summary>
	/// The argument is passed to GetBuilding as a building id. Returns null if the global manager
	/// or its building registry is missing.
	/// </summary>
	public ProvinceBuilding GetBuildingDefinition(string provinceId)
	{
		if (GlobalManager.Instance != null && GlobalManager.Instance.Buildings != null)
        {
            return GlobalManager.Instance.Buildings.GetBuilding(provinceId);
        }

		return null;
	}

    public void Update()
    {
        List<PlayerProvince> allProvinces = Owner.Provinces;
        // Walks provinces from last to first; each call advances that province's queue by one day.
        for (int provId = allProvinces.Count - 1; provId >= 0; --provId)
        {
            HandleProvinceBuildings(allProvinces[provId]);
        }
    }

	public void StartBuilding(ProvinceBuilding buildingDefinition, PlayerProvince province)
	{
        // Nothing is charged unless the province belongs to this owner and CanStartBuilding allows
        // the building.
        if (buildingDefinition == null || province == null || province.Owner != Owner || !province.CanStartBuilding(Owner, buildingDefinition, false))
        {
            return;
        }

        Owner.ActionPoints.ParameterValue -= buildingDefinition.ActionPointsCost;
        Owner.Economy.Money.ParameterValue -= buildingDefinition.MoneyCost;
		ProvinceBuildingProcess buildingProcess = new ProvinceBuildingProcess(buildingDefinition, province);
		province.BuildingProcessList.Add(buildingProcess);
        AddResourcesInUse(buildingDefinition.ResourcesCost);

        // Only human-owned provinces get a notification.
        if (province.Owner.IsHumanPlayer)
        {
            GlobalManager.Instance.notificationCenter.PushNotification(new ProvinceBuildingNotification(buildingProcess));
        }
	}

	public void StopBuilding(string buildingId, PlayerProvince province)
	{
        if (province == null)
        {
            return;
        }

        ProvinceBuildingProcess process = province.GetBuildingInProcess(buildingId);
		StopBuilding(process);
	}

	public void StopBuilding(ProvinceBuildingProcess process)
	{
        // The membership check keeps a stopped process from being refunded twice.
        if (process == null || !process.TargetProvince.BuildingProcessList.Contains(process))
        {
            return;
        }

		ProvinceBuilding buildingDefinition = process.BuildingDefinition;
		Owner.Economy.Money.ParameterValue += buildingDefinition.MoneyCost;
		AddResourcesInUse(-buildingDefinition.ResourcesCost);
		// A TimeToEnd of -1 marks the process as stopped before it is removed from the queue.
		process.TimeToEnd = -1;
        process.TargetProvince.BuildingProcessList.Remove(process);
	}

	private void HandleProvinceBuildings(PlayerProvince province)
	{
        if (province == null)
        {
            return;
        }

        List<ProvinceBuildingProcess> buildingList = province.BuildingProcessList;
		// Iterates backwards so that RemoveAt does not shift the next item into an index already
		// visited.
		for (int process = buildingList.Count - 1; process >= 0; --process)
		{
			ProvinceBuildingProcess processItem = buildingList[process];
			bool shouldEnd = processItem.NextDay();
			if (shouldEnd)
			{
				processItem.Activate();
				buildingList.RemoveAt(process);
				AddResourcesInUse(-processItem.BuildingDefinition.ResourcesCost);
			}
		}		
	}

	private void AddResourcesInUse(int resources)
	{
		Owner.Economy.NaturalResources.AddResourcesInUseByBuildings(resources);
	}

    [BoolWithDoubleTargetAttribute]
    public bool IsBuildingInProwince(string buildingId, string provinceId)
    {
        // The province is looked up among all countries, not only the owner's provinces.
        PlayerProvince province = GlobalManager.Instance.Countries.GetPlayerProvinceById(provinceId);
        if (province == null) return false;

        return province.IsBuildingActive(buildingId);
    }

    #endregion
}
