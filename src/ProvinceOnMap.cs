using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A province's shape on the map (a copy shares its ParentProvince's id); coloured by the map
/// context and linked to its runtime PlayerProvince.
/// </summary>
public class ProvinceOnMap : MonoBehaviour
{
	[SerializeField]
	private string id = string.Empty;

	[SerializeField]
	private ProvinceOnMap parentProvince;

	[SerializeField]
	private List<ProvinceOnMap> landNeigbors = new List<ProvinceOnMap>();

	[SerializeField]
	private bool haveAccessSea;

	// Drawn state: fill colour, the two stripe layers and the selection highlight.
	private Color color;

	private Color stripColor;

	private bool stripVisible;

	private bool secondStripVisible;

	private bool selected;

	public string Id { get { return id; } }

	public ProvinceOnMap ParentProvince { get { return parentProvince; } }

	public List<ProvinceOnMap> LandNeigbors { get { return landNeigbors; } }

	public bool HaveAccessSea { get { return haveAccessSea; } }

	public PlayerProvince PlayerProv { get; set; }

	public NewProvinceWidget MapProvinceName { get; set; }

	/// <summary>
	/// Whether the province reaches its owner's capital over land, through provinces of the same
	/// owner (a copy counts as its parent).
	/// </summary>
	public bool HaveLandConnectionToCapital
	{
		get
		{
			GlobalPlayer owner = PlayerProv.Owner;
			ProvinceOnMap capital = owner.CapialProvince;
			ProvinceOnMap start = parentProvince != null ? parentProvince : this;

			HashSet<ProvinceOnMap> visited = new HashSet<ProvinceOnMap>();
			Queue<ProvinceOnMap> open = new Queue<ProvinceOnMap>();
			visited.Add(start);
			open.Enqueue(start);
			while (open.Count > 0)
			{
				ProvinceOnMap current = open.Dequeue();
				if (current.Id == capital.Id)
				{
					return true;
				}

				for (int i = 0; i < current.LandNeigbors.Count; i++)
				{
					ProvinceOnMap neighbor = current.LandNeigbors[i];
					if (neighbor != null && !visited.Contains(neighbor) && neighbor.PlayerProv != null && neighbor.PlayerProv.Owner == owner)
					{
						visited.Add(neighbor);
						open.Enqueue(neighbor);
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// The point the camera moves to for this province.
	/// </summary>
	public Vector3 Pos
	{
		get { return transform.position; }
	}

	/// <summary>
	/// Registers with the map context of the persistent GlobalManager as the map scene loads, before
	/// SceneWasLoadTo links the provinces; an original province also gets its label from
	/// GlobalManager.mapProvinceNamePrefab.
	/// </summary>
	private void Awake()
	{
		bool isNotCopy = parentProvince == null;
		if (isNotCopy)
		{
			MapProvinceName = Instantiate(GlobalManager.Instance.mapProvinceNamePrefab, transform);
		}

		GlobalManager.Instance.WorldData.MapContextView.AddProvince(this, isNotCopy);
	}

	public void Select()
	{
		selected = true;
	}

	public void Deselect()
	{
		selected = false;
	}

	public void SetColors(Color color)
	{
		this.color = color;
	}

	public void SetStripColors(Color color)
	{
		stripColor = color;
	}

	public void SetStripRenderer(bool visible)
	{
		stripVisible = visible;
	}

	public void SetStripRenderer(bool visible, bool second)
	{
		stripVisible = visible;
		secondStripVisible = second;
	}
}
