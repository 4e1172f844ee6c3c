/*
 * Base pooled row for UiScrollingView: it caches its RectTransform in Awake for GetRect, stores
 * the loaded element and its list index, and leaves ClickOn and Reload as empty hooks.
 */
using UnityEngine;

public class UiScrollingElement<T> : UiBasicView, IUiScrollingElement<T>
{
  public UiScrollingElement()
  {
  }

  public RectTransform CurrentRectTransform { get; protected set; }

  public int Index { get; set; }

  public T CurrElement { get; private set; }

  public virtual RectTransform GetRect()
  {
    return CurrentRectTransform;
  }

  public virtual void LoadElement(T newElement)
  {
    CurrElement = newElement;
  }

  public virtual void ClickOn()
  {
  }

  public virtual void Reload()
  {
  }

  protected override void Awake()
  {
    base.Awake();
    CurrentRectTransform = GetComponent<RectTransform>();
  }
}
