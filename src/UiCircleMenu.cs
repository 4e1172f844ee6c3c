using System;
using UnityEngine;

/// <summary>
/// Circular context menu of UiCircleMenuButton children, opened at a screen position.
/// </summary>
public class UiCircleMenu : MonoBehaviour
{
	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public static void HideAllMenus()
	{
		throw new NotImplementedException();
	}

	public void ShowMenu(Vector3 menuPosition)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Hides each of the menu's buttons.
	/// </summary>
	public void HideMenu()
	{
		if (menuButtons == null)
		{
			return;
		}
		for (int i = 0; i < menuButtons.Length; i++)
		{
			menuButtons[i].HideButton();
		}
	}

	UiCircleMenuButton[] menuButtons;

	/// <summary>
	/// Collects the button children, inactive ones too, and makes this their menu.
	/// </summary>
	public void CalculateButtons()
	{
		menuButtons = GetComponentsInChildren<UiCircleMenuButton>(true);
		for (int i = 0; i < menuButtons.Length; i++)
		{
			menuButtons[i].CurrentMenu = this;
		}
	}
}
