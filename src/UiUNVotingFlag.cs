/*
 * Shows one member's flag in the voting panel. Its tooltip lists the message lines that the
 * resolution's GetMessages returns for that member, followed by a total percentage. A click
 * centres the camera on the member's capital and selects it. UpdateFlag must run before the
 * tooltip or click does anything, and the "total" label is resolved in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiUNVotingFlag : UiBasicView
{
	[SerializeField] private Image flag;

	[SerializeField] private string totalValueKey = "TOTAL";

	private GlobalPlayer currPlayer;
	private ResolutionProposition currResolution;
	private string totalValueText;
	
	private void Start()
	{
		totalValueText = LanguageManager.Instance.GetValue(totalValueKey);
	}
	
	public void UpdateFlag(GlobalPlayer player, ResolutionProposition resolution)
	{
		currPlayer = player;
		currResolution = resolution;            
		flag.sprite = currPlayer.Country.flagSprite;
	}

	/// <summary>
	/// dest is passed by ref because Array.Resize replaces the array; it is resized only when the
	/// lengths differ, then every element is copied.
	/// </summary>
	private void CoppyList(List<string> source, ref string[] dest)
	{
		if(source.Count != dest.Length)
		{
			System.Array.Resize<string>(ref dest, source.Count);
		}

		for(int i = 0; i < source.Count; i++)
		{
			dest[i] = source[i];
		}
	}

	/// <summary>
	/// No tooltip for human players or for whoever started the vote being held. Otherwise the
	/// output is the country name header, the Key lines, the Value lines, a blank line, and the
	/// total, for example "TOTAL : 64%".
	/// </summary>
	protected override bool SetupTooltip()
	{
		if (currPlayer != null && currResolution != null && !currPlayer.IsHumanPlayer)
		{
			if (currResolution.VoteForCancel && currPlayer == currResolution.CancelProposer)
			{
				return false;
			}

			if (!currResolution.VoteForCancel && currPlayer == currResolution.Proposer)
			{
				return false;
			}

			CurrTooltip.Clear();
			CurrTooltip.SetLine(string.Empty);
			UiTooltipLine header = CurrTooltip.AddLine(currPlayer.Country.interialName);
			CurrTooltip.AddSeparator(header);

			float totalProvability = 0;
			Pair<List<string>, List<string>> messages = currResolution.GetMessages(currPlayer, out totalProvability);
			AddTextToTooltip(messages.Key);
			AddTextToTooltip(messages.Value);

			CurrTooltip.AddLine(string.Empty);
			CurrTooltip.AddLine(string.Format("{0} : {1}%", totalValueText, totalProvability.ToString("F0")));
			return true;
		}

		return false;
	}

	private void AddTextToTooltip(List<string> textList)
	{
		for(int i = 0; i < textList.Count; i++)
		{
			CurrTooltip.AddLine(textList[i]);            
		}
	}

	public void OnClickAction()
	{
		if (currPlayer != null && currPlayer.CapialProvince != null && GlobalManager.Instance.camSelector != null)
		{
			GlobalManager.Instance.camSelector.SetTarget(currPlayer.CapialProvince.Pos);
			GlobalManager.Instance.camSelector.SelectProvince(currPlayer.CapialProvince);
		}
	}
}
