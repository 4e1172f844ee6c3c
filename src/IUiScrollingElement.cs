using UnityEngine;

/// <summary>
/// A recycled row of a UiScrollingView.
/// </summary>
public interface IUiScrollingElement<T>
{
	int Index { get; set; }

	RectTransform GetRect();

	void LoadElement(T newElement);
}
