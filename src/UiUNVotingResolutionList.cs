/*
 * Lists the resolutions currently being voted on, one pooled view per proposition, and passes
 * selection on to the detail panel. It subscribes to the new-cadence event in Awake and
 * unsubscribes in OnDestroy; on that event, every slot refreshes with resetButtons set to true.
 * UpdateMe marks the slots that received a proposition in this pass, shows those still voting and
 * hides the rest. If a slot being hidden was the window's selection, the active or available list
 * is told to select the same resolution on its next update.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiUNVotingResolutionList : UiUnBasicList
{
	[SerializeField] private UiUNCurrentVotingResolution currentResolutionView;
	/// <summary>
	/// A pending selection, consumed by CheckForSelect once a slot with the same ResolutionId is
	/// shown.
	/// </summary>
	private ResolutionDefinition resToNextSelect = null;
	protected override void Awake()
	{
		base.Awake();

		ResolutionsManager resolutionManger = GlobalManager.Instance.resolutionsManager;
		// Requires the resolutions manager to exist by the time this list wakes.
		resolutionManger.OnUnitedNationNewCadence += OnNewCadenceVoting;
	}


	private void OnDestroy()
	{
		ResolutionsManager resolutionManger = GlobalManager.Instance.resolutionsManager;
		resolutionManger.OnUnitedNationNewCadence -= OnNewCadenceVoting;
	}
	private void OnNewCadenceVoting()
	{
		for (int i = 0; i < resolutionsSlots.Count; i++)
		{
			UiUNVotingResolutionView resolutionSlot = (UiUNVotingResolutionView)resolutionsSlots[i];
			resolutionSlot.UpdateResolution(true);
		}
	}

	public override bool SelectCurrentResolutionView(UiUNBasicView resolutionView)
	{
		return currentResolutionView.SelectResolutionView(resolutionView);
	}

	public void SelectSpecificResolution(ResolutionDefinition proposition)
	{
		resToNextSelect = proposition;
	}

	private void CheckForSelect(UiUNVotingResolutionView currRes)
	{
		if(resToNextSelect != null && currRes.CurrResolution.ResolutionId == resToNextSelect.ResolutionId)
		{
			SelectResolutionView(currRes);
			resToNextSelect = null;
		}
	}
	public override void UpdateMe()
	{
		Dictionary<GlobalPlayer, ResolutionProposition> propositions = GlobalManager.Instance.resolutionsManager.CurrentPropositions;
		// Propositions are keyed by player, so slot order follows the dictionary's enumeration
		// order.
		int slotDiff = propositions.Values.Count - resolutionsSlots.Count;
		AddResolutionsViews(slotDiff);
		int i = 0;
		foreach (ResolutionProposition proposition in propositions.Values)
		{
			if(i >= resolutionsSlots.Count)
			{
				break;
			}

			UiUNVotingResolutionView slot = (UiUNVotingResolutionView)resolutionsSlots[i];
			slot.CurrResolution = proposition;
			// Marks the slot as filled in this pass. Slots past the proposition count keep false
			// and their old resolution, and are hidden below.
			slot.ListElementFixingFlag = true;
			i++;
		}

		for(int r = 0; r < resolutionsSlots.Count; r++)
		{
			UiUNVotingResolutionView res = (UiUNVotingResolutionView)resolutionsSlots[r];
			
			// && short-circuits, so CurrResolution of a slot that was never filled is not read
			// here.
			if(res.ListElementFixingFlag && res.CurrResolution.VotingInProgress)
			{
				res.gameObject.SetActive(true);
				res.UpdateResolution(false);
				CheckForSelect(res);
			}
			else
			{
				// Runs before SetActive(false) because SelectInActiveList only acts on slots that
				// were visible until now.
				SelectInActiveList(res);
				res.gameObject.SetActive(false);
			}
			
			// Cleared so the next UpdateMe starts with every slot unmarked.
			res.ListElementFixingFlag = false;
		}
	}

	/// <summary>
	/// Hands the selection over to the list that will hold the resolution: a passed normal vote or
	/// a failed cancel vote goes to ActiveList, and a passed cancel vote or a failed normal vote
	/// goes to AviableList.
	/// </summary>
	private void SelectInActiveList(UiUNVotingResolutionView slot)
	{
		UiUnitedNationWindow unWindow = UnityUiRoot.Instance.UnityNationsWindow; 
		if(slot.gameObject.activeSelf && slot.CurrResolution != null && slot == unWindow.SelectedResolutionView)
		{
			ResolutionProposition res = slot.CurrResolution;
			if(res.IsVotingIsPositive())
			{
				if(!res.VoteForCancel)
				{
					unWindow.ActiveList.SelectSpecificResolution(res);
				}
				else
				{
					unWindow.AviableList.SelectSpecificResolution(res);
				}
			}
			else
			{
				if (!res.VoteForCancel)
				{
					unWindow.AviableList.SelectSpecificResolution(res);
				}
				else
				{
					unWindow.ActiveList.SelectSpecificResolution(res);
				}
			}
		}
	}
}
