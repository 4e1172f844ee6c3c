/*
 * Displays a confirmation dialog for a block operation. ShowBlockWindow stores the
 * BlockOperationData it is given and, depending on the operation type, fills the window either as
 * a join/invite view with requirement and cost readouts or as a leave/remove view with the
 * penalties. BlockOperationAccept later reads that stored data to call
 * BlockManager.DoBlockOperation, so ShowBlockWindow must run first. Accept hides the window
 * whether or not the operation ran. Requirement and resource labels turn red when the stored
 * figures fall short, and the confirm button is greyed out and disabled when the data does not
 * allow the operation.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

public class UiBlockJoinWindow : UiBaseWindow {

	[SerializeField]
	UnityEngine.UI.Button yesButton;
	[SerializeField]
	UnityEngine.UI.Text yesButtonText;

	[SerializeField]
	UnityEngine.UI.Text blockWindowTitle;
	[SerializeField]
	UnityEngine.UI.Text description;
	[SerializeField]
	UnityEngine.UI.Text relation;
	[SerializeField]
	UnityEngine.UI.Text supremancy;

	[SerializeField]
    UnityEngine.GameObject costNode;
	[SerializeField]
	UnityEngine.UI.Text joinApCost;
	[SerializeField]
	UnityEngine.UI.Text joinMoneyCost;

	[SerializeField]
    UnityEngine.UI.Text maintenceApCost;
	[SerializeField]
	UnityEngine.UI.Text maintenceMoneyCost;

	[SerializeField]
	UnityEngine.UI.Text dateWhenJoiningBeAviable;

	[SerializeField]
	UnityEngine.UI.Text requirementsOrEffectsLabel;
	/// <summary>
	/// Objects shown in the join/invite view and hidden in the leave/remove view;
	/// ShowAdditionalInfo toggles them together.
	/// </summary>
	[SerializeField]
	List<GameObject> objectToHideOnLeaveBlock;

	/// <summary>
	/// Replaced by every ShowBlockWindow call before its null/Empty check, and read later by
	/// BlockOperationAccept.
	/// </summary>
	private BlockManager.BlockOperationData blockData;

	public BlockManager.BlockOperationData BlockData { get { return blockData; } }

	/// <summary>
	/// The localized texts are used as string.Format patterns, so they must carry the placeholders
	/// filled below: two arguments for invite and remove, one for leave.
	/// </summary>
	[SerializeField]
	string inviteToBlockKey = "INVITE_TO_BLOCK";
	[SerializeField]
	string removeFromBlockKey = "REMOVE_FROM_BLOCK";
	[SerializeField]
	string leaveBlockKey = "LEAVE_BLOCK";

	[SerializeField]
	string requirementsKey = "INVITE_TO_BLOCK_REQUIREMENTS";
	[SerializeField]
	string effectsKey = "REMOVE_FROM_BLOCK_EFFECTS";

	public override void OnSpawn()
	{
		// Registers this instance on the UI root so other code can reach the window through that
		// property.
		UnityUiRoot.Instance.BlockJoiWindow = this;
	}

	public void BlockOperationAccept()
	{
		BlockManager blocks = GlobalManager.Instance.blocks;
		// The operation runs only when data is present and allows it; otherwise accept just hides
		// the window.
		if (blockData != null && blockData.AllowToApplyOperation)
			blocks.DoBlockOperation(blockData.playerWhoWantBlockOpertion,blockData.playerMemberOfBlock, blockData.operationType, false);
		HideWindow();
	}

	public void ShowBlockWindow(BlockManager.BlockOperationData blockOperationData)
	{
		LanguageManager lang = LanguageManager.Instance;
		blockData = blockOperationData;
		// Null or Empty data leaves the window unfilled and unshown, although blockData has
		// already been replaced.
		if (blockData == null || blockData.operationType == BlockManager.BlockOperation.Empty)
			return;
		switch (blockData.operationType)
		{
		// The three join-type operations share the invite view; every other type, LeaveFrom
		// included, falls to the leave view.
		case BlockManager.BlockOperation.CreateNew: 
		case BlockManager.BlockOperation.InviteTo: 
		case BlockManager.BlockOperation.JoinTo: 
			yesButtonText.text = lang.GetValue("INVITE");
			JoinWindow();
			break;

		default: 
			yesButtonText.text = lang.GetValue("DETACH");
			LeaveWindow();
			break;
		}
	}

	private void JoinWindow()
	{
		// The block named in the description is the target player's block if it has one, else the
		// requesting player's.
		Block playerBlock = blockData.playerMemberOfBlock.MemberOfBlock;
		if (playerBlock == null)
			playerBlock = blockData.playerWhoWantBlockOpertion.MemberOfBlock;
		// Join costs are shown only for CreateNew and InviteTo; JoinTo hides them.
		if (blockData.operationType == BlockManager.BlockOperation.CreateNew || 
			blockData.operationType == BlockManager.BlockOperation.InviteTo)
			costNode.SetActive(true);
		else
			costNode.SetActive(false);
		// Relation is floored before the comparison, so 49.9 against a requirement of 50 becomes
		// 49 and is marked red.
		int relationValueInt = Mathf.FloorToInt(blockData.relation);
		
		this.SetupRequireLabel(relation, relationValueInt >= blockData.requireRelation);
		this.SetupRequireLabel(supremancy, blockData.ownedArmy >= blockData.neededArmy);
		this.SetupResourcesLabels(blockData.playerWhoWantBlockOpertion, joinMoneyCost, joinApCost, blockData.joinMoneyCost, blockData.joinApCost);
        
		SetWindowAsInvite(true);
		relation.text = string.Format("{0}/{1}",relationValueInt.ToString(), blockData.requireRelation.ToString());
		supremancy.text = string.Format("{0}/{1}",blockData.ownedArmy.ToString(), blockData.neededArmy.ToString());
		maintenceApCost.text = blockData.maintanceApCost.ToString();
		maintenceMoneyCost.text = blockData.maintanceMoneyCost.ToString();

		LanguageManager lang = LanguageManager.Instance;
		string invitedCountryName = blockData.playerMemberOfBlock.Country.interialName;
		string invaitingCountryName = blockData.playerWhoWantBlockOpertion.Country.interialName;
		// When either player has a block, its name replaces the requesting country's name as the
		// second format argument.
		if (playerBlock != null)
			invaitingCountryName = playerBlock.BlockName;

		// The date row's parent is shown only while joining is unavailable, and the date text is
		// refreshed only in that case.
		bool isAviable = blockData.playerWhoWantBlockOpertion.IsJoiningToBlockAvailable();
		(dateWhenJoiningBeAviable.transform.parent).gameObject.SetActive(!isAviable);
		if (!isAviable) {
			dateWhenJoiningBeAviable.text = GlobalManager.Instance.timer.GetDateInSpecificDay(blockData.playerWhoWantBlockOpertion.DayWhenJoiningToBlockWillBeAvailable);
		}

		// The button state follows the data's permission, matching the check BlockOperationAccept
		// repeats.
		if (!blockData.AllowToApplyOperation) {
			SetConfirmButtonActive (false);
		} else {
			SetConfirmButtonActive (true);
		}

		string desc = lang.GetValue (inviteToBlockKey);
		description.text = string.Format (desc, invitedCountryName, invaitingCountryName);

		Show ();
	}

	private void LeaveWindow()
	{
		SetWindowAsInvite (false);
		LanguageManager lang = LanguageManager.Instance;
		if (blockData.operationType == BlockManager.BlockOperation.LeaveFrom)
			description.text = string.Format(lang.GetValue(leaveBlockKey), blockData.playerWhoWantBlockOpertion.MemberOfBlock.BlockName);
		else	
			description.text = string.Format(lang.GetValue(removeFromBlockKey), 
				blockData.playerMemberOfBlock.Country.interialName,
				blockData.block.BlockName);
		// The leave view shows maintenance costs and the relation change with a minus sign
		// prefixed, so a cost of 5 reads "-5".
		maintenceApCost.text = "-" + blockData.maintanceApCost.ToString();
		maintenceMoneyCost.text = "-" + blockData.maintanceMoneyCost.ToString();
		relation.text = "-" + GlobalManager.Instance.relations.joinLeaveBlockRelationsLeader.ToString();
        // The leave view enables the button without consulting AllowToApplyOperation here;
        // BlockOperationAccept still checks it.
        SetConfirmButtonActive(true);
		Show();
	}

	/// <summary>
	/// Switches the shared labels and extra objects between the invite layout (requirements, army
	/// row shown) and the leave layout (effects, army row hidden).
	/// </summary>
	private void SetWindowAsInvite(bool isInvite)
	{
		ShowAdditionalInfo(isInvite);
		LanguageManager lang = LanguageManager.Instance;
		if (isInvite) {
			requirementsOrEffectsLabel.text = lang.GetValue (requirementsKey);
			(supremancy.transform.parent).gameObject.SetActive (true);
		}
		else {
			requirementsOrEffectsLabel.text = lang.GetValue (effectsKey);
			(supremancy.transform.parent).gameObject.SetActive (false);
		}
	}

	private void ShowAdditionalInfo(bool show)
	{
		for (int i = 0; i < objectToHideOnLeaveBlock.Count; ++i)
			objectToHideOnLeaveBlock[i].SetActive(show);
	}

	/// <summary>
	/// Only the target graphic colour and the button component's enabled flag change; the
	/// GameObject stays active.
	/// </summary>
	private void SetConfirmButtonActive(bool active)
	{
		if (!active) {
			yesButton.targetGraphic.color = Color.gray;
		} else {
			yesButton.targetGraphic.color = Color.white;
		}
		yesButton.enabled = active;
	}
    
	/// <summary>
	/// White when the requirement is met, red otherwise.
	/// </summary>
	public void SetupRequireLabel(Text label, bool allow)
	{
		if (allow)
			label.color = Color.white;
		else
			label.color = Color.red;
	}

	/// <summary>
	/// Shows each resource as held/needed with the held amount capped at the need, so 30 money
	/// against a cost of 20 reads 20/20 in white, while 10 against 20 reads 10/20 in red.
	/// </summary>
	public void SetupResourcesLabels(GlobalPlayer player, Text moneyResources, Text apResources, int neededMoney, int neededAp)
	{
		int minMoney = Mathf.Min(player.Economy.Money.ParameterValue, neededMoney);
		int minAp = Mathf.Min(player.ActionPoints.ParameterValue, neededAp);
		if (player.ActionPoints.ParameterValue < neededAp) 
			apResources.color = Color.red;
		else
			apResources.color = Color.white;
		if (player.Economy.Money.ParameterValue < neededMoney)
			moneyResources.color = Color.red;
		else
			moneyResources.color = Color.white;
		apResources.text = string.Format("{0}/{1}", minAp.ToString(), neededAp.ToString());
		moneyResources.text = string.Format("{0}/{1}",minMoney.ToString(), neededMoney.ToString());
	}
}
