/*
 * Modifier that lists, in an icon bar tooltip, what the current political system requires before
 * war can be declared. Its localized texts are looked up once in the constructor. CalculateValue
 * stores the system and sets the value to 1. HandleIconBarModificator draws only after that and
 * when ShouldBeenShow agrees, and it returns whether it drew.
 */
using System;

[Serializable]
public class ParameterModifierWarRequieres : ParameterModifier
{
	private PoliticSystem currPoliticSystem;

	private string warRequireNegativeRelationsText;

	private string warRequireCasusBelliText;

	private string warRequireUeResolutionText;

	private string noRequiresText;

	private string orText;

	public ParameterModifierWarRequieres(int parmaterModificatorType, BaseParameter parameterOwner)
		: base(parmaterModificatorType, parameterOwner)
	{
		LanguageManager languageManager = LanguageManager.Instance;
		VotingRules.SystemEffectsLocalizationKeys systemEffectsKeys = GlobalManager.Instance.voting.systemEffectsKeys;
		warRequireNegativeRelationsText = languageManager.GetValue(systemEffectsKeys.warRequireNegativeRelationsTextKey);
		warRequireCasusBelliText = languageManager.GetValue(systemEffectsKeys.warRequireCasusBelliTextKey);
		warRequireUeResolutionText = languageManager.GetValue(systemEffectsKeys.warRequireUeResolutionTextKey);
		noRequiresText = languageManager.GetValue(systemEffectsKeys.noRequiresTextKey);
		orText = languageManager.GetValue(systemEffectsKeys.orTextKey);
	}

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
			bool anyRequirementShown = false;
			iconMod.icon.sprite = base.IconSprite;
			iconMod.Clear();
			iconMod.AddTitle(base.InterialName);
			if (currPoliticSystem.warRequireNegativeRelations)
			{
				// The negative-relations line appends the threshold from warRqNegativeRelationVal
				// after its text.
				iconMod.AddLine(string.Format("-{0} {1}", warRequireNegativeRelationsText, currPoliticSystem.warRqNegativeRelationVal));
				anyRequirementShown = true;
			}
			// Casus belli and resolution requirements share one line. With both flags set, the two
			// localized texts are joined by the localized "or" word; with either one alone, only
			// that text is shown.
			if (currPoliticSystem.warRequireCasusBelli || currPoliticSystem.warRequireUeResolution)
			{
				if (currPoliticSystem.warRequireCasusBelli && currPoliticSystem.warRequireUeResolution)
				{
					iconMod.AddLine(string.Format("-{0} {1} {2}", warRequireCasusBelliText, orText, warRequireUeResolutionText));
				}
				else if (currPoliticSystem.warRequireCasusBelli)
				{
					iconMod.AddLine(string.Format("-{0}", warRequireCasusBelliText));
				}
				else if (currPoliticSystem.warRequireUeResolution)
				{
					iconMod.AddLine(string.Format("-{0}", warRequireUeResolutionText));
				}
				anyRequirementShown = true;
			}
			// The tooltip falls back to the no-requirements line only when none of the three flags
			// is set.
			if (!anyRequirementShown)
			{
				iconMod.AddLine(string.Format("-{0}", noRequiresText));
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Any non-null system makes the tooltip eligible; the value itself is fixed at 1.
	/// </summary>
	public void CalculateValue(PoliticSystem politicSystem)
	{
		currPoliticSystem = politicSystem;
		base.CurrentValue = 1f;
	}
}
