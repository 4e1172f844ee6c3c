using System;

/// <summary>
/// Notification action: asks the player to strike the terrorists found, then starts the theatre.
/// </summary>
public class ConfirmTerrorismAttack : BaseAction
{
    public TerrorismManager.TerrorismPreparation CurrentPreparation { get; private set; }

    public ConfirmTerrorismAttack(TerrorismManager.TerrorismPreparation preparation)
    {
        CurrentPreparation = preparation;
    }

    /// <summary>
    /// Asks with the manager's confirm text (its space variant for a space province), formatted with
    /// the province's name; a confirmed preparation asks no more.
    /// </summary>
    public override void Execute()
    {
        if (CurrentPreparation.Confirmed)
        {
            return;
        }
        TerrorismManager manager = CurrentPreparation.CurrentTerrorismManager;
        Province province = CurrentPreparation.Province.Prov;
        LanguageManager lm = LanguageManager.Instance;
        string key = province.isSpaceProvince ? manager.ConfirmAttackMessageSpaceKey : manager.ConfirmAttackMessageKey;
        string message = string.Format(lm.GetValue(key), province.interialName);
        UnityUiRoot.Instance.PopupWindow.ShowYesNoPopup(HandleConfirm, null, lm.GetValue("WAR"), message,
            UiPopupSetupManager.PopupType.terrorAccept, true, manager.terroristFightIconSprite);
    }

    private void HandleConfirm()
    {
        CurrentPreparation.Confirmed = true;
        CurrentPreparation.CurrentTerrorismManager.CreateTheatreAgainstTerror(GlobalManager.Instance.Player, CurrentPreparation);
    }
}
