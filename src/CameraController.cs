using System;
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

	public Camera Cam { get { return cam; } }

	public Behaviour AmbitentOcclusion { get { return ambitentOcclusion; } }

	/// <summary>
	/// Raised with the selected province and whether the map context applies.
	/// </summary>
	public event Action<ProvinceOnMap, bool> OnSelectProvince;

	public ProvinceOnMap SelectedProvince { get; private set; }

	public PlayerProvince SelectedPlayerProvince
	{
		get { throw new NotImplementedException(); }
	}

	public GlobalPlayer SelectedPlayer
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// Whether the pointer is over the UI.
	/// </summary>
	public bool IsUIHit
	{
		get { throw new NotImplementedException(); }
	}

	public bool CameraDrag
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// The zoom, from 0 (nearest) to 1 (farthest).
	/// </summary>
	public float ScrollGuiOnModFixNormal
	{
		get { throw new NotImplementedException(); }
	}

	public void SetTarget(Vector3 target)
	{
		throw new NotImplementedException();
	}

	public void SelectProvince(ProvinceOnMap province)
	{
		throw new NotImplementedException();
	}

	public void SelectProvince(ProvinceOnMap province, float delay)
	{
		throw new NotImplementedException();
	}

	public void RefreshProvinceSelection()
	{
		throw new NotImplementedException();
	}
}
