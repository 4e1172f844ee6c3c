using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ButtonGenericClickEffect : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		StartCoroutine(StartMe());
	}

	/// <summary>
	/// Waits for the sound manager to become ready, then attaches click sounds to this button and
	/// its child buttons.
	/// </summary>
	private IEnumerator StartMe()
	{
		while (GlobalManager.Instance == null || GlobalManager.Instance.SoundManager == null
			|| !GlobalManager.Instance.SoundManager.IsReady)
		{
			// This waits one fixed step at a time and checks again after each step.
			yield return new WaitForFixedUpdate();
		}

		Button currButton = GetComponent<Button>();
		SoundsManager soundManager = GlobalManager.Instance.SoundManager;
		soundManager.AddSoundToAllButtons(currButton.gameObject);
	}
}
