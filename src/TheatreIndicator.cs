using System;
using UnityEngine;

/// <summary>
/// Older (NGUI) map indicator with a progress slider and a button.
/// </summary>
public class TheatreIndicator : MonoBehaviour
{
    public UISlider sliderProcess;

    public virtual void OnButton(UIButton src)
    {
        throw new NotImplementedException();
    }
}
