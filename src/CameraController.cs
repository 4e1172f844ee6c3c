using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The map camera: moves to a target, selects provinces and reports the selection.
/// </summary>
public class CameraController : MonoBehaviour
{
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private Behaviour ambitentOcclusion;

	private Vector3 target;

	public Camera Cam { get { return cam; } }

	public Behaviour AmbitentOcclusion { get { return ambitentOcclusion; } }

	/// <summary>
	/// Raised with the selected province and whether the map context applies.
	/// </summary>
	public event Action<ProvinceOnMap, bool> OnSelectProvince;

	public ProvinceOnMap SelectedProvince { get; private set; }

	public PlayerProvince SelectedPlayerProvince
	{
		get { return SelectedProvince != null ? SelectedProvince.PlayerProv : null; }
	}

	public GlobalPlayer SelectedPlayer
	{
		get { return SelectedPlayerProvince != null ? SelectedPlayerProvince.Owner : null; }
	}

	/// <summary>
	/// Whether the pointer is over the UI; set by pointer input, of which there is none here.
	/// </summary>
	public bool IsUIHit { get; private set; }

	/// <summary>
	/// Whether the camera is being dragged by pointer input.
	/// </summary>
	public bool CameraDrag { get; private set; }

	/// <summary>
	/// The zoom, from 0 (nearest) to 1 (farthest).
	/// </summary>
	public float ScrollGuiOnModFixNormal { get; private set; }

	public void SetTarget(Vector3 target)
	{
		this.target = target;
	}

	/// <summary>
	/// Moves the highlight to the province and reports it to the listeners.
	/// </summary>
	public void SelectProvince(ProvinceOnMap province)
	{
		if (SelectedProvince != null)
		{
			SelectedProvince.Deselect();
		}

		SelectedProvince = province;
		if (province != null)
		{
			province.Select();
		}

		if (OnSelectProvince != null)
		{
			OnSelectProvince(province, true);
		}
	}

	/// <summary>
	/// Selects the province after the given number of seconds.
	/// </summary>
	public void SelectProvince(ProvinceOnMap province, float delay)
	{
		StartCoroutine(SelectProvinceAfter(province, delay));
	}

	private IEnumerator SelectProvinceAfter(ProvinceOnMap province, float delay)
	{
		yield return new WaitForSeconds(delay);
		SelectProvince(province);
	}

	/// <summary>
	/// Draws the highlight again over fresh map colours.
	/// </summary>
	public void RefreshProvinceSelection()
	{
		if (SelectedProvince != null)
		{
			SelectedProvince.Select();
		}
	}
}
