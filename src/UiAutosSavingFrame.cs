using UnityEngine;

/// <summary>
/// The frame shown while an autosave is written.
/// </summary>
public class UiAutosSavingFrame : MonoBehaviour
{
	[SerializeField]
	private GameObject frame;

	private void Awake()
	{
		UnityUiRoot.Instance.AutosSavingFrame = this;
	}

	public void Show()
	{
		frame.SetActive(true);
	}

	public void Hide()
	{
		frame.SetActive(false);
	}
}
