using UnityEngine;

/// <summary>
/// Building menu entry: opens the province building window for its building.
/// </summary>
public class UiCircleBuildingAtProvince : UiCircleMenuButton
{
	ProvinceBuilding building;

	public void LoadBuilding(ProvinceBuilding building)
	{
		this.building = building;
		icon.sprite = building.BuildingIcon;
		TooltipBasicText = LanguageManager.Instance.GetValue(building.BuildingNameKey);
	}

	/// <summary>
	/// A building already standing in the selected province has nothing left to offer; the window
	/// shows the rest (costs, a build in progress, a missing project).
	/// </summary>
	protected override void UpdateButtonState()
	{
		ShowInMenu = building != null && SelectedProvince != null && SelectedProvince.PlayerProv != null
			&& !SelectedProvince.PlayerProv.IsBuildingActive(building.BuildingId);
	}

	public override void ButtonAction()
	{
		base.ButtonAction();
		if (IsEnabled && building != null && SelectedProvince != null)
		{
			UnityUiRoot.Instance.ProvinceBuildingWindow.ShowWindow(SelectedProvince.PlayerProv, building);
			CurrentMenu.HideMenu();
		}
	}
}
