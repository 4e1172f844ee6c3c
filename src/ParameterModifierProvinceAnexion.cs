/// <summary>
/// Modifier that shows, in an icon bar tooltip, whether annexing a province requires a core under
/// the current political system. Its localized texts are fetched once in the constructor.
/// CalculateValue must run before the tooltip can appear, because it stores the system and sets the
/// value to 1, and HandleIconBarModificator requires both to be non-null and nonzero.
/// </summary>
public class ParameterModifierProvinceAnexion : ParameterModifier
{
	private PoliticSystem currPoliticSystem;

	private string coreRequireToAnnexationText;

	private string noRequiresText;

	public ParameterModifierProvinceAnexion(int parmaterModificatorType, BaseParameter parameterOwner)
		: base(parmaterModificatorType, parameterOwner)
	{
		LanguageManager languageManager = LanguageManager.Instance;
		VotingRules.SystemEffectsLocalizationKeys systemEffectsKeys = GlobalManager.Instance.voting.systemEffectsKeys;
		coreRequireToAnnexationText = languageManager.GetValue(systemEffectsKeys.coreRequireToAnnexationText);
		noRequiresText = languageManager.GetValue(systemEffectsKeys.noRequiresTextKey);
	}

	/// <summary>
	/// Copies only the display name and icons from another modifier; the value and the political
	/// system are left untouched.
	/// </summary>
	public void CopyFormatData(ParameterModifier source)
	{
		base.InterialName = source.InterialName;
		base.Icon = source.Icon;
		base.IconSprite = source.IconSprite;
	}

	public override bool HandleIconBarModificator(UiIconBarModificator iconMod)
	{
		if (currPoliticSystem != null && base.CurrentValue != 0f && ShouldBeenShow())
		{
			iconMod.icon.sprite = base.IconSprite;
			iconMod.Clear();
			iconMod.AddTitle(base.InterialName);
			if (currPoliticSystem.coreRequireToAnnexation)
			{
				iconMod.AddLine(string.Format("-{0}", coreRequireToAnnexationText));
			}
			else
			{
				iconMod.AddLine(string.Format("-{0}", noRequiresText));
			}
			return true;
		}
		return false;
	}

	public void CalculateValue(PoliticSystem politicSystem)
	{
		currPoliticSystem = politicSystem;
		base.CurrentValue = 1f;
	}
}
