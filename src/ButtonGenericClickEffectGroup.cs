/*
 * Waits, one fixed step at a time, until the global sound manager exists and reports ready, then
 * gives every Button under this object, inactive ones included, a click sound.
 */
using UnityEngine;
using System.Collections;

public class ButtonGenericClickEffectGroup : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		StartCoroutine(StartMe());
	}

	private IEnumerator StartMe()
	{
		while (GlobalManager.Instance == null || GlobalManager.Instance.SoundManager == null
			|| !GlobalManager.Instance.SoundManager.IsReady)
		{
			yield return new WaitForFixedUpdate();
		}

		SoundsManager soundManager = GlobalManager.Instance.SoundManager;

		if (soundManager != null)
		{
			soundManager.AddSoundToAllButtons(this.gameObject);
		}
	}
}
