using System.Collections.Generic;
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

	/// <summary>
	/// Shared by all menus so HideAllMenus can close every open one.
	/// </summary>
	private static List<UiCircleMenu> visibleMenus = new List<UiCircleMenu>();

	private bool isHidden = true;

	private SoundsManager soundManager;

	public static void HideAllMenus()
	{
		// Backwards, because HideMenu removes entries from this list.
		for (int i = visibleMenus.Count - 1; i >= 0; i--)
		{
			visibleMenus[i].HideMenu();
		}
	}

	/// <summary>
	/// Opens the menu at the position with the buttons that show for the current selection.
	/// </summary>
	public void ShowMenu(Vector3 menuPosition)
	{
		visibleMenus.Add(this);
		isHidden = false;
		Position = menuPosition;
		if (menuButtons != null)
		{
			for (int i = 0; i < menuButtons.Length; i++)
			{
				// Activated before the state update so it runs on a live object; buttons that do
				// not show are switched off again.
				menuButtons[i].gameObject.SetActive(true);
				menuButtons[i].RefreshButtonState();
				if (menuButtons[i].ShowInMenu)
				{
					menuButtons[i].ShowButton();
				}
				else
				{
					menuButtons[i].gameObject.SetActive(false);
				}
			}
		}
		if (soundManager == null)
		{
			soundManager = GlobalManager.Instance.SoundManager;
		}
		if (soundManager != null)
		{
			soundManager.PlayOpenCircularMenuSound();
		}
	}

	public void HideMenu()
	{
		if (menuButtons != null && !isHidden)
		{
			for (int i = 0; i < menuButtons.Length; i++)
			{
				if (menuButtons[i] != null)
				{
					menuButtons[i].HideButton();
				}
			}
		}
		visibleMenus.Remove(this);
		isHidden = true;
	}

	private void Awake()
	{
		CalculateButtons();
	}

	private void OnDestroy()
	{
		visibleMenus.Remove(this);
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
