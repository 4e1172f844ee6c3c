using System;
using UnityEngine;

/// <summary>
/// Base of the older NGUI popup windows: a root object shown and hidden, with optional yes and no
/// answers.
/// </summary>
public class PopupWidget : BaseGuiSpawnElement
{
    public GameObject root;

    protected void OnStart()
    {
        throw new NotImplementedException();
    }

    public void Show()
    {
        throw new NotImplementedException();
    }

    public virtual void Show(Action YesAction, Action NoAction, string text)
    {
        throw new NotImplementedException();
    }

    public void Hide()
    {
        throw new NotImplementedException();
    }
}
