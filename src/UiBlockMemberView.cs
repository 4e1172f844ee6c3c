/*
 * Renders one row for a block member. LoadGlobalPlayer must run first: it stores the player and
 * its block, fills the name, flag and relation to the block leader, and shows or hides the
 * annexation panel. ClickOnMe and CountryAnnexationShowWindow both move the camera to the player's
 * capital, and the latter also opens the peaceful-annexation program window with the
 * implementation time from BlockManager. UpdateAnnexationStatus reads the stored block to toggle
 * the annexation button, the progress bar and the remaining-days text.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Rendering;

public class UiBlockMemberView : UiBasicView {

	[SerializeField] private Image flag;
	[SerializeField] private Text countryName;
	[SerializeField] private Text relationLabel;
	[SerializeField] private GameObject annexationPanel;
	[SerializeField] private GameObject annexationButton;
	[SerializeField] private UiAnnexationProgressBar annexationImplementationBar;
	[SerializeField] private Text annexationTimeText;
	[SerializeField] private UiAnnexationTimeTooltip annexationTimeTooltip;
	/// <summary>
	/// Numeric format for the relation label; F0 shows no decimals, so 42.6 reads 43.
	/// </summary>
	[SerializeField] private string valueFormat = "F0";
	/// <summary>
	/// Block captured at load time and not refreshed afterwards, so UpdateAnnexationStatus keeps
	/// using it until LoadGlobalPlayer runs again.
	/// </summary>
	private Block currBlock;

	private GlobalPlayer Player{ get; set; }

	public void LoadGlobalPlayer(GlobalPlayer  player, GlobalPlayer blockLeader, bool isAnnexationAvailable)
	{
		Player = player;		
		currBlock = player.MemberOfBlock;
		countryName.text = Player.Country.interialName;
		flag.sprite = Player.Country.flagSprite;

		float relationValue = GlobalManager.Instance.relations.GetPlayerRelation(Player, blockLeader);
		annexationPanel.SetActive (isAnnexationAvailable);
		
		// zmiana wartosci
		relationLabel.text = relationValue.ToString(valueFormat);
	}

	public void ClickOnMe()
	{
		if (Player != null && Player.CapialProvince != null && GlobalManager.Instance.camSelector != null)
		{
			GlobalManager.Instance.camSelector.SetTarget(Player.CapialProvince.Pos);
			GlobalManager.Instance.camSelector.SelectProvince(Player.CapialProvince);
		}
	}

	public void CountryAnnexationShowWindow()
	{
		// Returns without action unless the player has a block leader, who becomes the first
		// argument of the program window.
		if (Player == null || Player.LeaderOfBlock == null)
			return;
		
		GlobalManager.Instance.camSelector.SelectProvince(Player.CapialProvince);
		GlobalManager.Instance.camSelector.SetTarget(Player.CapialProvince.Pos);
		int time = GlobalManager.Instance.blocks.GetAnnexationImplementationTime(Player);
		
		GlobalManager.Instance.programs.ShowProgramWindow (
			Player.LeaderOfBlock, Player, Program.ProgramType.blocPeacefulAnnexation, time);
	}

	public void UpdateAnnexationStatus()
	{
		if (currBlock == null)
			return;

		// The button follows whether the block allows peaceful annexation; SetActive is called
		// only when the state changes.
		bool annexationStatus = currBlock.IsPeacefulAnnexationPossible ();
		if (annexationButton.gameObject.activeInHierarchy != annexationStatus)
		{
			annexationButton.gameObject.SetActive (annexationStatus);
		}

		ProgramInProcess programInProcess = currBlock.GetRunningAnnexationProgramProcess();
		// True only when the block's running annexation program targets this row's player, matched
		// by ID.
		bool isAnnexationProcess = (programInProcess != null && programInProcess.OtherPlayer != null && programInProcess.OtherPlayer.ID == this.Player.ID);
		// The progress path needs a running program and at least 1.0 integration points; otherwise
		// the row falls back to the estimated implementation time.
		if (programInProcess != null && currBlock.BlocIntegrationPoints >= 1.0f)
		{
			if (annexationImplementationBar.gameObject.activeInHierarchy != isAnnexationProcess) 
			{
				annexationImplementationBar.gameObject.SetActive(isAnnexationProcess);
			}
			// This row's player is the one being annexed, so the bar shows the program's progress
			// and the day count is hidden.
			if (isAnnexationProcess)
			{
				annexationImplementationBar.SetAnnexationProgramProcess(programInProcess);
				if (annexationTimeText.gameObject.activeInHierarchy)
				{
					annexationTimeText.gameObject.SetActive(false);
				}
			}
			else
			{
				// Another member is being annexed, so this row shows that program's days to end,
				// with the tooltip set for that case.
				if (!annexationTimeText.gameObject.activeInHierarchy)
				{
					annexationTimeText.gameObject.SetActive(!isAnnexationProcess);
				}
				annexationTimeTooltip.SetTooltip(true);
				annexationTimeText.text = programInProcess.GetDaysToEnd().ToString();
			}
		}
		else
		{
			if (annexationImplementationBar.transform.gameObject.activeInHierarchy) 
			{
				annexationImplementationBar.transform.gameObject.SetActive(false);
			}
			if (annexationTimeText.gameObject.activeInHierarchy != annexationStatus)
			{
				annexationTimeText.gameObject.SetActive(annexationStatus);
			}
			if (annexationStatus)
			{
				annexationTimeTooltip.SetTooltip(false);
			}
			// The estimated time is written even when the text is hidden.
			annexationTimeText.text = GlobalManager.Instance.blocks.GetAnnexationImplementationTime(Player).ToString();
		}
	}
}
