using System;
using UnityEngine;

/// <summary>
/// Shows the player's used and available project slots in the projects window.
/// </summary>
public class UiProjectSlotsPanel : MonoBehaviour
{
	public void RefreshPanel()
	{
		throw new NotImplementedException();
	}
}
