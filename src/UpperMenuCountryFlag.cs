/*
 * Top-bar flag element that shows the player's country name and flag, and lists the player's
 * provinces in its tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpperMenuCountryFlag : UpperMenuElement
{
	[SerializeField]
	protected Image flag;

	protected override bool SetupTooltip()
	{
		// The base header is not drawn here; the tooltip has only the localized provinces title
		// and one line per province.
		GlobalPlayer player = CurrentPlayer;

		CurrTooltip.SetLine(string.Format("{0}:", LanguageManager.Instance.GetValue("PROVINCES")), null);

		for (int i = 0; i < player.Provinces.Count; i++)
		{
			CurrTooltip.AddLine(player.Provinces[i].Prov.interialName, null, false);
		}

		return true;
	}

	public override void UpdateMe()
	{
		GlobalPlayer player = CurrentPlayer;
		Label.text = player.Country.interialName.ToString();
		flag.sprite = player.Country.flagSprite;
	}
}
