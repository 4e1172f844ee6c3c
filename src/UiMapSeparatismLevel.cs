/*
 * Map marker for a province's separatism level. Setting CurrentSeparatism shows or hides the
 * marker and tints its sprite with the level's map color. Hovering shows a tooltip with the level
 * name and the total calm-down cost. Clicking opens a yes/no popup whose action calms the
 * separatism down entirely. Hover and click do nothing while the current level is the first one.
 */
using Realpolitiks.Separatism;
using UnityEngine;

public class UiMapSeparatismLevel : BaseHoveClickObject
{
	[SerializeField]
	private GameObject objectToHide;
	[SerializeField]
	private SimpleSprite mapDealSpriteMesh;

	[SerializeField]
	private Sprite cashSprite;

	[SerializeField]
	private string calmDownLevelKey;
	[SerializeField]
	private string calmDownCostKey;

	[SerializeField]
	private string popupTitleKey;
	[SerializeField]
	private string popupTextKeyKey;

	/// <summary>
	/// These strings are looked up on the first hover and cached for later hovers.
	/// </summary>
	private string calmDownLevelText;
	private string calmDownCostText;

    private ProvinceSeparatism currentSeparatism;

    #region Properties

    public ProvinceSeparatism CurrentSeparatism
    {
        get
        {
            return currentSeparatism;
        }
        set
        {
            currentSeparatism = value;
            // Every assignment re-evaluates the marker's visibility, even when the same object is
            // assigned again.
            UpdateSeparatism();
        }
    }

    public UiTooltip CurrTooltip
    {
        get 
        {
            return UiTooltip.Instance;
        }
     }

    #endregion

    public override void OnClick()
	{
		if (CurrentSeparatism != null && !CurrentSeparatism.CurrentSeparatismLevel.IsFirst)
		{
			// The popup text template receives the total money cost as {0}.
			var text = string.Format(LanguageManager.Instance.GetValue(popupTextKeyKey), CurrentSeparatism.GetMoneyCostTotal().ToString());

            UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(CalmDownSeparatist, null, LanguageManager.Instance.GetValue(popupTitleKey), text, UiPopupSetupManager.PopupType.rebelOwn);
        }
    }

	private void CalmDownSeparatist()
	{
		if (CurrentSeparatism != null)
		{
			CurrentSeparatism.CalmDownSeparatismTotal();
		}
	}

	#region impementations

	public override bool HaveClickTooltip
	{
		get
		{
			return true;
		}
	}

	public override void OnHoverIn()
	{
		if (calmDownCostText == null)
		{
			calmDownCostText = LanguageManager.Instance.GetValue(calmDownCostKey);
		}

		if (calmDownLevelText == null)
		{
			calmDownLevelText = LanguageManager.Instance.GetValue(calmDownLevelKey);
		}

		if (CurrentSeparatism != null && GlobalManager.Instance.camSelector != null && !CurrentSeparatism.CurrentSeparatismLevel.IsFirst)
		{
			CurrTooltip.SetLine(null, null);
			CurrTooltip.AddLine(string.Format(calmDownLevelText, CurrentSeparatism.CurrentSeparatismLevel.InternalName));
			CurrTooltip.AddLine(string.Format("{0} {1}", calmDownCostText, CurrentSeparatism.GetMoneyCostTotal().ToString()), cashSprite);

			// The marker's world position is converted to a screen position through the selector
			// camera, which anchors the tooltip.
			Vector3 screenPos = GlobalManager.Instance.camSelector.Cam.WorldToScreenPoint(transform.position);

			CurrTooltip.Hide();
			CurrTooltip.Show(screenPos);

            // Records this marker as the tooltip's current object; hovering out clears it again.
            CurrTooltip.CurrentObject = gameObject;
        }
	}

	public override void OnHoverOut()
	{
		// The tooltip is hidden whenever a separatism is set, even at the first level, where
		// hovering in did not show it.
		if (CurrentSeparatism != null)
		{
			CurrTooltip.Hide();
            CurrTooltip.CurrentObject = null;
        }
	}

	#endregion

	private void UpdateSeparatism()
	{
		// The marker also stays hidden when no sprite mesh is assigned, so SetColor below is only
		// reached with a mesh present.
		bool setActive = CurrentSeparatism != null && !CurrentSeparatism.CurrentSeparatismLevel.IsFirst && mapDealSpriteMesh != null;
		SetObjectActive(objectToHide, setActive);

		if (setActive)
		{
			mapDealSpriteMesh.SetColor(CurrentSeparatism.CurrentSeparatismLevel.MapColor);
		}
	}

	private void SetObjectActive(GameObject currentObject, bool setActive)
	{
		// activeSelf is compared first so SetActive is only called when the state actually
		// changes.
		if (currentObject.activeSelf != setActive)
		{
			currentObject.SetActive(setActive);
		}
	}
}
