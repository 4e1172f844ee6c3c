/*
 * Maps a 0..1 slider value onto 0..MaxValue, rounding up, e.g. 0.254 gives 26.
 */
using UnityEngine;

public class SliderToLabelValue : MonoBehaviour
{
	public UILabel label;
	public int CurrentValue;
	public int MaxValue = 100;

	public void UpdateValue(float value)
	{
		float val = MaxValue * value;
		CurrentValue = Mathf.CeilToInt(val);
		label.text = CurrentValue.ToString();
	}
}
