using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One industry profile in the projects window; a click asks for its details.
/// </summary>
public class UiIndustryProfileView : UiBasicView
{
	[SerializeField]
	private RectTransform mainPanel;

	/// <summary>
	/// The profile shown until one is loaded (views placed in a prefab).
	/// </summary>
	[SerializeField]
	private IndustryLevel.Type industryType;

	[SerializeField]
	private Text descriptionLabel;

	[SerializeField]
	private Text resourcesLabel;

	[SerializeField]
	private Text hdiLabel;

	[SerializeField]
	private Image icon;

	/// <summary>
	/// Active while the player has this profile.
	/// </summary>
	[SerializeField]
	private GameObject currentMark;

	private IndustryLevel industryLevel;

	public event Action<IndustryLevel> OnIndustryProfileViewClick;

	public RectTransform MainPanel
	{
		get { return mainPanel; }
	}

	private IndustryLevel CurrentLevel
	{
		get
		{
			if (industryLevel == null)
			{
				industryLevel = GlobalManager.Instance.economy.industryLeveles.Find(level => level.type == industryType);
			}
			return industryLevel;
		}
	}

	/// <summary>
	/// Shows this profile: its name, description and icon.
	/// </summary>
	public void LoadIndustryLevel(IndustryLevel industryLevel)
	{
		this.industryLevel = industryLevel;
		industryType = industryLevel.type;
		Label.text = LanguageManager.Instance.GetValue(industryLevel.localzationKey);
		descriptionLabel.text = LanguageManager.Instance.GetValue(industryLevel.descriptionKey);
		icon.sprite = industryLevel.icon;
	}

	/// <summary>
	/// A program started or ended: an industry program may have changed the profile.
	/// </summary>
	public void ProgramStateChange(Program program)
	{
		if (program.IsIndustryProgram)
		{
			UpdateMe();
		}
	}

	/// <summary>
	/// The requirements against the player's values (free resources / required, HDI / minimum) and
	/// whether this is the player's profile.
	/// </summary>
	public override void UpdateMe()
	{
		IndustryLevel level = CurrentLevel;
		GlobalPlayer player = CurrentPlayer;
		resourcesLabel.text = string.Format("{0}/{1}", player.Economy.NaturalResources.AvailableResources, Mathf.CeilToInt(level.GetRequiredResources(player)));
		hdiLabel.text = string.Format("{0}/{1}", player.Economy.HDI.HdiLevel, level.minimumHDILevel);
		SetObjectActive(currentMark, player.Economy.CurrentIndustryLevel == level);
	}

	/// <summary>
	/// The view's button: asks for this profile's details.
	/// </summary>
	public void ShowDetails()
	{
		if (OnIndustryProfileViewClick != null)
		{
			OnIndustryProfileViewClick(CurrentLevel);
		}
	}
}
