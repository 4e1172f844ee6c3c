/*
 * Locks or unlocks the UI element on the same GameObject while a tutorial hint is active.
 * LoadReferences detects a Button, Toggle or CircleMenuButton, in that priority, and subscribes to
 * OnTutorialHintChange. During a hint, the element stays interactable only if its id is in the
 * lock list of the current page, or of the first page when none is current, and a marker then
 * shows. Without a hint, everything is unlocked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTutorialButton : MonoBehaviour
{
    [SerializeField]
    private GameObject objectToShowOnEnable;

    [SerializeField]
    private string tutorialButtonId = string.Empty;

    public Button ElementButton { get; protected set; }

    public Toggle ElementToggle { get; protected set; }

    public CircleMenuButton MenuButton { get; protected set; }

    public UiCircleMenuButton UiMenuButton {get; protected set;}

    public string TutorialButtonId
    {
        get
        {
            return this.tutorialButtonId;
        }
        set
        {
            this.tutorialButtonId = value;
        }
    }

    public TutorialManager Tutorials { get; protected set; }

    private ElementType CurrentType { get; set; }

    public bool CurrentButtonUnlocked { get; private set; }

    public void LoadReferences()
    {
        // The unlocked state is reset on every call, even when references are already wired.
        this.CurrentButtonUnlocked = true;

        // A non-null Tutorials means wiring succeeded earlier; if it failed, a later call retries
        // detection.
        if (this.Tutorials != null)
        {
            return;
        }

        this.ElementButton = this.GetComponent<Button>();
        if (this.ElementButton != null)
        {
            this.CurrentType = ElementType.BUTTON;
            // Optional companion whose IsForceDisabled mirrors the button's state.
            this.UiMenuButton = this.GetComponent<UiCircleMenuButton>();
            this.ConnectActions();
            return;
        }

        this.ElementToggle = this.GetComponent<Toggle>();
        if (this.ElementToggle == null)
        {
            this.MenuButton = this.GetComponent<CircleMenuButton>();
            if (this.MenuButton != null)
            {
                this.CurrentType = ElementType.NGUI_BUTTON;
            }
            else
            {
                // With no supported component, the hint handler and ShowObject do nothing.
                this.CurrentType = ElementType.NONE;
            }
        }
        else
        {
            this.CurrentType = ElementType.TOGGLE;
        }
        
        this.ConnectActions(); 
    }

    private void ConnectActions()
    {
        if (GlobalManager.Instance != null && GlobalManager.Instance.tutorials != null)
        {
            this.Tutorials = GlobalManager.Instance.tutorials;
            this.Tutorials.OnTutorialHintChange -= new System.Action<TutorialContainer>(this.OnTutorialHintChange);
            this.Tutorials.OnTutorialHintChange += new System.Action<TutorialContainer>(this.OnTutorialHintChange);
        }
    }

    private void Awake()
    {
        this.LoadReferences();
    }

    private void OnDestroy()
    {
        if (this.Tutorials != null)
        {
            this.Tutorials.OnTutorialHintChange -= new System.Action<TutorialContainer>(this.OnTutorialHintChange);
        }
    }

    private void OnTutorialHintChange(TutorialContainer newTutorial)
    {
        if (this.CurrentType == ElementType.NONE)
        {
            return;
        }

        if (newTutorial == null || !newTutorial.IsTutorialHint)
        {
            // Without an active hint the element is unlocked, and the marker is hidden because
            // showMarker defaults to false.
            this.CurrentButtonUnlocked = true;
            this.SetInteractable(this.CurrentButtonUnlocked);

            return;
        }

        TutorialPage newPage = newTutorial.CurrentPage;
        if (newPage == null)
        {
            // A hint that has not been navigated yet has no current page, so the first page's lock
            // list is used; no pages means unlocked.
            newPage = newTutorial.FirstPage;
            if (newPage == null)
            {
                this.CurrentButtonUnlocked = true;
                this.SetInteractable(this.CurrentButtonUnlocked);
                return;
            }
        }

        List<string> list = newPage.TutorialLockIds;
        // An empty lock list disables every element. Example: lock ids ["build"] keep only the
        // element with id "build" interactable and marked.
        if (list == null || list.Count == 0)
        {
            this.CurrentButtonUnlocked = false;
            this.SetInteractable(this.CurrentButtonUnlocked);
            return;
        }
        this.CurrentButtonUnlocked = list.Contains(tutorialButtonId);
        this.SetInteractable(this.CurrentButtonUnlocked, true);
    }

    public void SetBlocking(bool blockIt)
    {
        // Despite the parameter name, true makes the element interactable and shows the marker,
        // while false disables it.
        this.CurrentButtonUnlocked = blockIt; 
        this.SetInteractable(this.CurrentButtonUnlocked, true);
    }

    private void SetInteractable(bool isInteractable, bool showMarker = false)
    {
        switch (this.CurrentType)
        {
            case ElementType.BUTTON:
                if (this.ElementButton != null)
                {
                    this.ElementButton.interactable = isInteractable;
                }
                if (this.UiMenuButton != null)
                {
                    // Menu buttons use an inverted flag: not interactable means force-disabled.
                    this.UiMenuButton.IsForceDisabled = !isInteractable;
                }
                break;
            case ElementType.TOGGLE:
                this.ElementToggle.interactable = isInteractable;
                break;
            case ElementType.NGUI_BUTTON:
                this.MenuButton.IsForceDisabled = !isInteractable;
                break;
            default:
                break;
        }
        // The marker appears only when requested and the element is interactable.
        this.ShowObject(showMarker && isInteractable);
    }

    private void ShowObject(bool isInteractable)
    {
        if (this.CurrentType == ElementType.NONE)
        {
            return;
        }

        if (this.objectToShowOnEnable != null && this.objectToShowOnEnable.activeSelf != isInteractable)
        {
            this.objectToShowOnEnable.SetActive(isInteractable);
        }
    }

    private enum ElementType
    {
        NONE,
        BUTTON,
        TOGGLE,
        /// <summary>
        /// Marks an element driven through CircleMenuButton.IsForceDisabled.
        /// </summary>
        NGUI_BUTTON
    }
}
