using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Category button of the projects window; switches its category content on and off.
/// </summary>
public class UiProjectCategoryToggle : MonoBehaviour
{
	[SerializeField]
	private Toggle currentToggle;
	[SerializeField]
	private Text nameLabel;
	[SerializeField]
	private Image iconImage;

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

	public NationalProjects Category { get; private set; }

	public void LoadCategory(NationalProjects category, GameObject objectToToggle)
	{
		Category = category;
		GameObjectToToggle = objectToToggle;
		LoadContent(LanguageManager.Instance.GetValue(category.descriptionTextKey), null);
	}

	public void LoadContent(string categoryName, Sprite categoryIcon)
	{
		nameLabel.text = categoryName;
		iconImage.sprite = categoryIcon;
	}

	/// <summary>
	/// The toggle's handler: shows or hides the category's content; a shown category becomes the
	/// window's current one and sizes the master content.
	/// </summary>
	public void StateChanged(bool isOn)
	{
		GameObjectToToggle.SetActive(isOn);
		if (!isOn)
		{
			return;
		}
		if (MasterContent != null && CategoryContent != null)
		{
			MasterContent.sizeDelta = CategoryContent.sizeDelta;
		}
		UnityUiRoot.Instance.ProjectsWindow.SetCategoryToShow(Category, CategoryLoader);
	}
}
