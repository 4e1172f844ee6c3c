using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The label over a province on the map: its name, and the owner's name and flag on a capital.
/// </summary>
public class NewProvinceWidget : MonoBehaviour
{
	[SerializeField]
	private TextMeshPro provinceNameLabel;

	/// <summary>Holds the country name and flag; shown only on a capital.</summary>
	[SerializeField]
	private GameObject capitalRoot;

	[SerializeField]
	private TextMeshPro countryNameLabel;

	[SerializeField]
	private Image flagImage;

	private bool isCapitalProvince;

	private MapContextView.ContexView currentContex;

	public bool IsCapitalProvince
	{
		get { return isCapitalProvince; }
		set
		{
			isCapitalProvince = value;
			capitalRoot.SetActive(value);
		}
	}

	public string ProvinceName { get; set; }

	/// <summary>
	/// Whether the label is inside the camera view.
	/// </summary>
	public bool IsVisible
	{
		get
		{
			Vector3 viewportPos = GlobalManager.Instance.camSelector.Cam.WorldToViewportPoint(transform.position);
			return gameObject.activeInHierarchy && viewportPos.z >= 0f && viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f;
		}
	}

	public void SetProvinceName(string provinceName)
	{
		provinceNameLabel.text = provinceName;
	}

	public void SetContryName(string countryName)
	{
		countryNameLabel.text = countryName;
	}

	public void SetFlagSprite(Sprite flag)
	{
		flagImage.sprite = flag;
	}

	public void SetContex(MapContextView.ContexView contex)
	{
		currentContex = contex;
	}

	/// <summary>
	/// Updates the label for the province: its name, and on a capital its owner's name and flag.
	/// The two players are the pair the context compares (owner and viewer on the map, the human
	/// player and the owner in the stock exchange selection).
	/// </summary>
	public void UpdatenContex(PlayerProvince province, GlobalPlayer owner, GlobalPlayer viewer, bool force)
	{
		if (ProvinceName != province.Prov.interialName)
		{
			ProvinceName = province.Prov.interialName;
			SetProvinceName(ProvinceName);
		}

		GlobalPlayer provinceOwner = province.Owner;
		if (province.IsCapitalProvince && provinceOwner != null)
		{
			SetContryName(provinceOwner.Country.interialName);
			SetFlagSprite(provinceOwner.Country.flagSprite);
			IsCapitalProvince = true;
		}
		else
		{
			IsCapitalProvince = false;
		}
	}
}
