using UnityEngine;
using GameEnums;

/// <summary>
/// Progress row for one queued unit recruitment task; it offers cancellation with a refund.
/// </summary>
public class UnitBuildPregress : BaseGuiSpawnElement
{
	//unit 'icon' texture widget
	public UITexture icon;
	//main button that denote what happens when player click on the element
	public UIButton mainButton;
	//progress slider denote progress of work
	public UISlider progSlider;
	//label displaying name od unit
	public UILabel unitname;
	
	private Army.BuildUnitTask unitTask;
	bool taskFinished = false;

	/// <summary>
	/// Null until Setup is called; Update skips the slider until then.
	/// </summary>
	public Army.BuildUnitTask UnitTask {
		get {
			return unitTask;
		}
	}

	void Start()
	{
		SetupFonts(transform);
	}

	void Update()
	{
		if(UnitTask != null)
		{
			progSlider.value = UnitTask.GetProceessStage();
		}
	}

	// setup values
	public void Setup(Army.BuildUnitTask buildTask)
	{
		// Setup must run before TaskFinished, which reads the task without a null check.
		unitTask = buildTask;
		icon.mainTexture = UnitTask.unitDeff.icon;
		unitname.text = UnitTask.unitDeff.interialName;
	}

	//button adction to stop recruiting unit
	public void ResignBuildProcess()
	{
		if(UnitTask != null)
		{
			MilitaryUnit mUnit = UnitTask.unitDeff;
			GlobalPlayer humanPlayer = GlobalManager.Instance.Player;
		
			UnityUiRoot.Instance.ProgramWindow.LoadProgramRefund(humanPlayer,null,UnitTask.buildProgram,null);
			// The refund and dismissal happen only if the popup's confirm callback runs; declining
			// leaves the task untouched.
			UnityUiRoot.Instance.ProgramWindow.ShowRefundPopup(()=>{
				// Money and action points are added back at the unit's current recruitment cost.
				humanPlayer.Economy.Money.ParameterValue += mUnit.GetRecruitmentCost(humanPlayer);
				humanPlayer.ActionPoints.ParameterValue += mUnit.recruitmentAPPrice;

				humanPlayer.Army.DismistUnitBuildTask(unitTask);
				taskFinished = true;
			},null);
		}
	}

	public bool TaskFinished()
	{
		float progress = UnitTask.GetProceessStage();
		// A stage of 1 or more counts as finished even if the task was never cancelled.
		if(progress >=1f)
		{
			taskFinished = true;
		}

		return taskFinished;
	}

}
