using UnityEngine;
using UnityEngine.UI;

namespace DLC
{
	/// <summary>
	/// A button that blinks to draw attention until StopBlink: its image switches between its own
	/// color and the blink color every blink interval.
	/// </summary>
	public class BlinkingButton : MonoBehaviour
	{
		[SerializeField]
		private Image blinkImage;

		[SerializeField]
		private Color blinkColor = Color.yellow;

		[SerializeField]
		private float blinkInterval = 0.5f;

		private Color normalColor = Color.white;

		private bool isBlinking;

		private float timeToSwitch;

		protected virtual void Start()
		{
			if (blinkImage == null)
			{
				blinkImage = GetComponent<Image>();
			}
			if (blinkImage != null)
			{
				normalColor = blinkImage.color;
			}
		}

		protected virtual void FixedUpdate()
		{
			if (!isBlinking || blinkImage == null)
			{
				return;
			}
			timeToSwitch -= Time.fixedDeltaTime;
			if (timeToSwitch <= 0f)
			{
				timeToSwitch = blinkInterval;
				blinkImage.color = blinkImage.color == normalColor ? blinkColor : normalColor;
			}
		}

		protected void StartBlink()
		{
			if (isBlinking)
			{
				return;
			}
			isBlinking = true;
			timeToSwitch = 0f;
		}

		protected virtual void StopBlink()
		{
			isBlinking = false;
			if (blinkImage != null)
			{
				blinkImage.color = normalColor;
			}
		}
	}
}
