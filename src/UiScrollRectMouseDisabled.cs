/*
 * ScrollRect that ignores mouse wheel input through an empty OnScroll override; the rest of
 * ScrollRect's behaviour is inherited unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
 
public class UiScrollRectMouseDisabled : ScrollRect 
{
	public override void OnScroll(PointerEventData data)
	{
	}
}
