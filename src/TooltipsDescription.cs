using System;
using UnityEngine;

/// <summary>
/// Legacy (NGUI) tooltip text holder of an element.
/// </summary>
public class TooltipsDescription : MonoBehaviour
{
	public void SetText(string text)
	{
		throw new NotImplementedException();
	}

	public void AddText(string text, bool isWarning)
	{
		throw new NotImplementedException();
	}
}
