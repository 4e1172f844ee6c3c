// Stand-in for NGUI (the older UI family, global namespace): UIButton, UIToggle, UIProgressBar, UISlider,
// UIScrollBar, UIScrollView and UIGrid. Values and callback lists are kept; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>The game's addition to NGUI's button: a callback given an id (here the button's name).</summary>
    public Action<string> onBntClick;

    /// <summary>NGUI's click message: runs onClick, then onBntClick.</summary>
    protected virtual void OnClick()
    {
        if (!enabled) return;
        EventDelegate.Execute(onClick);
        if (onBntClick != null) onBntClick(name);
    }
}

public class UIToggle : UIWidgetContainer
{
    [SerializeField] protected bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public bool value
    {
        get { return startsActive; }
        set
        {
            if (startsActive == value) return;
            startsActive = value;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    [SerializeField] protected float mValue = 1f;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

public class UIScrollView : MonoBehaviour
{
    public void UpdateScrollbars() { UpdateScrollbars(true); }

    public virtual void UpdateScrollbars(bool recalculateBounds) { }
}

public class UIGrid : UIWidgetContainer
{
    public bool repositionNow = false;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
        return list;
    }

    /// <summary>Children are not moved; a pending reposition is cleared.</summary>
    public virtual void Reposition() { repositionNow = false; }

    protected virtual void Update() { if (repositionNow) Reposition(); }
}
