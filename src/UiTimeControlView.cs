using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pause, normal and fast buttons of the calendar. The buttons call the handlers below, which
/// change the timer's speed; the tabs show the timer's current speed whenever it changes.
/// </summary>
public class UiTimeControlView : MonoBehaviour
{
    [SerializeField]
    private Button pauseButton;

    [SerializeField]
    private Button normalButton;

    [SerializeField]
    private Button fastButton;

    [SerializeField]
    private UITabButton pauseTab;

    [SerializeField]
    private UITabButton normalTab;

    [SerializeField]
    private UITabButton fastTab;

    private Timer timer;

    public static UiTimeControlView Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        timer = GlobalManager.Instance.timer;
        timer.OnChangeTimeSpeed += ShowTimeSpeed;
        ShowTimeSpeed(timer.GetTimeSpeed());
    }

    private void OnDestroy()
    {
        if (timer != null)
        {
            timer.OnChangeTimeSpeed -= ShowTimeSpeed;
        }
    }

    public void PauseTime()
    {
        PlaySound(GlobalManager.Instance.SoundManager != null ? GlobalManager.Instance.SoundManager.StopButtonSound : null);
        GlobalManager.Instance.timer.Pause();
    }

    public void NormalTime()
    {
        PlaySound(GlobalManager.Instance.SoundManager != null ? GlobalManager.Instance.SoundManager.PlayButtonSound : null);
        SetSpeed(Timer.TimeLevel.normal);
    }

    public void FastTime()
    {
        PlaySound(GlobalManager.Instance.SoundManager != null ? GlobalManager.Instance.SoundManager.FastForwardButtonSound : null);
        SetSpeed(Timer.TimeLevel.fast);
    }

    /// <summary>
    /// Windows that pause the game for a choice lock the buttons until they close.
    /// </summary>
    public void SetButtonsActive(bool active)
    {
        pauseButton.interactable = active;
        normalButton.interactable = active;
        fastButton.interactable = active;
    }

    private void SetSpeed(Timer.TimeLevel level)
    {
        GlobalManager.Instance.timer.SetTimeSpeed(level);
    }

    private void ShowTimeSpeed(Timer.TimeLevel level)
    {
        pauseTab.Active = level == Timer.TimeLevel.pause;
        normalTab.Active = level == Timer.TimeLevel.normal;
        fastTab.Active = level == Timer.TimeLevel.fast;
    }

    private void PlaySound(string sound)
    {
        if (!string.IsNullOrEmpty(sound))
        {
            GlobalManager.Instance.SoundManager.PlaySound(sound);
        }
    }
}
