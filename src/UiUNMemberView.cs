/*
 * Shows one player's flag and country name and moves the camera to that player's capital on click,
 * with an optional tooltip giving the name. The flag image and name label may be left unassigned,
 * but UpdateMember needs a non-null player.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiUNMemberView : UiBasicView
{
	[SerializeField] private Text nationName;
	[SerializeField] private Image flag;
	[SerializeField] private bool showTooltip;

	private GlobalPlayer currPlayer;

	public void UpdateMember(GlobalPlayer player)
	{
		currPlayer = player;
		if (flag != null)
		{
			flag.sprite = currPlayer.Country.flagSprite;
		}
		
		if (nationName != null)
		{
			nationName.text = currPlayer.Country.interialName;
		}
	}

	public void ClickOnFlag()
	{
		CameraController camera = GlobalManager.Instance.camSelector;
		if(camera != null && currPlayer != null)
		{
			camera.SetTarget(currPlayer.CapialProvince.Pos);
		}
	}

	/// <summary>
	/// Returning false suppresses the tooltip; one is built only when showTooltip is enabled and a
	/// player has been loaded.
	/// </summary>
	protected override bool SetupTooltip()
	{
		if (showTooltip && currPlayer != null)
		{
			CurrTooltip.Clear();
			CurrTooltip.SetLine(string.Empty);
			CurrTooltip.AddLine(currPlayer.Country.interialName);
			return true;
		}

		return false;
	}
}
