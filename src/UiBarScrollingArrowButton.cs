using UnityEngine;

/// <summary>
/// Buttons used to scroll lower amount of visible icons than maximum number in the UiSideNotificationBar class
/// </summary>
public class UiBarScrollingArrowButton : UiBasicView {
	public enum ArrowSide {
		Left,
		Right
	}

	[SerializeField]
	Transform arrowPoint;

	UiSideNotificationBar currBar;
	ArrowSide currSide;

	/// <summary>
	/// Setup button's parrentbar and side.
	/// </summary>
	/// <param name="parentBar">Parent bar.</param>
	/// <param name="side">Side.</param>
	public void Setup(UiSideNotificationBar parentBar, ArrowSide side) {
		currBar = parentBar;
		currSide = side;
		if (currSide == ArrowSide.Right) {
			// The right arrow reuses the left graphic mirrored horizontally.
			arrowPoint.localScale = new Vector3(-1, 1, 1);
		}
	}

	/// <summary>
	/// When clicked, move the buttons in the bar
	/// </summary>
	public void OnButtonClick() {
		if (currBar != null)
		{
			currBar.MoveFirstVisibleIconsIndex(currSide);
		}
	}
}
