/*
 * Fills the detail panel for the resolution picked in a list view: its name (prefixed with the
 * localized cancel word for cancel votes), description, proposer, days left, support against the
 * required share, per-member support flags, target players, cancel proposer, the approve toggle
 * and the lobby controls. SelectResolutionView is the entry point. It assigns CurrResolution
 * before anything else because every helper reads currResolution. Flag widgets are pooled in two
 * lists that only grow; surplus widgets are hidden rather than destroyed. ApproveWidgetHandle
 * turns an approve choice into adding or removing the local player as a supporter of the
 * resolution being shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiUNCurrentVotingResolution : MonoBehaviour
{
	[SerializeField] private Text resolutionName;
	[SerializeField] private Text desctiptionName;
	[SerializeField] private UiUNMemberView proposerName;
	[SerializeField] private Text votingTimeName;
	/// <summary>
	/// Text shows "support% / required%", and the slider shows the same support share scaled to
	/// 0..1.
	/// </summary>
	[SerializeField] private Text propositionProgressBarText;
	[SerializeField] private Slider propositionProgressBar;
	[SerializeField] private Image propositionProgressBarColor;
	
	[SerializeField] private GameObject disapprovalFlagRoot;
	[SerializeField] private GameObject supportFlagRoot;
	[SerializeField] private UiUNVotingFlag disapprovalFlagPrefab;
	
	/// <summary>
	/// Reflects whether the local player supports the shown resolution; ToggleApproval and
	/// ResetApprove set isOn from the resolution's supporter data.
	/// </summary>
	[SerializeField] private Toggle aproveVoting;

	[SerializeField] private GameObject targetsListObject;
	
	[SerializeField] private GameObject cancelProposerObject;
	[SerializeField] private UiUNMemberView cancelProposerLabel;
	[SerializeField] private GameObject cancelButton;
	
	/// <summary>
	/// These keys are resolved once in Awake, so changing them afterwards does not change the
	/// displayed text.
	/// </summary>
	[SerializeField] private string durationLocalizationKey = "DAYS_LEFT"; 
	[SerializeField] private string cancelResolutionLocalizationKey = "CANCEL"; 
	/// <summary>
	/// Fixed slots filled in order with target players; targets beyond the number of slots are not
	/// shown.
	/// </summary>
	[SerializeField] private List<UiResolutionTargetPlayer> targetsList = new List<UiResolutionTargetPlayer>();

	private string durationText;
	private string cancelResolutionText;
	
#region LOBBY_NAMES
	[Space]
	[SerializeField] private Button lobbyButton;
	[SerializeField] private Text lobbyChance;
	[SerializeField] private Text lobbyVoteChange;

	/// <summary>
	/// Each CostSettings drives one label of the lobby block: money cost, action point cost and
	/// remaining cooldown days.
	/// </summary>
	[SerializeField] private CostSettings lobbyMoneyCost;
	[SerializeField] private CostSettings lobbyApCost;
	[SerializeField] private CostSettings lobbyCooldown;
#endregion
	
	/// <summary>
	/// One pooled flag per UN member in each list; a member's flag is active in exactly one of the
	/// two lists.
	/// </summary>
	private List<UiUNVotingFlag> disapprovalFlags = new List<UiUNVotingFlag>();
	private List<UiUNVotingFlag> supportFlags = new List<UiUNVotingFlag>();

	/// <summary>
	/// Holds the value from before the last assignment and is used only to detect that the shown
	/// resolution changed.
	/// </summary>
	private ResolutionProposition prevResolution;
	private ResolutionProposition currResolution;
	/// <summary>
	/// The setter stores the new resolution first and, when it differs from the one shown, resets
	/// the approve toggle from it, so the toggle's callback acts on the new resolution.
	/// </summary>
	public ResolutionProposition CurrResolution {
		get { return currResolution; } 
		set
		{
			// The new value is stored before ResetApprove runs, so any toggle callback triggered
			// by the reset already sees the new resolution.
			prevResolution = currResolution;
			currResolution = value;

			if(prevResolution != currResolution)
			{
				ResetApprove(value);
			}
		}
	}

	/// <summary>
	/// Localized strings are looked up once, which requires LanguageManager.Instance to exist when
	/// this component wakes.
	/// </summary>
	private void Awake()
	{
		durationText = LanguageManager.Instance.GetValue(durationLocalizationKey);
		cancelResolutionText = LanguageManager.Instance.GetValue(cancelResolutionLocalizationKey);
	}

	/// <summary>
	/// Returns false and leaves the displayed texts as they were when the view has no active
	/// resolution; CurrResolution is still set to null, so later approve or cancel handling does
	/// nothing until the next selection.
	/// </summary>
	public bool SelectResolutionView(UiUNBasicView resolutionView)
	{
		CurrResolution = resolutionView.CurrentActiveResolution;		

		if (currResolution == null)
		{
			return false;
		}

		ResolutionsManager resolutionManger = GlobalManager.Instance.resolutionsManager;
		GlobalPlayer player = GlobalManager.Instance.Player;
		// && binds tighter than ||, so this is true when the local player started the vote being
		// held: the proposer on a normal vote, or the cancel proposer on a cancel vote.
		bool humanInitiateVoiting = !CurrResolution.VoteForCancel && CurrResolution.Proposer == player 
			|| CurrResolution.VoteForCancel && CurrResolution.CancelProposer == player;

		if (!currResolution.VoteForCancel)
		{
			resolutionName.text = currResolution.ResolutionName;
		}
		else
		{
			resolutionName.text = string.Format("{0} {1}", cancelResolutionText, currResolution.ResolutionName);
		}

		desctiptionName.text = currResolution.ResolutionText;
		proposerName.UpdateMember(currResolution.Proposer);
		votingTimeName.text = string.Format("{0} - {1}", currResolution.VotingTime.ToString(), durationText);
		UpdateCancelProposer();

		// The comparison uses the raw percentage, but the text rounds it: 49.6 against a
		// requirement of 50 shows "50% / 50%" and is still coloured red.
		float propositionPercenatage = resolutionManger.GetSupportPercentage(currResolution);
		if (propositionPercenatage >= currResolution.RequiredSupport)
		{
			propositionProgressBarColor.color = Color.green;
		}
		else
		{
			propositionProgressBarColor.color = Color.red;
		}
		propositionProgressBarText.text = string.Format("{0}% / {1}%", propositionPercenatage.ToString("F0"), currResolution.RequiredSupport.ToString("F0"));
		// A support of 55 gives a slider value of 0.55.
		propositionProgressBar.value = propositionPercenatage * 0.01f;
		UpdateDisapprovalFlags(resolutionManger);
		UpdateSupportFlags(resolutionManger);
		UpdateTargetsList();

		ToggleCancel(resolutionManger);
		// Passes reset as false; the toggle state is taken from the resolution's supporter data
		// either way.
		ToggleApproval(currResolution, humanInitiateVoiting, false, resolutionManger);

		UpdateLobbyButton(humanInitiateVoiting);

		return true;
	}

	/// <summary>
	/// Ignored when nothing is shown or when the local player started the vote being held, so the
	/// initiator's own support cannot be changed from here; true adds the player as a supporter,
	/// false removes them and passes whether this is a cancel vote.
	/// </summary>
	public void ApproveWidgetHandle(bool state)
	{
		if (currResolution == null)
		{
			return;
		}

		GlobalPlayer player = GlobalManager.Instance.Player;
		bool cancelVoitng = currResolution.VoteForCancel;        

		if (!cancelVoitng && currResolution.Proposer == player)
		{
			// Nie mo¿na anulowaæ w³asnej propozycji !
			return;
		}

		if(cancelVoitng && currResolution.CancelProposer == player)
		{
			// Nie mo¿na anulowaæ w³asnej propozycji !
			return;
		}

		if (currResolution != null)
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

	/// <summary>
	/// Only asks for confirmation; the title is the resolution name and the body is a localized
	/// message. Cancel runs only on the yes answer.
	/// </summary>
	public void CancelProposition()
	{
		if (currResolution != null)
		{
			ResolutionsManager resolutionManger = GlobalManager.Instance.resolutionsManager;
			string baseText = LanguageManager.Instance.GetValue(resolutionManger.Localization.CancelPropositionMessageKey);
			UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(Cancel, null, currResolution.ResolutionName, baseText, UiPopupSetupManager.PopupType.resolutionVoteRemove, true, null);
		}
	}

	/// <summary>
	/// Uses currResolution as it stands when the player confirms, not when the popup opened.
	/// </summary>
	private void Cancel()
	{
		ResolutionsManager resolutionManger = GlobalManager.Instance.resolutionsManager;
		resolutionManger.CancelVoting(GlobalManager.Instance.Player, currResolution);
	}

	/// <summary>
	/// The lobby block is visible only when the resolution allows lobbying and the local player
	/// started the vote. The button is usable only when the cooldown is at or below 0 and the
	/// player's action points cover ApCostToLobby; money is shown but not checked here. Example:
	/// cooldown 0, 3 AP, cost 5 gives a grey, non-interactable button.
	/// </summary>
	private void UpdateLobbyButton(bool humanInitiateVoiting)
	{
		ResolutionsManager resolutionManger = GlobalManager.Instance.resolutionsManager;
		GlobalPlayer player = GlobalManager.Instance.Player;
		bool isActive = CurrResolution != null && CurrResolution.IsLobbyAvailable && humanInitiateVoiting == true;
		SetObjectState(lobbyButton.gameObject, isActive);

		if (!isActive)
		{
			return;
		}

		GlobalPlayer playerObject = GlobalManager.Instance.Player;
		bool isLobbiButtonActive = resolutionManger.CurrentLobbyCooldown <= 0 && playerObject.ActionPoints.ParameterValue >= CurrResolution.ApCostToLobby;
		Color buttonBaseColor = isLobbiButtonActive ? Color.white : Color.gray;
		lobbyButton.targetGraphic.color = buttonBaseColor;
		lobbyButton.interactable = isLobbiButtonActive;
		lobbyVoteChange.text = string.Format("{0}%", CurrResolution.CurrentResolutionsManager.LobbyAdditionalPoints.ToString("F0"));
		// The probability is stored as a fraction, so 0.35 displays as "35%".
		lobbyChance.text = string.Format("{0}%", (CurrResolution.CurrentResolutionsManager.LobbySuccessProbability * 100.0f).ToString("F0"));
		// A money shortfall keeps white text, while an action point shortfall turns the label red.
		lobbyMoneyCost.SetCost(playerObject.Economy.Money.ParameterValue, CurrResolution.MoneyCostToLobby, Color.white);
		lobbyApCost.SetCost(playerObject.ActionPoints.ParameterValue, CurrResolution.ApCostToLobby, Color.red);
		lobbyCooldown.SetTime(resolutionManger.CurrentLobbyCooldown);
	}

	/// <summary>
	/// Checks availability and cooldown again at click time, but not action points, before playing
	/// the optional sound and calling TryLobby.
	/// </summary>
	public void LobbyClick()
	{
		ResolutionsManager resolutionManger = GlobalManager.Instance.resolutionsManager;
		SoundsManager soundManager = GlobalManager.Instance.SoundManager;

		if (CurrResolution != null && CurrResolution.IsLobbyAvailable && resolutionManger.CurrentLobbyCooldown <= 0)
		{
			if (soundManager != null)
			{
				soundManager.PlaySound(soundManager.LobbyButtonSound);
			}
			CurrResolution.TryLobby();
		}
	}
	/// <summary>
	/// The cancel proposer row appears only while the resolution has a cancel proposer.
	/// </summary>
	private void UpdateCancelProposer()
	{
		if (CurrResolution == null || CurrResolution.CancelProposer == null)
		{
			SetObjectState(cancelProposerObject, false);
			return;
		}

		SetObjectState(cancelProposerObject, true);
		GlobalPlayer currentCancelProposer = CurrResolution.CancelProposer;
		cancelProposerLabel.UpdateMember(currentCancelProposer);
	}

	/// <summary>
	/// Slot i shows target i. With 3 targets and 5 slots, slots 0 to 2 show players and slots 3 and
	/// 4 are hidden.
	/// </summary>
	private void UpdateTargetsList()
	{
		if (CurrResolution == null || !CurrResolution.TargetSelectedByPlayer)
		{
			SetObjectState(targetsListObject, false);
			return;
		}

		SetObjectState(targetsListObject, true);
		List<GlobalPlayer> targets = CurrResolution.DefinedTargetPlayers;
		int playerNationsCount = targets.Count;

		for (int i = 0; i < targetsList.Count; i++)
		{
			UiResolutionTargetPlayer targetSlot = targetsList[i];
			if (playerNationsCount > 0 && i < playerNationsCount)
			{
				SetObjectState(targetSlot.gameObject, true);
				GlobalPlayer player = targets[i];
				targetSlot.LoadPlayer(player);
			}
			else
			{
				SetObjectState(targetSlot.gameObject, false);
			}
		}
	}
		
	private void UpdateDisapprovalFlags(ResolutionsManager resolutionManger)
	{
		UpdateFlagList(resolutionManger, disapprovalFlagRoot, disapprovalFlags, false);
	}
	
	private void UpdateSupportFlags(ResolutionsManager resolutionManger)
	{
		UpdateFlagList(resolutionManger, supportFlagRoot, supportFlags, true);
	}
	
	/// <summary>
	/// Grows the pool to the current member count; new flags start inactive under root, and both
	/// lists use disapprovalFlagPrefab. Each member's flag is shown here only when their presence
	/// in SupportersList matches onSupport. For example, 5 members with 2 supporters show 2 flags
	/// in the support list and 3 in the disapproval list. Flags past the member count are hidden.
	/// </summary>
	private void UpdateFlagList(ResolutionsManager resolutionManger, GameObject root, List<UiUNVotingFlag> flags, bool onSupport)
	{
		List<GlobalPlayer> playerNations = resolutionManger.CurrentMembers;
		int playerNationsCount = playerNations.Count;
		int flagDiff = playerNationsCount - flags.Count;
		
		if (flagDiff > 0)
		{
			for (int i = 0; i < flagDiff; i++)
			{
				UiUNVotingFlag newFlag = Object.Instantiate(disapprovalFlagPrefab);
				newFlag.transform.SetParent(root.transform);
				// SetParent keeps world scale by default, so the local scale is reset to keep the
				// flag at its prefab size under a scaled UI root.
				newFlag.transform.localScale = Vector3.one;
				newFlag.gameObject.SetActive(false);
				flags.Add(newFlag);
			}
		}
		
		for (int i = 0; i < flags.Count; i++)
		{
			UiUNVotingFlag flag = flags[i];
			if (i < playerNationsCount)
			{
				GlobalPlayer player = playerNations[i];
				bool containsPlayerOnSupport = currResolution.SupportersList.Contains(player); 
				if ((!onSupport && !containsPlayerOnSupport) || (onSupport && containsPlayerOnSupport))
				{
					flag.UpdateFlag(player, currResolution);
					flag.gameObject.SetActive(true);
				}
				else
				{
					flag.gameObject.SetActive(false);
				}
			}
			else
			{
				flag.gameObject.SetActive(false);
			}
		}        
	}
	
	/// <summary>
	/// Hides the cancel button on every selection.
	/// </summary>
	private void ToggleCancel(ResolutionsManager resolutionManger)
	{
		cancelButton.SetActive(false);
	}
	
	/// <summary>
	/// The toggle is hidden from the vote's initiator and from non-members, but its isOn value is
	/// synced from IsPlayerSupported in every case.
	/// </summary>
	private void ToggleApproval(ResolutionProposition resolution, bool humanInitiateVoiting, bool reset, ResolutionsManager resMgr)
	{
		GlobalPlayer player = GlobalManager.Instance.Player;

		if (humanInitiateVoiting || !resMgr.IsMember(player))
		{
			aproveVoting.gameObject.SetActive(false);
		}
		else
		{
			aproveVoting.gameObject.SetActive(true);
		}

		// Assigning isOn raises the toggle's onValueChanged when the value actually changes.
		aproveVoting.isOn = currResolution.IsPlayerSupported(player);
	}

	/// <summary>
	/// Calls SetActive only when the state differs.
	/// </summary>
	private void SetObjectState(GameObject gameObject, bool isActive)
	{
		if (gameObject.activeSelf != isActive)
		{
			gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Clears the toggle regardless of the shown resolution.
	/// </summary>
	public void ResetAprove()
	{
		aproveVoting.isOn = false;
	}

	/// <summary>
	/// A null proposition turns the toggle off; otherwise it is on when the local player is listed
	/// as a supporter.
	/// </summary>
	public void ResetApprove(ResolutionProposition proposition)
	{
		GlobalPlayer player = GlobalManager.Instance.Player;
		aproveVoting.isOn = proposition != null && proposition.SupportersList.Contains(player);
	}

	[System.Serializable]
	private class CostSettings
	{
		[SerializeField] private GameObject valueObject;
		[SerializeField] private Text valueLabel;
		private string valueFormat = "{0}/{1}";

		/// <summary>
		/// Hidden when the required amount is 0 or less. Otherwise the current value is clamped
		/// into 0..required. For example, 120 money against a cost of 50 shows "50/50" in white,
		/// and 30 against 50 shows "30/50" in missingResourcesColor.
		/// </summary>
		public void SetCost(int currentValue, int requiredValue, Color missingResourcesColor)
		{
			bool costAvilable = requiredValue > 0;
			SetObjectActive(valueObject, costAvilable);

			if (costAvilable)
			{
				int finalCurrValue = Mathf.Clamp(currentValue, 0, requiredValue);
				bool costTooHigh = finalCurrValue < requiredValue;
				Color labelColor = costTooHigh ? missingResourcesColor : Color.white;
				if (valueLabel.color != labelColor)
				{
					valueLabel.color = labelColor;
				}
				string labelText = string.Format(valueFormat, finalCurrValue.ToString(), requiredValue.ToString()); 
				SetLabelText(valueLabel, labelText);
			}
		}

		/// <summary>
		/// Hidden when no cooldown days remain (0 or less); otherwise the label shows the plain day
		/// count.
		/// </summary>
		public void SetTime(int daysLeft)
		{
			bool isActive = daysLeft > 0;
			SetObjectActive(valueObject, isActive);

			if (isActive)
			{
				SetLabelText(valueLabel, daysLeft.ToString());
			}
		}

		private void SetLabelText(Text label, string text)
		{
			if (label.text != text)
			{
				label.text = text;
			}
		}

		/// <summary>
		/// Tolerates a null object, unlike SetLabelText, which needs a label.
		/// </summary>
		private void SetObjectActive(GameObject currentObject, bool isActive)
		{
			if (currentObject != null && currentObject.activeSelf != isActive)
				currentObject.SetActive(isActive);            
		}
	}
}
