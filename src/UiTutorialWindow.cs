/*
 * Shows one tutorial container at a time, page by page. OnSpawn registers the window with the UI
 * root and subscribes one handler to both hint-change events of the tutorial manager, so each new
 * tutorial or info hint opens the window with that container. The page buttons move the
 * container's position and reload the labels. Closing hides the window, and the subscriptions are
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window showing the tutorial pages.
/// </summary>
public class UiTutorialWindow : UiBaseWindow
{
    [SerializeField]
    private Text titleLabel;

    [SerializeField]
    private Text pageTextLabel;

    [SerializeField]
    private Text pageNumberLabel;

    [SerializeField]
    private Image pageImage;

    public TutorialContainer CurrentTutorial { get; private set; }

    private TutorialManager Tutorials
    {
        get { return GlobalManager.Instance.tutorials; }
    }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.TutorialWindow = this;
        // Both events share this handler, so a tutorial hint and an info hint use the same window,
        // and the one shown last replaces the other.
        Tutorials.OnTutorialHintChange += OnTutorialChange;
        Tutorials.OnInfoHintChange += OnTutorialChange;
    }

    /// <summary>
    /// A new tutorial or hint opens the window; a cleared one closes it unless the window shows another.
    /// </summary>
    private void OnTutorialChange(TutorialContainer tutorial)
    {
        if (tutorial != null)
        {
            ShowTutorial(tutorial);
        }
        else if (CurrentTutorial != null && CurrentTutorial != Tutorials.CurrentTutorialHint && CurrentTutorial != Tutorials.CurrentInfoHint)
        {
            CurrentTutorial = null;
            HideWindow();
        }
    }

    private void ShowTutorial(TutorialContainer tutorial)
    {
        CurrentTutorial = tutorial;
        // A container with no current page is set to position 0, so that LoadPage finds a page to
        // show.
        if (tutorial.CurrentPage == null)
        {
            tutorial.SetCurrentPosition(0);
        }
        LoadPage();
        Show();
    }

    private void LoadPage()
    {
        titleLabel.text = CurrentTutorial.TutorialTitle;
        TutorialPage page = CurrentTutorial.CurrentPage;
        pageTextLabel.text = page != null ? page.PageText : string.Empty;
        // With no page the text is emptied, but the image keeps the previous page's sprite.
        if (page != null)
        {
            pageImage.sprite = page.PageSprite;
        }
        pageNumberLabel.text = string.Format("{0}/{1}", CurrentTutorial.CurrentPageIndex, CurrentTutorial.PagesCount);
    }

    public void NextPage()
    {
        if (CurrentTutorial != null)
        {
            CurrentTutorial.GetNextPage();
            LoadPage();
        }
    }

    public void PreviousPage()
    {
        if (CurrentTutorial != null)
        {
            CurrentTutorial.GetPreviousPage();
            LoadPage();
        }
    }

    /// <summary>
    /// Closing an info hint clears it; a tutorial hint stays current until its task clears it.
    /// </summary>
    public void CloseTutorial()
    {
        HideWindow();
        if (CurrentTutorial != null && CurrentTutorial == Tutorials.CurrentInfoHint)
        {
            Tutorials.ClearInfoHint();
        }
        CurrentTutorial = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // GlobalManager.Instance is checked first because the Tutorials property reads through it.
        if (GlobalManager.Instance != null && Tutorials != null)
        {
            Tutorials.OnTutorialHintChange -= OnTutorialChange;
            Tutorials.OnInfoHintChange -= OnTutorialChange;
        }
    }
}
