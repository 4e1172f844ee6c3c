using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Notifications: the daily conditions push side notifications, the side bar shows one icon each,
// clicking an icon runs its action, and notifications go when they end or their days are over.
public class NotificationTests : IDisposable
{
    public NotificationTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalManager StartGame()
    {
        GamePlayer.OpenMainMenu();
        return GamePlayer.NewGame("ALPHA");
    }

    /// <summary>The icons the bar shows (scrolled-away ones are inactive).</summary>
    static UiSideNotificationIcon[] ShownIcons()
    {
        return UnityEngine.Object.FindObjectsOfType<UiSideNotificationIcon>();
    }

    static UiSideNotificationIcon Icon(IconNotificationType type)
    {
        return ShownIcons().FirstOrDefault(i => i.CurrentNotification.NotificationIconType == type);
    }

    static string TooltipText()
    {
        return string.Join("\n", UnityEngine.Object.FindObjectsOfType<UiTooltipLine>().Select(l => l.Label.text));
    }

    static PopupNotification PushPopup(string title, Action onAnswer, bool critical = false)
    {
        // As the war and stock exchange code do for news about other countries.
        UiWindowsManager.PopupDescription popup = new UiWindowsManager.PopupDescription(title, title, onAnswer, onAnswer,
            false, true, null, UiPopupSetupManager.PopupType.warOwn, null, "Focus");
        PopupNotification notification = new PopupNotification(popup, GameNotificationCategory.POPUPS);
        notification.IsCritical = critical;
        GlobalManager.Instance.notificationCenter.PushNotification(notification);
        return notification;
    }

    [Fact]
    public void ConditionsPushTheirIconsWhichGoWhenTheConditionEnds()
    {
        GlobalManager gm = StartGame();
        Assert.Null(Icon(IconNotificationType.HIGH_UNEMPLOYMENT));

        // Unemployment over the shipped 10% threshold: checked once a day, so not while paused;
        // the next day's check shows the icon.
        UiTimeControlView.Instance.PauseTime();
        gm.Player.Economy.Unemployment.ParameterValue = 0.2f;
        PlayerLoopRunner.RunFrames(60);
        Assert.Null(Icon(IconNotificationType.HIGH_UNEMPLOYMENT));
        UiTimeControlView.Instance.NormalTime();
        GamePlayer.RunUntil(() => Icon(IconNotificationType.HIGH_UNEMPLOYMENT) != null, "unemployment icon");
        UiSideNotificationIcon icon = Icon(IconNotificationType.HIGH_UNEMPLOYMENT);
        icon.OnPointerEnter(null);
        Assert.Contains("Unemployment is high", TooltipText());

        // Debt at 150% of GDP, 83% of the 180% allowed (1.5 x Alpha's system 1.2), over the shipped 0.7.
        gm.Player.Economy.DebtPercentage = 1.5f;
        GamePlayer.RunUntil(() => Icon(IconNotificationType.NEAR_BANKRUPTCY) != null, "bankruptcy icon");

        // Both conditions end: the daily check and the bar's per-frame state update remove them.
        gm.Player.Economy.Unemployment.ParameterValue = 0.05f;
        gm.Player.Economy.DebtPercentage = 0.3f;
        GamePlayer.RunUntil(() => Icon(IconNotificationType.HIGH_UNEMPLOYMENT) == null
            && Icon(IconNotificationType.NEAR_BANKRUPTCY) == null, "icons gone");
        Assert.DoesNotContain(gm.notificationCenter.SideNotifications, n => n.NotificationIconType == IconNotificationType.HIGH_UNEMPLOYMENT
            || n.NotificationIconType == IconNotificationType.NEAR_BANKRUPTCY);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void PopupIconOpensItsPopupAndExpiresWhenAnsweredOrAfterItsDays()
    {
        GlobalManager gm = StartGame();
        int answers = 0;
        PopupNotification answered = PushPopup("First news", () => answers++);
        PopupNotification ignored = PushPopup("Second news", () => answers++);
        PlayerLoopRunner.RunFrames(2);
        UiSideNotificationIcon[] icons = ShownIcons().Where(i => i.CurrentNotification is PopupNotification).ToArray();
        Assert.Equal(2, icons.Length);

        // Clicking the icon queues its popup; answering it runs the popup's own action and ends the icon.
        icons.Single(i => i.CurrentNotification == answered).NotificationAction();
        PlayerLoopRunner.RunFrames(2);
        Assert.Equal("First news", UnityUiRoot.Instance.WindowsManager.CurrentVisiblePopup.Title);
        UnityUiRoot.Instance.PopupWindow.ClickAction();
        PlayerLoopRunner.RunFrames(2);
        Assert.Equal(1, answers);
        Assert.DoesNotContain(ShownIcons(), i => i.CurrentNotification == answered);

        // The other one stays for the shipped 30 days, then goes by itself.
        DateTime pushed = gm.timer.CurrDate;
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(() => (gm.timer.CurrDate - pushed).TotalDays >= 25, "25 days");
        Assert.Contains(ShownIcons(), i => i.CurrentNotification == ignored);
        GamePlayer.RunUntil(() => !ShownIcons().Any(i => i.CurrentNotification == ignored), "expired after its days");
        Assert.InRange((gm.timer.CurrDate - pushed).TotalDays, 29, 32);
        Assert.True(ignored.HasExpired);
        Assert.Equal(1, answers);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void BarShowsCriticalFirstAndScrollsWhenFull()
    {
        StartGame();
        UiTimeControlView.Instance.PauseTime();
        foreach (UiSideNotificationIcon shown in ShownIcons())
        {
            shown.CurrentNotification.HasExpired = true;
        }
        PlayerLoopRunner.RunFrames(2);
        for (int i = 0; i < 9; i++)
        {
            PushPopup("News " + i, null);
        }
        PopupNotification critical = PushPopup("Critical", null, true);
        PushPopup("Latest", null);
        PlayerLoopRunner.RunFrames(2);

        // Eleven notifications, the shipped bar shows eight; the critical one leads, the newest follows.
        UiSideNotificationIcon[] icons = ShownIcons().OrderBy(i => i.transform.GetSiblingIndex()).ToArray();
        Assert.Equal(8, icons.Length);
        Assert.Same(critical, icons[0].CurrentNotification);
        Assert.Equal("Latest", ((PopupNotification)icons[1].CurrentNotification).PopupTitle);

        // Only the right arrow shows; it scrolls one icon, then the left one scrolls back.
        UiBarScrollingArrowButton right = UnityEngine.Object.FindObjectsOfType<UiBarScrollingArrowButton>().Single();
        right.OnButtonClick();
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<UiBarScrollingArrowButton>().Length);
        Assert.DoesNotContain(ShownIcons(), i => i.CurrentNotification == critical);
        right.OnButtonClick();
        right.OnButtonClick();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UiBarScrollingArrowButton>());
        UnityEngine.Object.FindObjectsOfType<UiBarScrollingArrowButton>().Single().OnButtonClick();
        Assert.Equal(8, ShownIcons().Length);
        Assert.Contains(ShownIcons(), i => ((PopupNotification)i.CurrentNotification).PopupTitle == "News 1");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
