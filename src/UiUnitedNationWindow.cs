using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window listing available, voting and active resolutions; only one list shows its detail panel at
/// a time, the one holding the selected view.
/// </summary>
public class UiUnitedNationWindow : UiBaseWindow
{
	[SerializeField]
	private Scrollbar scrollbar;
	[SerializeField]
	private UiUNAviableResolutionList aviableList;
	[SerializeField]
	private UiUNActiveResolutionList activeList;
	[SerializeField]
	private UiUNVotingResolutionList votingList;
	private UiUnBasicList selectedList;
	private UiUNBasicView selectedView;

	public UiUNAviableResolutionList AviableList
	{
		get { return aviableList; }
	}

	public UiUNVotingResolutionList VotingList
	{
		get { return votingList; }
	}

	public UiUNActiveResolutionList ActiveList
	{
		get { return activeList; }
	}

	public UiUNBasicView SelectedResolutionView
	{
		get { return selectedView; }
	}

	public override void OnSpawn()
	{
		// Registers itself on the root so other code, such as the confirm popup, can reach this
		// window.
		UnityUiRoot.Instance.UnityNationsWindow = this;

		aviableList.ParentWindow = this;
		activeList.ParentWindow = this;
		votingList.ParentWindow = this;

		// Selection is cleared on spawn so the first show picks the first visible available
		// resolution.
		selectedList = null;
		selectedView = null;
	}

	protected override void OnGuiUpdate()
	{
		// Re-pushes the selected view every GUI update so its list's detail panel tracks
		// resolution state that changes while the window is open.
		if (selectedList != null && selectedView != null)
		{
			selectedList.SelectCurrentResolutionView(selectedView);
		}
	}

	protected override void OnBeforeShowWindow()
	{
		// Lists are refreshed before selection, because slot visibility decides which resolution
		// is picked first.
		aviableList.UpdateMe();
		votingList.UpdateMe();
		activeList.UpdateMe();

		if (selectedList == null || selectedView == null)
		{
			SelectFirstResolution();
		}

		// A selected resolution whose vote has ended is dropped in favour of the first available
		// one.
		if (selectedView != null && selectedView.CurrentActiveResolution != null && selectedView.CurrentActiveResolution.VotingInProgress == false)
		{
			SelectFirstResolution();
		}
	}

	/// <summary>
	/// Zaznacza pierwszy element w liscie dostepnych rezolucji
	/// </summary>
	private void SelectFirstResolution()
	{
		// Hidden slots are skipped; if no slot is active, the selection stays as it was.
		for (int i = 0; i < aviableList.ResolutionsSlots.Count; i++)
		{
			if (aviableList.ResolutionsSlots[i].gameObject.activeSelf == true)
			{
				aviableList.SelectResolutionView(aviableList.ResolutionsSlots[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Wlasciwosci wywolywane przed chowaniem okna UN
	/// </summary>
	protected override void OnBeforeHideWindow()
	{
		base.OnBeforeHideWindow();
		UiResolutionConfirmPopup popup = UnityUiRoot.Instance.ResolutionConfirmPopup;

		//jezeli pokazuje nam sie okno confirm, to je schowaj z automatu
		if (popup != null && popup.IsWindowVisible == true)
		{
			// A confirm popup left open would act on a window no longer visible, so it is
			// cancelled here.
			popup.OnCancelClick();
		}
	}

	/// <summary>
	/// Pokazuje ogno ONZ i przez 3 klatki przewija do ostatnich elementow w oknie
	/// </summary>
	public void ShowWindowWithMemebers()
	{
		Show();
		StartCoroutine(ScrollWindowToBottom());
	}

	/// <summary>
	/// Przewija okno tak aby bylo na dole okna. Dodane dlatego, poniwaz w momecie otwierania okna wywoalne jest onBeforeShowWindow i je wypelnia ale nie "przewija" go
	/// </summary>
	/// <returns></returns>
	IEnumerator ScrollWindowToBottom()
	{
		// The scroll is set at the end of three frames in a row, because layout rebuilds after
		// filling can reset it; a value of 0 is the bottom of a vertical scrollbar.
		for (int i = 0; i < 3; i++)
		{
			yield return new WaitForEndOfFrame();
			scrollbar.value = 0;
		}
	}

	/// <summary>
	/// Zaznacza element z listy aktywnych i obecnych rezoluci
	/// </summary>
	/// <param name="resList">list, z ktorego wzielo sie oklikniecie</param>
	/// <param name="resolutionView">klikniety element listy</param>
	public void SelectResolutionView(UiUnBasicList resList, UiUNBasicView resolutionView)
	{
		// The detail panel switches only when the click comes from a different list; a click
		// within the same list only moves the highlight.
		if (resList != selectedList && resList != null && resolutionView != null)
		{
			if (selectedList != null)
			{
				selectedList.DetailPanelObject.SetActive(false);
			}

			selectedList = resList;
			selectedList.DetailPanelObject.SetActive(true);
		}

		if (selectedList != null && resolutionView != null)
		{
			if (selectedView != null)
			{
				selectedView.DeactiveColor();
			}

			selectedView = resolutionView;
			selectedView.ActiveColor();
			// Both arguments must be non-null, otherwise nothing changes.
			selectedList.SelectCurrentResolutionView(selectedView);
		}
	}
}
