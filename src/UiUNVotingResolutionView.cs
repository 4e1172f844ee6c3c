/*
 * One row in the voting list. It shows the name (prefixed for cancel votes), days left, support
 * against the requirement in green or red text, effect icons, an approve toggle and a marker for
 * votes started by a human player. The CurrResolution setter also publishes the value as
 * CurrentActiveResolution, which the detail panel reads on selection. ApproveWidgetHandle adds or
 * removes the local player as a supporter when they are a member and not the vote's initiator.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiUNVotingResolutionView : UiUNBasicView
{
	[SerializeField] private Text resolutionName;
	[SerializeField] private Text votingTimeName;
	[SerializeField] private Text propositionProgressBarText;
	[SerializeField] private Toggle aproveVoting;
	[SerializeField] private GameObject ownVoting;

	[SerializeField] private Transform effectListRoot;
	[SerializeField] private UiEffectIcon effectPrafab;

	[SerializeField] private string durationLocalizationKey = "DAYS_LEFT"; 
	[SerializeField] private string cancelResolutionLocalizationKey = "CANCEL"; 

	private List<UiEffectIcon> effects = new List<UiEffectIcon>();

	private ResolutionProposition currResolution;
	private ResolutionProposition prevResolution;
	/// <summary>
	/// Resets the toggle only when the resolution changes, but always forwards the value to
	/// CurrentActiveResolution.
	/// </summary>
	public ResolutionProposition CurrResolution {
		get { return currResolution; } 
		set
		{
			prevResolution = currResolution;
			currResolution = value;
			if (prevResolution != currResolution)
			{
				ResetApprove(value);
			}
			CurrentActiveResolution = value;
		}
	}

	/// <summary>
	/// Set and cleared by the owning list during its UpdateMe to mark slots filled in that pass.
	/// </summary>
	private bool listElementFixingFlag;
	public bool ListElementFixingFlag {
		get { return listElementFixingFlag; } 
		set { listElementFixingFlag = value; }
	}

	private ResolutionsManager CurrResolutionsManager
	{
		get { return GlobalManager.Instance.resolutionsManager; }
	}

	private string durationText;
	private string cancelResolutionText;

	protected override void Awake()
	{
		base.Awake();
		durationText = LanguageManager.Instance.GetValue(durationLocalizationKey);
		cancelResolutionText = LanguageManager.Instance.GetValue(cancelResolutionLocalizationKey);
	}
	
	/// <summary>
	/// Does nothing without a resolution. The toggle is resynced from the supporter list on every
	/// refresh.
	/// </summary>
	public void UpdateResolution(bool resetButtons)
	{
		bool result = true;
		if (currResolution == null)
		{
			return;
		}
		
		ResolutionsManager resolutionManger = CurrResolutionsManager;
		
		if (!currResolution.VoteForCancel)
		{
			resolutionName.text = currResolution.ResolutionName;
		}
		else
		{
			resolutionName.text = string.Format("{0} {1}", cancelResolutionText, currResolution.ResolutionName);
		}
		
		votingTimeName.text = string.Format("{0} {1}", currResolution.VotingTime.ToString(), durationText);
		
		float propositionPercenatage = resolutionManger.GetSupportPercentage(currResolution);
		propositionProgressBarText.text = string.Format("{0}% / {1}%", propositionPercenatage.ToString("F0"), currResolution.RequiredSupport.ToString("F0"));
		
		// Same threshold rule as the detail panel: green once support reaches RequiredSupport.
		if (propositionPercenatage >= currResolution.RequiredSupport)
		{
			propositionProgressBarText.color = Color.green;
		}
		else
		{
			propositionProgressBarText.color = Color.red;
		}

		ResetApprove(currResolution);

		UpdateEffectsIcons(currResolution.EffectsToDisplay, effects, effectPrafab, effectListRoot);

		ResolutionsManager resMgr = GlobalManager.Instance.resolutionsManager;
		bool humanPlayerResolution = false;
		// The initiator is the proposer on normal votes and the cancel proposer on cancel votes,
		// which must then be non-null.
		if(!currResolution.VoteForCancel)
		{
			humanPlayerResolution = currResolution.Proposer.IsHumanPlayer;
		}
		else
		{
			humanPlayerResolution = currResolution.CancelProposer.IsHumanPlayer;
		}

		// result stays true, so isMember is IsMember's answer. The toggle shows for members only
		// on resolutions started by a non-human player, and ownVoting shows when any human player
		// started the vote, not only the local one.
		bool isMember = resMgr.IsMember(GlobalManager.Instance.Player) == result;
		aproveVoting.gameObject.SetActive(!humanPlayerResolution && isMember);
		ownVoting.gameObject.SetActive(humanPlayerResolution == result);
	}

	public void ResetApprove(ResolutionProposition proposition)
	{
		GlobalPlayer player = GlobalManager.Instance.Player;
		aproveVoting.isOn = proposition != null && proposition.SupportersList.Contains(player);
	}

	/// <summary>
	/// Unlike the detail panel's handler, this also requires the local player to be a member before
	/// changing support.
	/// </summary>
	public void ApproveWidgetHandle(bool state)
	{
		if (currResolution == null)
		{
			return;
		}

		GlobalPlayer player = GlobalManager.Instance.Player;
		ResolutionsManager resMgr = GlobalManager.Instance.resolutionsManager;
		bool cancelVoitng = currResolution.VoteForCancel;        

		if (!cancelVoitng && currResolution.Proposer == player)
		{
			return;
		}

		if(cancelVoitng && currResolution.CancelProposer == player)
		{
			return;
		}

		if (currResolution != null && resMgr.IsMember(player))
		{
			if (state)
			{
				currResolution.AddSupporter(player);
			}
			else
			{
				currResolution.RemoveSupporter(player, cancelVoitng, false);
			}
		}
	}
}
