/*
 * Marker that shows objectToShowOnEnable while the active tutorial hint or its current page lists
 * this arrow's id. While visible, the object pulses in scale. Subscriptions to the manager are
 * made in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiTutorialArrow : MonoBehaviour
{
    [SerializeField]
    private GameObject objectToShowOnEnable;

    [SerializeField]
    private string tutorialArrownId = string.Empty;

    [SerializeField]
    private int extraId;

    private float timeState;

    private bool isEnabled;

    public string TutorialArrownId
    {
        get
        {
            return this.tutorialArrownId;
        }
        set
        {
            this.tutorialArrownId = value;
        }
    }

    public TutorialManager Tutorials { get; protected set; }

    public int ExtraId
    {
        get
        {
            return this.extraId;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return this.isEnabled;
        }
        set
        {
            this.isEnabled = value;
        }
    }

    private void ConnectActions()
    {
        // If the manager is missing at Awake, no subscription is made and Tutorials stays null, so
        // the arrow never reacts.
        if (GlobalManager.Instance != null && GlobalManager.Instance.tutorials != null)
        {
            this.Tutorials = GlobalManager.Instance.tutorials;
            // Removing before adding keeps one subscription if ConnectActions runs again, because
            // method-group delegates with the same target compare equal.
            this.Tutorials.OnTutorialHintChange -= new System.Action<TutorialContainer>(this.OnTutorialHintChange);
            this.Tutorials.OnTutorialHintChange += new System.Action<TutorialContainer>(this.OnTutorialHintChange);
            this.Tutorials.OnTutorialPageChange -= new System.Action<TutorialPage>(this.OnTutorialPageChange);
            this.Tutorials.OnTutorialPageChange += new System.Action<TutorialPage>(this.OnTutorialPageChange);            
        }
    }

    private void Awake()
    {
        ConnectActions();
    }

    private void OnDestroy()
    {
        if (this.Tutorials != null)
        {
            this.Tutorials.OnTutorialHintChange -= new System.Action<TutorialContainer>(this.OnTutorialHintChange);
            this.Tutorials.OnTutorialPageChange -= new System.Action<TutorialPage>(this.OnTutorialPageChange);
        }
    }

    private void Update()
    {
        if (this.objectToShowOnEnable != null && objectToShowOnEnable.activeSelf)
        {
            // timeState cycles through 0 to 2 seconds, and pulsingState forms a triangle wave from
            // 0 up to 1 and back. Example: at 1.5 it is 0.5, giving scale 1.2 within the 1.0 to
            // 1.4 range.
            timeState += Time.deltaTime;
            if (timeState > 2)
            {
                timeState -= 2;
            }
            float pulsingState = timeState > 1 ? 1-(timeState-1) : timeState;
            this.objectToShowOnEnable.transform.localScale = Vector3.one * (1 + 0.4f * pulsingState);
        }
    }

    private void OnTutorialHintChange(TutorialContainer newTutorial)
    {
        // Hidden when no tutorial hint is active or the container is an info hint.
        if (newTutorial == null || !newTutorial.IsTutorialHint)
        {
            this.IsEnabled = false;
            this.ShowObject(this.IsEnabled);

            return;
        }

        List<string> list = newTutorial.TutorialArrowId;
        if (list == null || list.Count == 0)
        {
            this.IsEnabled = false;
            this.ShowObject(this.IsEnabled);
            return;
        }
        // This uses the container's arrow ids. A later page event, sent only for pages with arrow
        // ids, can override the result.
        this.IsEnabled = list.Contains(tutorialArrownId);
        this.ShowObject(this.IsEnabled);
    }

    private void OnTutorialPageChange(TutorialPage tutPage)
    {
        if (tutPage == null)
        {
            this.IsEnabled = false;
            this.ShowObject(this.IsEnabled);
            return;
        }

        List<string> list = tutPage.TutorialArrowId;
        if (list == null || list.Count == 0)
        {
            this.IsEnabled = false;
            this.ShowObject(this.IsEnabled);
            return;
        }
        this.IsEnabled = list.Contains(tutorialArrownId);
        this.ShowObject(this.IsEnabled);
    }

    public void ShowObject(bool isVisble)
    {
        // SetActive is called only when visibility actually changes.
        if (this.objectToShowOnEnable != null && this.objectToShowOnEnable.activeSelf != isVisble)
        {
            this.objectToShowOnEnable.SetActive(isVisble);
        }
    }
}
