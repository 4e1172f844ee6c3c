using System;

/// <summary>
/// Building menu entry: opens the province building window for its building.
/// </summary>
public class UiCircleBuildingAtProvince : UiCircleMenuButton
{
	public void LoadBuilding(ProvinceBuilding building)
	{
		throw new NotImplementedException();
	}
}
