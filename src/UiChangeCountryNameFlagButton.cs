/*
 * Opens the country name and flag window registered on the UI root.
 */
using UnityEngine;

public class UiChangeCountryNameFlagButton : MonoBehaviour {

	public void ShowChangeCountryNameFlagWindow()
	{
		UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow.Show();
	}
}
