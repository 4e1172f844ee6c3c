using UnityEngine;

/// <summary>
/// Base of map objects that react to hover and click.
/// </summary>
public abstract class BaseHoveClickObject : MonoBehaviour
{
    /// <summary>
    /// True when a click shows the tooltip instead of hovering.
    /// </summary>
    public virtual bool HaveClickTooltip
    {
        get { return false; }
    }

    public abstract void OnClick();

    public virtual void OnHoverIn()
    {
    }

    public virtual void OnHoverOut()
    {
    }
}
