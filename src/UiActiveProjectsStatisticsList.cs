/*
 * Keeps a list of the human player's running projects, fed by the OnProjectChange event of their
 * programs, and mirrors it into pooled Text labels under content. InitEvents must be called before
 * anything shows; OnDestroy drops the subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List of the running projects in the statistics window.
/// </summary>
public class UiActiveProjectsStatisticsList : MonoBehaviour
{
    [SerializeField]
    private Text projectLabelPrefab;

    [SerializeField]
    private RectTransform content;

    private readonly List<Project> activeProjects = new List<Project>();

    private readonly List<Text> labels = new List<Text>();

    private PlayerPrograms programs;


    /// <summary>
    /// Follows the human player's projects as they change state.
    /// </summary>
    public void InitEvents()
    {
        GlobalPlayer player = GlobalManager.Instance.Player;
        if (player == null)
        {
            return;
        }

        // Unsubscribing from the previously followed programs first means repeated InitEvents
        // calls, or a changed player, leave exactly one live handler.
        if (programs != null)
        {
            programs.OnProjectChange -= OnProjectChange;
        }
        programs = player.Programs;
        programs.OnProjectChange += OnProjectChange;
    }

    private void OnProjectChange(Project project)
    {
        if (project.IsProjectActive)
        {
            if (!activeProjects.Contains(project))
            {
                activeProjects.Add(project);
            }
        }
        else
        {
            activeProjects.Remove(project);
        }

        RefreshLabels();
    }

    private void RefreshLabels()
    {
        // The label pool only grows; with 3 labels and 1 active project, labels 1 and 2 are hidden
        // rather than destroyed.
        while (labels.Count < activeProjects.Count)
        {
            Text label = Instantiate(projectLabelPrefab);
            label.transform.SetParent(content);
            label.transform.localScale = Vector3.one;
            labels.Add(label);
        }

        for (int i = 0; i < labels.Count; i++)
        {
            bool used = i < activeProjects.Count;
            labels[i].gameObject.SetActive(used);
            if (used)
            {
                // Labels follow the order in which projects became active; removing one shifts the
                // later names up a label.
                labels[i].text = activeProjects[i].DisplayName;
            }
        }
    }

    private void OnDestroy()
    {
        if (programs != null)
        {
            programs.OnProjectChange -= OnProjectChange;
        }
    }
}
