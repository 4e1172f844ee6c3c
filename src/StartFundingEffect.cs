/*
 * Starts a funding through GlobalManager.Instance.FundingManager the first time it is activated,
 * passing FundingId and ShowEventWindow; the target players are not used.
 */
#region Using Directives

using System.Collections.Generic;
using UnityEngine;

#endregion

#region StartFundingEffect

public class StartFundingEffect : ResolutionEffect
{
	#region Inspector members

	[SerializeField]
	private string fundingId;
	[SerializeField]
	private bool showEventWindow;

	#endregion

	#region Private members

	/// <summary>
	/// Guards against repeat activation on this instance; it is separate from the base
	/// AlreadyActive flag and, lacking SerializeField, is not saved by Unity.
	/// </summary>
	private bool fundingAlreadyActive;

	#endregion

	#region Encapsulated members

	public string FundingId
	{
		get
		{
			return fundingId;
		}
		set
		{
			fundingId = value;
		}
	}

	public bool ShowEventWindow
	{
		get
		{
			return showEventWindow;
		}
		set
		{
			showEventWindow = value;
		}
	}
	#endregion

	#region Public methods

	public StartFundingEffect()
	{
		effectType = EffectType.START_FUNDING;
		fundingAlreadyActive = false;
	}

	public override void ActivateEffect(List<GlobalPlayer> targetPlayers)
	{
		if (!fundingAlreadyActive)
		{
			fundingAlreadyActive = true;
			GlobalManager.Instance.FundingManager.ActivateFunding(FundingId, ShowEventWindow);
		}
	}

	public override void DeactivateEffect(List<GlobalPlayer> targetPlayers)
	{
	}
	#endregion
}
#endregion
