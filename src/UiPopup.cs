using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shared OK and Yes/No popup window. Popups go through the windows manager's queue, so one
/// shows at a time; the answers are read from the shown description when a button is clicked.
/// </summary>
public class UiPopup : UiBaseWindow
{
    [SerializeField]
    private Text titleLabel;

    [SerializeField]
    private Text messageLabel;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private GameObject okButton;

    [SerializeField]
    private Text okButtonLabel;

    [SerializeField]
    private GameObject yesButton;

    [SerializeField]
    private GameObject noButton;

    /// <summary>
    /// Second button of an OK popup (e.g. a focus button); it calls the description's no action.
    /// </summary>
    [SerializeField]
    private GameObject actionButton;

    [SerializeField]
    private Text actionButtonLabel;

    [SerializeField]
    private UiEffectIcon effectIconPrefab;

    [SerializeField]
    private RectTransform effectsRoot;

    private string okButtonDefaultText;
    private string nextOpenSound;
    private List<EffectValue> nextEffects;
    private GlobalPlayer nextEffectsTarget;
    private string nextNoEffectText;
    private List<UiEffectIcon> effectIcons = new List<UiEffectIcon>();

    public UiWindowsManager.PopupDescription CurrentPopup { get; private set; }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.PopupWindow = this;
        okButtonDefaultText = okButtonLabel.text;
    }

    public UiWindowsManager.PopupDescription ShowOkPopup(Action actionAtOk, string title, string message,
        UiPopupSetupManager.PopupType popupType = UiPopupSetupManager.PopupType.empty, bool hideOnBack = true,
        Sprite icon = null, string actionButtonText = null, Sprite blockIcon = null)
    {
        UiWindowsManager.PopupDescription popup = new UiWindowsManager.PopupDescription(title, message, actionAtOk, null,
            false, false, icon != null ? icon : blockIcon, popupType, null, actionButtonText, null, null, TakeOpenSound());
        TakeEffects(popup);
        AddToShow(popup);
        return popup;
    }

    public void ShowYesNoPopup(Action actionAtYes, Action actionAtNo, string title, string message,
        UiPopupSetupManager.PopupType popupType = UiPopupSetupManager.PopupType.empty, bool hideOnBack = true,
        Sprite icon = null)
    {
        UiWindowsManager.PopupDescription popup = new UiWindowsManager.PopupDescription(title, message, actionAtYes, actionAtNo,
            false, false, icon, popupType, null, null, null, null, TakeOpenSound());
        popup.IsYesNoPopup = true;
        TakeEffects(popup);
        AddToShow(popup);
    }

    /// <summary>
    /// Fills the window from the description and shows it.
    /// </summary>
    public void ShowPopup(UiWindowsManager.PopupDescription popup)
    {
        CurrentPopup = popup;

        titleLabel.text = popup.Title;
        messageLabel.text = popup.Description;

        Sprite icon = popup.Icon;
        if (icon == null && UiPopupSetupManager.Instance != null)
        {
            UiPopupSetupManager.PopupSetting setting = UiPopupSetupManager.Instance.GetPopupSetting(popup.PopupType);
            if (setting != null)
            {
                icon = setting.icon;
            }
        }
        iconImage.sprite = icon;
        iconImage.gameObject.SetActive(icon != null);

        okButton.SetActive(!popup.IsYesNoPopup);
        okButtonLabel.text = string.IsNullOrEmpty(popup.OkButtonText) ? okButtonDefaultText : popup.OkButtonText;
        yesButton.SetActive(popup.IsYesNoPopup);
        noButton.SetActive(popup.IsYesNoPopup);

        bool hasActionButton = !popup.IsYesNoPopup && !string.IsNullOrEmpty(popup.NoButtonText);
        actionButton.SetActive(hasActionButton);
        if (hasActionButton)
        {
            actionButtonLabel.text = popup.NoButtonText;
        }
        ShowEffects(popup);

        Show();
    }

    public void ClickOk()
    {
        Answer(true);
    }

    public void ClickYes()
    {
        Answer(true);
    }

    public void ClickNo()
    {
        Answer(false);
    }

    public void ClickAction()
    {
        Answer(false);
    }

    /// <summary>
    /// The effects (and the player they are for) the next popup asked for shows.
    /// </summary>
    public void SetupEffects(List<EffectValue> effects, GlobalPlayer target, string noEffectText = null)
    {
        nextEffects = effects;
        nextEffectsTarget = target;
        nextNoEffectText = noEffectText;
    }

    /// <summary>
    /// The next popup asked for shows this project: its owner's copies of its effects.
    /// </summary>
    public void SetupProject(Project project)
    {
        SetupEffects(project.OwnEffects, project.Owner);
    }

    /// <summary>
    /// The sound played when the next popup asked for opens.
    /// </summary>
    public void SetupOpenSound(string soundName)
    {
        nextOpenSound = soundName;
    }

    protected override void ShowWindowSound()
    {
        if (CurrentPopup != null && !string.IsNullOrEmpty(CurrentPopup.OpenSound))
        {
            SoundsManager sm = CurrentSoundsManager;
            if (sm != null)
            {
                sm.PlaySound(CurrentPopup.OpenSound);
            }
        }
        else
        {
            base.ShowWindowSound();
        }
    }

    private string TakeOpenSound()
    {
        string sound = nextOpenSound;
        nextOpenSound = null;
        return sound;
    }

    private void TakeEffects(UiWindowsManager.PopupDescription popup)
    {
        popup.Effects = nextEffects;
        popup.EffectsTarget = nextEffectsTarget;
        popup.NoEffectText = nextNoEffectText;
        nextEffects = null;
        nextEffectsTarget = null;
        nextNoEffectText = null;
    }

    /// <summary>
    /// One effect row per effect of the popup, with the flag of the player they are for; rows
    /// left from an earlier popup are reused or hidden.
    /// </summary>
    private void ShowEffects(UiWindowsManager.PopupDescription popup)
    {
        int count = popup.Effects != null ? popup.Effects.Count : 0;
        for (int i = effectIcons.Count; i < count; i++)
        {
            UiEffectIcon icon = Instantiate(effectIconPrefab);
            icon.transform.SetParent(effectsRoot);
            icon.transform.localScale = Vector3.one;
            effectIcons.Add(icon);
        }
        for (int i = 0; i < effectIcons.Count; i++)
        {
            effectIcons[i].gameObject.SetActive(i < count);
            if (i < count)
            {
                effectIcons[i].LoadEffect(popup.Effects[i], false, popup.EffectsTarget, null, popup.NoEffectText);
            }
        }
    }

    private void AddToShow(UiWindowsManager.PopupDescription popup)
    {
        UiWindowsManager manager = UnityUiRoot.Instance != null ? UnityUiRoot.Instance.WindowsManager : null;
        if (manager != null)
        {
            manager.AddPopupToShow(popup);
        }
        else
        {
            ShowPopup(popup);
        }
    }

    /// <summary>
    /// Hides the popup first, so the answer may open the next popup.
    /// </summary>
    private void Answer(bool ok)
    {
        UiWindowsManager.PopupDescription popup = CurrentPopup;
        HideWindow();

        if (popup == null)
        {
            return;
        }

        Action action = ok ? popup.ActionAtPopupOk : popup.ActionAtPopupNo;
        if (action != null)
        {
            action();
        }
    }
}
