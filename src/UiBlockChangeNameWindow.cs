/*
 * Shows a window for renaming the bloc the current player belongs to. On spawn it registers itself
 * with UnityUiRoot. On start it fills in the localized labels and attaches a filter that keeps the
 * name from starting with a non-letter. Show pre-fills the field with the bloc's current name, and
 * ConfirmBlocChangeName writes a non-empty name back to the bloc before closing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiBlockChangeNameWindow : UiBaseWindow
{
    [SerializeField]
    [Space(10)]
    protected Text title;

    [SerializeField]
    protected Text newBlocNameLabel;

    [SerializeField]
    protected InputField newBlocNameInputField;

    [Space(10)]
    [SerializeField]
    protected string changeBlocNameKey = "CHANGE_BLOC_NAME";

    [SerializeField]
    protected string newBlocNameLabelKey = "NEW_BLOC_NAME_LABEL";

    public override void OnSpawn()
    {
        base.OnSpawn();

        UnityUiRoot.Instance.BlockChangeNameWindow = this;
    }

    protected override void OnStart()
    {
        base.OnStart();

        this.title.text = LanguageManager.Instance.GetValue(changeBlocNameKey);
        this.newBlocNameLabel.text = LanguageManager.Instance.GetValue(newBlocNameLabelKey);
        this.InitializeInputField();
    }

    protected void InitializeInputField()
    {
        this.newBlocNameInputField.onValueChanged.AddListener(this.InputNameHandler);
    }

    /// <summary>
    /// Removes one leading non-letter per call. Setting InputField.text raises onValueChanged
    /// again, so a run of bad characters is stripped one at a time, e.g. "12ab" becomes "2ab" and
    /// then "ab". An empty string stops the chain before the index is read.
    /// </summary>
    protected void InputNameHandler(string currentInputFieldText)
    {
        if (currentInputFieldText.Length == 0)
        {
            return;
        }

        var firstChar = currentInputFieldText[0];

        if (!char.IsLetter(firstChar))
        {
            this.newBlocNameInputField.text = currentInputFieldText.Remove(0, 1);
        }
    }

    public void ShowWindow()
    {
        if (CurrentPlayer.MemberOfBlock == null)
        {
            return;
        }

        this.Show();
    }

    /// <summary>
    /// Returns early when the player is in no bloc, so the field is never filled from a null bloc
    /// and the window stays hidden.
    /// </summary>
    public override void Show()
    {
        if (CurrentPlayer.MemberOfBlock == null)
        {
            return;
        }

        base.Show();

        this.newBlocNameInputField.text = CurrentPlayer.MemberOfBlock.BlockName;
    }

    public override void HideWindow()
    {
        base.HideWindow();
    }

    public void ConfirmBlocChangeName()
    {
        var newBlocName = this.newBlocNameInputField.text;

        // An empty field keeps the old name, but the window still closes.
        if (!string.IsNullOrEmpty(newBlocName))
        {
            CurrentPlayer.MemberOfBlock.BlockName = newBlocName;
        }
        
        this.HideWindow();
    }

    /// <summary>
    /// Only resets the field; the bloc keeps its name until ConfirmBlocChangeName runs.
    /// </summary>
    public void RestoreDefaultName()
    {
        this.newBlocNameInputField.text = CurrentPlayer.MemberOfBlock.StartingBlocName;
    }
}
