/*
 * When spawned, this root registers itself and its start and buildings-in-province menus with
 * UnityUiRoot. It then has every UiTutorialButton beneath it, inactive ones included, load its
 * references.
 */
using UnityEngine;

public class UiCircleMenuRoot : UiBaseWindow {



	[SerializeField]
	public UiCircleMenu startMenu;
	[SerializeField]
	public UiCircleMenu buildingsInProvinceMenu;
	public UiCircleMenu diplomaticMenu;

	public override void OnSpawn() {
		UnityUiRoot.Instance.StartCircleRoot = this;
		UnityUiRoot.Instance.StartCircleMenu = startMenu;
		UnityUiRoot.Instance.BuildingInProvinceCircularMenu = buildingsInProvinceMenu;
		LoadTutorialButtons();
	}

	void LoadTutorialButtons() {
		var tutorials = GetComponentsInChildren<UiTutorialButton>(true);
		for (int i = 0; i < tutorials.Length; i++)
		{
			tutorials[i].LoadReferences();
		}
	}

}
