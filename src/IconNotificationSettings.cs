/*
 * Unity component that turns an inspector-filled list of per-icon settings into a lookup keyed by
 * IconNotificationType during Awake. It then answers three queries: the settings for an icon,
 * whether an icon may show in a tutorial scenario, and the settings for a notification category.
 * Icon lookups never return null, because a missing type yields a fresh default settings object.
 * Category lookups return null for any category without an entry.
 */
using System.Collections.Generic;

using UnityEngine;

public class IconNotificationSettings : MonoBehaviour
{
    #region Fields

    #region Serialize Fields

    [SerializeField]
    private GameObject defaultIconPrefab;

    [SerializeField]
    private List<SingleIconSettings> notificationIconSettings = new List<SingleIconSettings>();

    #endregion

    private List<NotificationCategorySettings> categorySettings;

    private Dictionary<IconNotificationType, SingleIconSettings> iconSettingsDictionary = new Dictionary<IconNotificationType, SingleIconSettings>();

    private Dictionary<GameNotificationCategory, NotificationCategorySettings> categorySettingsDictionary = new Dictionary<GameNotificationCategory, NotificationCategorySettings>();

    #endregion

    #region Properties

    public GameObject DefaultIconPrefab
    {
        get
        {
            return this.defaultIconPrefab;
        }
    }

    public List<NotificationCategorySettings> CategorySettings
    {
        get
        {
            return this.categorySettings;
        }
    }

    /// <summary>
    /// Returns the configured entry, or a new default object (null textures and prefab, every flag
    /// false) when the type was not in the inspector list, so callers can read fields without a
    /// null check.
    /// </summary>
    public SingleIconSettings GetIconSettings(IconNotificationType iconType)
    {
        SingleIconSettings iconSettings = null;

        if (iconSettingsDictionary.ContainsKey(iconType))
        {
            iconSettings = iconSettingsDictionary[iconType];
        }
        else
        {
            iconSettings = new SingleIconSettings();
        }

        return iconSettings;
    }

    /// <summary>
    /// Outside a tutorial scenario every icon shows. In a tutorial, an icon with no configured
    /// entry also shows, because the default object has hideInTutorial false.
    /// </summary>
    public bool IsIconEnabledToShow(IconNotificationType iconType)
    {
        bool tutorial = GlobalManager.Instance.Scenario.isTutorial;
        if (tutorial == true)
        {
            SingleIconSettings iconSetting = GetIconSettings(iconType);
            return !iconSetting.hideInTutorial;
        }

        return true;
    }

    /// <summary>
    /// Returns null when the category has no entry, so callers must check the result.
    /// </summary>
    public NotificationCategorySettings GetCategorySettings(GameNotificationCategory category)
    {
        NotificationCategorySettings notificationCategorySettings = null;

        if (categorySettingsDictionary.ContainsKey(category))
        {
            notificationCategorySettings = categorySettingsDictionary[category];
        }

        return notificationCategorySettings;
    }

    #endregion

    /// <summary>
    /// The lookups are built here, so a query made before Awake finds nothing and GetIconSettings
    /// returns defaults.
    /// </summary>
    void Awake()
    {
        LoadIconSettings();
        LoadCategorySettings();
        categorySettings = new List<NotificationCategorySettings>();
    }

    private void LoadCategorySettings()
    {
    }

    /// <summary>
    /// If the list holds two entries with the same iconType, the first wins and later ones are
    /// skipped, which avoids the exception Dictionary.Add throws on a duplicate key.
    /// </summary>
    private void LoadIconSettings()
    {
        for (int i = 0; i < notificationIconSettings.Count; i++)
        {
            IconNotificationType key = notificationIconSettings[i].iconType;

            if (!iconSettingsDictionary.ContainsKey(key))
            {
                iconSettingsDictionary.Add(key, notificationIconSettings[i]);
            }
        }
    }

    [System.Serializable]
    public class SingleIconSettings
    {
        public IconNotificationType iconType;
        public Texture iconTexture;
        public Sprite iconSprite;
        public string textKey;
        public bool isClickable;
        public GameObject iconPrefab;
        public bool blinkOnRedWhenShow;
        public bool hideInTutorial;
    }

    [System.Serializable]
    public class NotificationCategorySettings
    {
        public GameNotificationCategory category;
        public Texture iconTexture;
        public string textKey;
        public Vector3 screenPosition;
    }

}
