/*
 * Keeps a bar of icons in step with the notification center's side notifications. Awake subscribes
 * to the center's new and removed events. Each new side notification gets one instantiated icon,
 * stored under its notification, and a removed one has its icon destroyed. RefreshIcons then
 * rebuilds the ordering from the center's SideNotifications list, clamps the scroll index and
 * activates only a window of maxVisibleIcons icons and the arrows that can still scroll. Each
 * frame, Update advances every side notification's state and then updates the active icons only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bar of side notification icons: one icon per side notification of the notification center,
/// in the center's order, with at most maxVisibleIcons shown and the arrows scrolling the rest.
/// Each frame it refreshes the state of the side notifications and updates the shown icons.
/// </summary>
public class UiSideNotificationBar : MonoBehaviour
{
    [SerializeField]
    private GameObject mobileAlternativePrefab;

    [SerializeField]
    private Transform iconsParent;

    [SerializeField]
    private int maxVisibleIcons = 8;

    [SerializeField]
    private UiBarScrollingArrowButton leftArrow;

    [SerializeField]
    private UiBarScrollingArrowButton rightArrow;

    /// <summary>
    /// Owns the icon of each notification; orderedIcons is rebuilt on every RefreshIcons and holds
    /// only icons whose notification the center still lists.
    /// </summary>
    private readonly Dictionary<GameNotification, UiSideNotificationIcon> icons = new Dictionary<GameNotification, UiSideNotificationIcon>();
    private readonly List<UiSideNotificationIcon> orderedIcons = new List<UiSideNotificationIcon>();
    /// <summary>
    /// Index in orderedIcons of the first shown icon; the arrows shift it by one and RefreshIcons
    /// clamps it.
    /// </summary>
    private int firstVisibleIconIndex;
    private NotificationCenter notificationCenter;

    public GameObject MobileAlternativePrefab { get { return mobileAlternativePrefab; } }

    public void MoveFirstVisibleIconsIndex(UiBarScrollingArrowButton.ArrowSide side)
    {
        // The step may leave the valid range; RefreshIcons clamps it, so 0 - 1 = -1 becomes 0.
        firstVisibleIconIndex += side == UiBarScrollingArrowButton.ArrowSide.Left ? -1 : 1;
        RefreshIcons();
    }

    private void Awake()
    {
        leftArrow.Setup(this, UiBarScrollingArrowButton.ArrowSide.Left);
        rightArrow.Setup(this, UiBarScrollingArrowButton.ArrowSide.Right);
        // The center is kept in a field so OnDestroy unsubscribes from the same instance it
        // subscribed to.
        notificationCenter = GlobalManager.Instance.notificationCenter;
        notificationCenter.OnNewNotification += HandleNewNotification;
        notificationCenter.OnNotificationRemoved += HandleNotificationRemoved;
        // Icons are only created by HandleNewNotification, so here the list is empty, the index
        // clamps to 0 and both arrows hide.
        RefreshIcons();
    }

    private void OnDestroy()
    {
        if (notificationCenter != null)
        {
            notificationCenter.OnNewNotification -= HandleNewNotification;
            notificationCenter.OnNotificationRemoved -= HandleNotificationRemoved;
        }
    }

    private void Update()
    {
        // Every side notification is updated, including those whose icon is hidden or that have no
        // icon.
        foreach (GameNotification notification in notificationCenter.SideNotifications)
        {
            notification.UpdateState();
        }

        for (int i = 0; i < orderedIcons.Count; i++)
        {
            if (orderedIcons[i].gameObject.activeSelf)
            {
                orderedIcons[i].UpdateMe();
            }
        }
    }

    /// <summary>
    /// Popup and hint notifications are announced too; only side ones get an icon, and once.
    /// </summary>
    private void HandleNewNotification(GameNotification notification)
    {
        // The ContainsKey check stops a repeated announcement from adding a second icon, which
        // would make icons.Add throw.
        if (notification.NotificationType != GameNotificationType.SIDE_NOTIFICATION || icons.ContainsKey(notification))
        {
            return;
        }

        IconNotificationSettings settings = notificationCenter.IconSettings;
        GameObject prefab = settings.GetIconSettings(notification.NotificationIconType).iconPrefab;
        // A type whose settings have no prefab falls back to the default icon prefab.
        if (prefab == null)
        {
            prefab = settings.DefaultIconPrefab;
        }

        GameObject iconObject = Instantiate(prefab);
        iconObject.transform.SetParent(iconsParent);
        // SetParent keeps the world transform by default, which can change the local scale, so it
        // is reset to one.
        iconObject.transform.localScale = Vector3.one;
        UiSideNotificationIcon icon = iconObject.GetComponent<UiSideNotificationIcon>();
        icon.SetNotification(notification);
        icons.Add(notification, icon);
        RefreshIcons();
    }

    private void HandleNotificationRemoved(GameNotification notification)
    {
        UiSideNotificationIcon icon;
        if (icons.TryGetValue(notification, out icon))
        {
            icons.Remove(notification);
            Destroy(icon.gameObject);
            RefreshIcons();
        }
    }

    /// <summary>
    /// Orders the icons as the center lists their notifications and shows the visible range.
    /// </summary>
    private void RefreshIcons()
    {
        orderedIcons.Clear();
        foreach (GameNotification notification in notificationCenter.SideNotifications)
        {
            UiSideNotificationIcon icon;
            if (icons.TryGetValue(notification, out icon))
            {
                orderedIcons.Add(icon);
            }
        }

        // With 11 icons and 8 visible the index stays in 0..3; with 5 icons Math.Max(0, -3) = 0
        // pins it to 0.
        firstVisibleIconIndex = Mathf.Clamp(firstVisibleIconIndex, 0, Math.Max(0, orderedIcons.Count - maxVisibleIcons));
        for (int i = 0; i < orderedIcons.Count; i++)
        {
            // Sibling order follows the center's order, so the layout shows icons in that order.
            orderedIcons[i].transform.SetSiblingIndex(i);
            bool visible = i >= firstVisibleIconIndex && i < firstVisibleIconIndex + maxVisibleIcons;
            if (orderedIcons[i].gameObject.activeSelf != visible)
            {
                orderedIcons[i].gameObject.SetActive(visible);
            }
        }

        leftArrow.gameObject.SetActive(firstVisibleIconIndex > 0);
        // With index 3, 8 visible and 11 icons, 3 + 8 < 11 is false, so the right arrow hides and
        // the left one shows.
        rightArrow.gameObject.SetActive(firstVisibleIconIndex + maxVisibleIcons < orderedIcons.Count);
    }
}
