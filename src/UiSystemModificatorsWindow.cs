using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what the economy-control level would change at a given level.
/// </summary>
public class UiSystemModificatorsWindow : UiBaseWindow
{
	[SerializeField]
	private Text titleLabel;

	[SerializeField]
	private Text descriptionLabel;

	[SerializeField]
	private Text levelLabel;

	[SerializeField]
	private Text gdpGrowLabel;

	[SerializeField]
	private Text taxesLabel;

	[SerializeField]
	private Text debtLabel;

	[SerializeField]
	private Text projectCostLabel;

	public override void OnSpawn()
	{
		UnityUiRoot.Instance.SystemModificatorsWindow = this;
	}

	/// <summary>
	/// The economy-control description from the voting rules, and the values its curves give at
	/// this level: GDP growth bonus, the tax range, the debt interest and project cost multipliers.
	/// </summary>
	public void ShowEconomyControlSimulations(int level)
	{
		VotingRules voting = GlobalManager.Instance.voting;
		LanguageManager language = LanguageManager.Instance;
		VotingRules.ParametersDescription description = voting.GetPoliticParameterDescription(VotingRules.ParametersTypeSingle.EconomyControl);
		if (description != null)
		{
			titleLabel.text = language.GetValue(description.windowTitleKey);
			string text = string.Empty;
			for (int i = 0; i < description.descriptions.Count; i++)
			{
				text += string.Format("{0}\n{1}\n", language.GetValue(description.descriptions[i].paragraphyTitleKey), language.GetValue(description.descriptions[i].paragraphyTextKey));
			}
			descriptionLabel.text = text;
		}

		levelLabel.text = level.ToString();
		gdpGrowLabel.text = GetPercentFormat(voting.GetGdpGrowBonus(level));
		taxesLabel.text = string.Format("{0} - {1}", GetPercentFormat(voting.GetMinTaxes(level)), GetPercentFormat(voting.GetMaxTaxes(level)));
		debtLabel.text = string.Format("{0}x", voting.GetDebtBonus(level).ToString("F2"));
		projectCostLabel.text = string.Format("{0}x", voting.GetProjectCostBonus(level).ToString("F2"));
		Show();
	}
}
