/*
 * Shows the current UN members as pooled member views, together with the date of the next election
 * and a description that includes the member count. On the first call, UpdateMe fetches the
 * localized strings and caches them. It then formats both texts, grows the slot pool to the member
 * count, fills slots in member order and hides the extra slots.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiUNMemberList : UiBasicView
{
	[SerializeField] private GameObject membersRoot;
	[SerializeField] private UiUNMemberView memberPrefab;
	[SerializeField] private Text nextCadenceText;
	[SerializeField] private Text votingDescText;

	[SerializeField] private string nextCadenceKey = "UN_NEXT_CADENCE";
	[SerializeField] private string unVotingDescriptionKey = "UN_VOTING_DESCRIPTION";

	private string nextCadenceTxt;
	private string unVotingDescriptionTxt;
	private List<UiUNMemberView> membersSlots = new List<UiUNMemberView>();	

	public override void UpdateMe()
	{
		// A null value means the text has not been fetched yet, so the lookup happens on the first
		// update instead of in Awake.
		if(nextCadenceTxt == null)
		{
			nextCadenceTxt = LanguageManager.Instance.GetValue(nextCadenceKey);
		}
		if (unVotingDescriptionTxt == null)
		{
			unVotingDescriptionTxt = LanguageManager.Instance.GetValue(unVotingDescriptionKey);
		}

		ResolutionsManager resolutionManger = GlobalManager.Instance.resolutionsManager;
		List<GlobalPlayer> players = resolutionManger.CurrentMembers;
		string istringDate = GlobalManager.Instance.timer.GetDateInSpecificDay(resolutionManger.DayWhenBeNextElection);
		nextCadenceText.text = string.Format("{0} {1}", nextCadenceTxt, istringDate);
		// The localized description is itself the format string, with {0} replaced by
		// MembersAmount.
		votingDescText.text = string.Format(unVotingDescriptionTxt, resolutionManger.MembersAmount);
		int membersDiff = players.Count - membersSlots.Count;
		
		if (membersDiff > 0)
		{
			for (int i = 0; i < membersDiff; i++)
			{
				UiUNMemberView newFlag = Object.Instantiate(memberPrefab);
				newFlag.transform.SetParent(membersRoot.transform);
				newFlag.transform.localScale = Vector3.one;
				membersSlots.Add(newFlag);
			}
		}
		
		// With 6 slots and 4 members, slots 4 and 5 are hidden and kept for reuse.
		for (int i = 0; i < membersSlots.Count; i++)
		{
			UiUNMemberView memberSlot = membersSlots[i];
			if (i < players.Count)
			{
				memberSlot.UpdateMember(players[i]);
				memberSlot.gameObject.SetActive(true);                
			}
			else
			{
				memberSlot.gameObject.SetActive(false);
			}
		}        
	}
}
