using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Category button of the projects window; switches its category content on and off.
/// </summary>
public class UiProjectCategoryToggle : MonoBehaviour
{
	[SerializeField]
	private Toggle currentToggle;

	public Toggle CurrentToggle
	{
		get { return currentToggle; }
		set { currentToggle = value; }
	}

	public RectTransform MasterContent { get; set; }

	public RectTransform CategoryContent { get; set; }

	public GameObject GameObjectToToggle { get; set; }

	public UiProjectCategoryLoader CategoryLoader { get; set; }

	public UiIndustryProfileViewLoader IndustryProfileLoader { get; set; }

	public void LoadCategory(NationalProjects category, GameObject objectToToggle)
	{
		throw new NotImplementedException();
	}

	public void LoadContent(string categoryName, Sprite categoryIcon)
	{
		throw new NotImplementedException();
	}

	public void StateChanged(bool isOn)
	{
		throw new NotImplementedException();
	}
}
