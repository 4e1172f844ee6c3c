/*
 * Shows a row of icons for the static and dynamic modifiers of chosen parameters of a player: the
 * custom player when one is set, otherwise one fetched from PlayerInfo. Refresh runs on every
 * FixedUpdate and on province selection. For each parameter it recalculates modifiers, and
 * CheckParamter claims pooled icons in order through GetModIcon, which reuses existing icons and
 * creates new ones when the pool runs out. Icons past the last claimed slot are hidden. When the
 * visible count changes, sprites stay hidden until the next FixedUpdate, after the grid has been
 * told to reposition.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParamterIconBar : MenuItemView
{
	public enum ShowingBehaviour
	{
		ShowAll,
		ShowDynamicModificators,
		ShowStaticModificators
	}

	private enum SpriteShowAction
	{
		None,
		HideAll,
		ShowAll
	}

	[SerializeField]
	private UIWidget parentWidget;

	[SerializeField]
	private bool useParentWidgetDepth;

	[SerializeField]
	private List<ParameterProvider.ParameterMappingType> parmeterTypes = new List<ParameterProvider.ParameterMappingType>();

	[SerializeField]
	private ShowingBehaviour showBehaviuor;

	[SerializeField]
	private UIGrid iconListRoot;

	[SerializeField]
	private GameObject iconModifierPrefab;

	/// <summary>
	/// The ignore lists are consulted only while showOnlyThoseModifiers is empty; a non-empty
	/// whitelist overrides both.
	/// </summary>
	[SerializeField]
	private List<string> staticModifiersToIgnore = new List<string>();

	[SerializeField]
	private List<string> dynamicModifiersToIgnore = new List<string>();

	[SerializeField]
	private List<string> showOnlyThoseModifiers = new List<string>();

	[SerializeField]
	private UISprite iconListBackground;

	[SerializeField]
	private int iconDepthOffset = 1;

	/// <summary>
	/// Next pool slot to hand out; reset to 0 at the start of each Refresh.
	/// </summary>
	private int iconIndex;

	private int visibleIcons;

	private int prevVisibleIcons;

	private List<IconBarModificator> icons = new List<IconBarModificator>();

	private string targetId = string.Empty;

	private SpriteShowAction spriteAction;

	public PlayerInfoProvider PlayerInfo
	{
		get
		{
			return GlobalManager.Instance.PlayerInfo;
		}
	}

	public List<ParameterProvider.ParameterMappingType> ParmeterTypes
	{
		get
		{
			return parmeterTypes;
		}
	}

	public GlobalPlayer CustomPlayer { get; set; }

	public string TargetId
	{
		get
		{
			return targetId;
		}
		set
		{
			targetId = value;
		}
	}

	private void Start()
	{
		if (GlobalManager.Instance.camSelector != null)
		{
			GlobalManager.Instance.camSelector.OnSelectProvince += Refresh;
		}
	}

	/// <summary>
	/// Removes the handler added in Start, so a destroyed bar is not called on later selections.
	/// </summary>
	private void OnDestroy()
	{
		if (GlobalManager.Instance.camSelector != null)
		{
			GlobalManager.Instance.camSelector.OnSelectProvince -= Refresh;
		}
	}

	private void FixedUpdate()
	{
		// Second half of the hide-then-show step: sprites hidden in Refresh because the visible
		// count changed are re-enabled here on the next fixed step, before refreshing again.
		if (spriteAction == SpriteShowAction.ShowAll)
		{
			SwitchAllSprites(true);
			spriteAction = SpriteShowAction.None;
		}
		Refresh(null, true);
	}

	public void Refresh(ProvinceOnMap province, bool contex)
	{
		GlobalPlayer selectedPlayer = (GlobalManager.Instance.camSelector != null) ? GlobalManager.Instance.camSelector.SelectedPlayer : null;
		PlayerProvince selectedPlayerProvince = (GlobalManager.Instance.camSelector != null) ? GlobalManager.Instance.camSelector.SelectedPlayerProvince : default(PlayerProvince);
		GlobalPlayer player = ((CustomPlayer == null) ? PlayerInfo.GetPlayer(checkForHumanPlayer) : CustomPlayer);
		iconIndex = 0;
		prevVisibleIcons = visibleIcons;
		visibleIcons = 0;
		for (int i = 0; i < ParmeterTypes.Count; i++)
		{
			BaseParameter playerParameter = ParameterProvider.GetPlayerParameter(player, ParmeterTypes[i]);
			if (playerParameter != null)
			{
				playerParameter.CalculateModificators();
				CheckParamter(playerParameter);
			}
		}
		iconListRoot.repositionNow = true;
		// Example: going from 3 visible icons to 4 hides all active sprites now and schedules
		// ShowAll for the next FixedUpdate.
		if (prevVisibleIcons != visibleIcons)
		{
			spriteAction = SpriteShowAction.ShowAll;
			SwitchAllSprites(false);
		}
		if (iconListBackground != null)
		{
			iconListBackground.enabled = ((visibleIcons <= 0) ? false : true);
		}
	}

	private void SwitchAllSprites(bool show)
	{
		for (int i = 0; i < icons.Count; i++)
		{
			// Inactive icons are skipped, so hidden pool slots stay hidden.
			if (icons[i].gameObject.activeInHierarchy)
			{
				icons[i].sprite.enabled = show;
			}
		}
	}

	private void CheckParamter(BaseParameter parameter)
	{
		GlobalPlayer selectedPlayer = (GlobalManager.Instance.camSelector != null) ? GlobalManager.Instance.camSelector.SelectedPlayer : null;
		IconBarModificator iconBarModificator = null;
		if (showBehaviuor != ShowingBehaviour.ShowDynamicModificators)
		{
			for (int i = 0; i < parameter.StaticModificator.Count; i++)
			{
				if (showOnlyThoseModifiers.Count > 0)
				{
					if (!showOnlyThoseModifiers.Contains(parameter.StaticModificator[i].ModifierId))
					{
						continue;
					}
				}
				else if (staticModifiersToIgnore.Contains(parameter.StaticModificator[i].ModifierId))
				{
					continue;
				}
				// A slot is claimed even for a modifier that ends up hidden, so slot positions
				// follow list order, and the claimed slot is then deactivated.
				iconBarModificator = GetModIcon();
				if (parameter.StaticModificator[i].CurrentValue != 0f && parameter.StaticModificator[i].ShouldBeenShow())
				{
					iconBarModificator.icon.mainTexture = parameter.StaticModificator[i].Icon;
					iconBarModificator.tooltip.SetText(string.Format("{0} {1}", parameter.StaticModificator[i].InterialName, parameter.StaticModificator[i].StringValue));
					visibleIcons++;
				}
				else
				{
					iconBarModificator.gameObject.SetActive(false);
				}
			}
		}
		if (showBehaviuor != ShowingBehaviour.ShowStaticModificators)
		{
			for (int j = 0; j < parameter.DynamicModificator.Count; j++)
			{
				if (showOnlyThoseModifiers.Count > 0)
				{
					if (!showOnlyThoseModifiers.Contains(parameter.DynamicModificator[j].ModifierId))
					{
						continue;
					}
				}
				else if (dynamicModifiersToIgnore.Contains(parameter.DynamicModificator[j].ModifierId))
				{
					continue;
				}
				iconBarModificator = GetModIcon();
				if (parameter.DynamicModificator[j].CurrentValue != 0f)
				{
					// A dynamic modifier tied to another player is shown only when that player is
					// the camera's selected player; e.g. a modifier linked to player B is hidden
					// while player A is selected.
					if (parameter.DynamicModificator[j].OtherPlayer != null && parameter.DynamicModificator[j].OtherPlayer != selectedPlayer)
					{
						iconBarModificator.gameObject.SetActive(false);
						continue;
					}
					iconBarModificator.icon.mainTexture = parameter.DynamicModificator[j].EffectIcon;
					iconBarModificator.tooltip.SetText(string.Format("{0} {1}", parameter.DynamicModificator[j].EffectName, parameter.DynamicModificator[j].StringValue));
					visibleIcons++;
				}
				else
				{
					iconBarModificator.gameObject.SetActive(false);
				}
			}
		}
		// Runs after each parameter; slots hidden here may be reactivated when the next parameter
		// claims them through GetModIcon.
		for (int k = iconIndex; k < icons.Count; k++)
		{
			icons[k].gameObject.SetActive(false);
		}
	}

	private IconBarModificator GetModIcon()
	{
		IconBarModificator iconBarModificator = null;
		// Reuses the pooled icon at iconIndex when one exists, otherwise instantiates a new one,
		// and activates it either way.
		iconBarModificator = ((iconIndex <= icons.Count - 1) ? icons[iconIndex] : AddIcon());
		iconIndex++;
		iconBarModificator.gameObject.SetActive(true);
		return iconBarModificator;
	}

	private IconBarModificator AddIcon()
	{
		GameObject gameObject = NGUITools.AddChild(iconListRoot.gameObject, iconModifierPrefab);
		IconBarModificator component = gameObject.GetComponent<IconBarModificator>();
		if (useParentWidgetDepth && parentWidget != null)
		{
			UIWidget[] componentsInChildren = gameObject.GetComponentsInChildren<UIWidget>();
			// Gives the prefab's widgets consecutive depths above the parent; with parent depth 10
			// and offset 1, three widgets get 11, 12 and 13.
			int depth = parentWidget.depth + iconDepthOffset;
			foreach (UIWidget widget in componentsInChildren)
			{
				widget.depth = depth;
				depth++;
			}
		}
		icons.Add(component);
		iconListRoot.repositionNow = true;
		return component;
	}
}
