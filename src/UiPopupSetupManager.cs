/*
 * Holds the inspector-configured settings for each popup type, currently an optional icon, and
 * exposes them through a static Instance assigned in Awake. Callers look settings up by PopupType
 * with GetPopupSetting. Start passes the LanguageManager to each setting's Setup, so Setup runs
 * only after every object's Awake.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UI notif system Localizer
/// managing all icons and setting notif types
/// </summary>
public class UiPopupSetupManager : MonoBehaviour
{
    /// <summary>
    /// Types of notifications
    /// </summary>
    public enum PopupType
    {
        /// <summary>
        /// Every member has an explicit number, and Unity serializes enum fields by number, so
        /// renumbering a member would change which type existing serialized settings point to.
        /// </summary>
        empty = 0,
        stockOpen = 1,
        stockClose = 2,
        stockMemberOut = 3,
        stockMemberBonus = 4,
        stockMemberNerf = 5,
        stockEmbargoAdd = 6,
        stockEmbargoRemove = 7,
        nukeThem = 8,
        projectNoSlot = 9,
        projestJustRunning = 10,
        projectNoResources = 11,
        saveDelete = 12,
        saveOverwrite = 13,
        operationClose = 14,
        resolutionText = 15,
        resolutionAdd = 16,
        resolutionVotingRemove = 17,
        operationNoUnits = 18,
        operationRetreat = 19,
        blockAdd = 20,
        blockJoinInWar = 21,
        blockDismist = 22,
        blockDestroyed = 23,
        nukeFail = 24,
        peaceAccept = 25,
        peaceRefuse = 26,
        rebelOther = 27,
        rebelOwn = 28,
        taskRefuse = 29,
        terrorAccept = 30,
        terrorWin = 31,
        warOthers = 32,
        warOwn = 33,
        uniqueProjectOwn = 34,
        uniqueProjectOther = 35,
        terrorAttack = 36,
        operationWin = 37,
        operationLose = 38,
        operationScore = 40,
        rebelWin = 41,
        rebelLose = 42,
        resolutionVote = 43,
        resolutionRemoveVote = 44,
        resolutionNoneVote = 45,
        resolutionVoteRemove = 46,
        spyFailOwn = 47,
        spyFaiOther = 48,
        spySuccesOther = 49,
        blockIntegratorCancel = 50,
        strategyProvinceDescription = 51,
        organizationIgnore = 52,
        organizationUnignore = 53
    }

    /// <summary>
    /// Single popup setting
    /// type - type of setting
    /// icon - avaible icon for selected type
    /// </summary>
    [System.Serializable]
    public class PopupSetting
    {
        public PopupType type;
        public Sprite icon;
        /// <summary>
        /// True when a sprite has been assigned in the inspector.
        /// </summary>
        public bool HaveIcon
        {
            get
            {
                return icon != null;
            }            
        }

        public void Setup(LanguageManager localizer)
        {
            
        }
    }

    /// <summary>
    /// Set by the last instance whose Awake has run; it is null before that.
    /// </summary>
    static UiPopupSetupManager instance;
    public static UiPopupSetupManager Instance { get { return instance; } }

    /// <summary>
    /// Exposed read-only through MaxTitleLenght; 30 unless overridden in the inspector.
    /// </summary>
    [SerializeField]int maxTitleLenght = 30;
    [SerializeField]List<PopupSetting> popupsSettings = new List<PopupSetting>();

    public int MaxTitleLenght
    {
        get
        {
            return maxTitleLenght;
        }
    }


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        LanguageManager localizer = LanguageManager.Instance;
        for (int i = 0; i < popupsSettings.Count; i++)
        {
            popupsSettings[i].Setup(localizer);
        }
    }

    /// <summary>
    /// Linear search: if a type has duplicate entries the first one wins, and a type with no entry
    /// returns null, which callers must handle.
    /// </summary>
    public PopupSetting GetPopupSetting(PopupType type)
    {
        for (int i = 0; i < popupsSettings.Count; i++)
        {
            if (popupsSettings[i].type == type)
            {
                return popupsSettings[i];
            }
        }

        return null;
    }
}
