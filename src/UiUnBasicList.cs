/*
 * Base for the UN resolution lists. It pools views instantiated from a prefab under
 * resolutionRoot, remembers the selected view and reports selections to the parent window.
 * Subclasses override SelectCurrentResolutionView; the base version returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiUnBasicList : UiBasicView
{
	[SerializeField] private GameObject detailPanelObject;

	[SerializeField] protected GameObject resolutionRoot;
	[SerializeField] private UiUNBasicView resolutionPrefab;	
	protected List<UiUNBasicView> resolutionsSlots = new List<UiUNBasicView>();
	
	public UiUNBasicView SelectedResolution { get; protected set; }     
	public UiUnitedNationWindow ParentWindow { get; set; }

	public GameObject DetailPanelObject {
		get { return detailPanelObject; }
	}

	public List<UiUNBasicView> ResolutionsSlots {
		get { return resolutionsSlots; }
	}

	/// <summary>
	/// Records the selection first, then notifies ParentWindow when one is assigned.
	/// </summary>
	public void SelectResolutionView(UiUNBasicView resolutionView)
	{
		SelectedResolution = resolutionView;
		if (ParentWindow != null)
		{
			ParentWindow.SelectResolutionView(this, resolutionView);
		}
	}

	public virtual bool SelectCurrentResolutionView(UiUNBasicView resolutionView)
	{
		return false;
	}

	/// <summary>
	/// A count of zero or less adds nothing; each new view gets this list as its ParentList and
	/// keeps its prefab scale under the root.
	/// </summary>
	protected void AddResolutionsViews(int nrToAdd)
	{
		if (nrToAdd > 0)
		{
			for (int i = 0; i < nrToAdd; i++)
			{
				UiUNBasicView newView = Object.Instantiate(resolutionPrefab);
				newView.transform.SetParent(resolutionRoot.transform);
				newView.transform.localScale = Vector3.one;
				newView.ParentList = this;
				resolutionsSlots.Add(newView);
			}
		}
	}
}
