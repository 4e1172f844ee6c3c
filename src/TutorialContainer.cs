/// <summary>
/// Holds one serializable tutorial: its id, title key, pages, side-menu target and arrow ids, plus
/// a page cursor. LoadLocalization resolves the title and each page's text through LanguageManager.
/// GetNextPage and GetPreviousPage move the cursor with wrap-around, then call the tutorial
/// manager's NotifyTutorialHint so listeners react to the page change. The cursor is zero-based
/// internally, while CurrentPageIndex reports it one-based.
/// </summary>
[System.Serializable]
public class TutorialContainer
{
    [UnityEngine.SerializeField]
    private string tutorialId;

    [UnityEngine.SerializeField]
    private string tutorialTitleKey;

    [UnityEngine.SerializeField]
    private bool dontShow;

    [UnityEngine.SerializeField]
    private bool isTutorialHint;

    [UnityEngine.SerializeField]
    private System.Collections.Generic.List<TutorialPage> tutorialPages = new System.Collections.Generic.List<TutorialPage>();

    [UnityEngine.SerializeField]
    private bool showSideMenuPosition;

    [UnityEngine.SerializeField]
    private string sideMenuElementId = string.Empty;

    [UnityEngine.SerializeField]
    private System.Collections.Generic.List<string> tutorialArrowIds = new System.Collections.Generic.List<string>();

    public bool showInEditor;

    /// <summary>
    /// Zero-based cursor; it is not serialized, so it starts at 0 on every load.
    /// </summary>
    private int currentIndex;

    public TutorialContainer()
    {
    }

    public int CurrentPageIndex
    {
        get
        {
            // One-based for display: internal index 0 reports 1, even before any page has been
            // selected.
            return this.currentIndex + 1;
        }
    }

    public TutorialPage FirstPage
    {
        get
        {
            // Returns null when the tutorial has no pages.
            if (this.PagesCount > 0)
            {
                return this.TutorialPages[0];
            }
            return null;
        }
    }

    public int PagesCount
    {
        get
        {
            return this.tutorialPages.Count;
        }
    }

    public string TutorialId
    {
        get
        {
            return this.tutorialId;
        }
        set
        {
            this.tutorialId = value;
        }
    }

    public string TutorialTitleKey
    {
        get
        {
            return this.tutorialTitleKey;
        }
        set
        {
            this.tutorialTitleKey = value;
        }
    }

    /// <summary>
    /// Stays null until LoadLocalization runs.
    /// </summary>
    public string TutorialTitle
    {
        get;
        private set;
    }

    public bool DontShow
    {
        get
        {
            return this.dontShow;
        }
        set
        {
            this.dontShow = value;
        }
    }

    public bool IsTutorialHint
    {
        get
        {
            return this.isTutorialHint;
        }
        set
        {
            this.isTutorialHint = value;
        }
    }

    public System.Collections.Generic.List<TutorialPage> TutorialPages
    {
        get
        {
            return this.tutorialPages;
        }
        set
        {
            this.tutorialPages = value;
        }
    }

    public bool ShowSideMenuPosition
    {
        get
        {
            return this.showSideMenuPosition;
        }
        set
        {
            this.showSideMenuPosition = value;
        }
    }

    public string SideMenuElementId
    {
        get
        {
            return this.sideMenuElementId;
        }
        set
        {
            this.sideMenuElementId = value;
        }
    }

    public System.Collections.Generic.List<string> TutorialArrowId
    {
        get
        {
            return this.tutorialArrowIds;
        }
        set
        {
            this.tutorialArrowIds = value;
        }
    }

    /// <summary>
    /// Null until SetCurrentPosition, GetNextPage or GetPreviousPage assigns it; the navigation
    /// methods treat null as not started.
    /// </summary>
    public TutorialPage CurrentPage { get; private set; }

    public void SetCurrentPosition(int pageIndex)
    {
        // An out-of-range index is silently ignored, which leaves both the cursor and CurrentPage
        // unchanged; no notification is sent.
        if (pageIndex >= 0 && pageIndex < this.PagesCount)
        {
            this.currentIndex = pageIndex;
            this.CurrentPage = this.TutorialPages[this.currentIndex];
        }
    }

    public void LoadLocalization(LanguageManager languageManager)
    {
        this.TutorialTitle = languageManager.GetValue(this.TutorialTitleKey);
        for (int i = 0; i < this.TutorialPages.Count; i++)
        {
            this.TutorialPages[i].LoadLocalization(languageManager);
        }
    }

    public TutorialPage GetNextPage()
    {
        int count = this.tutorialPages.Count;
        // With no pages, CurrentPage is cleared and null is returned without notifying the
        // manager.
        if (count == 0)
        {
            this.CurrentPage = null;
            return this.CurrentPage;
        }

        // The first call, before any page is current, lands on page 0; the last page wraps back to
        // 0. Example: with 3 pages, index 2 goes to 0.
        if (this.CurrentPage == null || this.currentIndex >= count - 1)
        {
            this.currentIndex = 0;
        }
        else
        {
            this.currentIndex++;
        }

        this.CurrentPage = this.TutorialPages[this.currentIndex];
        // The notification is sent after CurrentPage is updated so listeners read the new page. It
        // broadcasts the manager's current tutorial hint, not necessarily this container.
        GlobalManager.Instance.tutorials.NotifyTutorialHint();
        return this.CurrentPage;
    }

    public TutorialPage GetPreviousPage()
    {
        int count = this.tutorialPages.Count;
        if (count == 0)
        {
            this.CurrentPage = null;
            return this.CurrentPage;
        }

        // The first call, before any page is current, jumps to the last page, and page 0 wraps to
        // the end. Example: with 3 pages, index 0 goes to 2.
        if (this.CurrentPage == null || this.currentIndex <= 0)
        {
            this.currentIndex = count - 1;
        }
        else
        {
            this.currentIndex--;
        }

        this.CurrentPage = this.TutorialPages[this.currentIndex];
        GlobalManager.Instance.tutorials.NotifyTutorialHint();
        return this.CurrentPage;
    }
}
