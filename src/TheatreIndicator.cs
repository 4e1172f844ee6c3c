using UnityEngine;

/// <summary>
/// Older (NGUI) map indicator with a progress slider and a button.
/// </summary>
public class TheatreIndicator : MonoBehaviour
{
    public UISlider sliderProcess;

    /// <summary>
    /// The plain indicator's button does nothing; indicators with an action override it.
    /// </summary>
    public virtual void OnButton(UIButton src)
    {
    }
}
