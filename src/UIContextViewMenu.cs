using UnityEngine;

/// <summary>
/// The menu that switches the map context view.
/// </summary>
public class UIContextViewMenu : MonoBehaviour
{
	private void Awake()
	{
		UnityUiRoot.Instance.ContextViewMenu = this;
	}

	public void SetMapContex(MapContextView.ContexView contex)
	{
		GlobalManager.Instance.WorldData.MapContextView.SetContext(contex);
	}
}
