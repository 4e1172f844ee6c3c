using System;
using UnityEngine;

/// <summary>
/// Base of the older NGUI popup windows: a root object shown and hidden, with optional yes and no
/// answers.
/// </summary>
public class PopupWidget : BaseGuiSpawnElement
{
    public GameObject root;

    [SerializeField]
    private UILabel textLabel;

    private Action yesAction;

    private Action noAction;

    /// <summary>
    /// The popup starts hidden.
    /// </summary>
    protected void OnStart()
    {
        Hide();
    }

    public void Show()
    {
        root.SetActive(true);
    }

    public virtual void Show(Action YesAction, Action NoAction, string text)
    {
        yesAction = YesAction;
        noAction = NoAction;
        if (textLabel != null)
        {
            textLabel.text = text;
        }
        Show();
    }

    public void Hide()
    {
        root.SetActive(false);
    }

    /// <summary>
    /// The yes button: hides the popup, then gives the answer.
    /// </summary>
    public void Yes()
    {
        Hide();
        if (yesAction != null)
        {
            yesAction();
        }
    }

    public void No()
    {
        Hide();
        if (noAction != null)
        {
            noAction();
        }
    }
}
