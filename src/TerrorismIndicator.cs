/*
 * A province theatre indicator whose button pauses the global timer and, until isConfirmed is set,
 * calls ShowConfirmAttackPopup.
 */
using UnityEngine;


public class TerrorismIndicator : TheatreIndicator
{
	public PlayerProvince province;

	private bool isConfirmed;
	private int daysBetweenUpdates;


	public override void OnButton(UIButton src)
	{
		GlobalManager.Instance.timer.Pause();

		if (!isConfirmed)
		{
			ShowConfirmAttackPopup();
		}
	}

	private void ShowConfirmAttackPopup()
	{
	}

	public void UpdateProgress(float addProgress)
	{
	}

	public void TryToTrigger()
	{
		if (sliderProcess.value >= 1)
		{
		}
	}
}
