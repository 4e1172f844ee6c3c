// Stand-in for NGUI (the older UI family, global namespace): the tweens (UITweener, TweenScale, TweenAlpha)
// run by the player loop over their duration (linear), firing onFinished at either end.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates NGUI's tweens: each frame the factor moves linearly by unscaled time over duration
/// until it reaches 0 or 1, then the tween stops and fires onFinished. NGUI's curves, delay and
/// loop styles are absent.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    int mDirection = 1;

    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

    protected virtual void Update()
    {
        mFactor += duration > 0f ? mDirection * Time.unscaledDeltaTime / duration : mDirection;
        bool finished = mFactor >= 1f || mFactor <= 0f;
        mFactor = Mathf.Clamp01(mFactor);
        OnUpdate(mFactor, finished);
        if (finished)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        enabled = true;
        Update();
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = from * (1f - factor) + to * factor; }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value { get; set; }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}
