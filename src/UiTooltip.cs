using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shared tooltip: a first line, then added lines and separators, shown at a screen position.
/// Line and separator objects are kept and reused; Clear only hides them.
/// </summary>
public class UiTooltip : MonoBehaviour
{
    public static UiTooltip Instance { get; private set; }

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private UiTooltipLine firstLine;

    [SerializeField]
    private UiTooltipLine linePrefab;

    [SerializeField]
    private GameObject separatorPrefab;

    [SerializeField]
    private Transform linesRoot;

    private readonly List<UiTooltipLine> lines = new List<UiTooltipLine>();
    private readonly List<GameObject> separators = new List<GameObject>();
    private int usedLines;
    private int usedSeparators;

    /// <summary>
    /// The object whose tooltip is currently shown.
    /// </summary>
    public GameObject CurrentObject { get; set; }

    public bool IsShow { get; private set; }

    private void Awake()
    {
        Instance = this;
        if (UnityUiRoot.Instance != null)
        {
            UnityUiRoot.Instance.Tooltip = this;
        }
    }

    public void Show(Vector3 position)
    {
        transform.position = position;
        panel.SetActive(true);
        IsShow = true;
    }

    public void Hide()
    {
        panel.SetActive(false);
        IsShow = false;
    }

    /// <summary>
    /// Empties the first line and hides the added lines and separators.
    /// </summary>
    public void Clear()
    {
        firstLine.Setup(string.Empty, null, false);
        for (int i = 0; i < usedLines; i++)
        {
            lines[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < usedSeparators; i++)
        {
            separators[i].SetActive(false);
        }
        usedLines = 0;
        usedSeparators = 0;
    }

    /// <summary>
    /// Starts a new tooltip: clears it and sets the first line.
    /// </summary>
    public void SetLine(string text = "", Sprite icon = null)
    {
        Clear();
        firstLine.Setup(text, icon, icon != null);
    }

    public UiTooltipLine AddLine(string text, Sprite icon = null, bool showIcon = true)
    {
        UiTooltipLine line;
        if (usedLines < lines.Count)
        {
            line = lines[usedLines];
        }
        else
        {
            line = Instantiate(linePrefab);
            line.transform.SetParent(linesRoot);
            line.transform.localScale = Vector3.one;
            lines.Add(line);
        }
        usedLines++;

        line.gameObject.SetActive(true);
        line.transform.SetAsLastSibling();
        line.Setup(text, icon, showIcon);
        return line;
    }

    /// <summary>
    /// Adds a line "name: value": a multiplier as "x1.5", a fraction as a percent ("0.05" as
    /// "5%"), otherwise the value in the format.
    /// </summary>
    public UiTooltipLine AddLineValueTextFloat(float value, string name, Sprite icon, bool multiply, bool percent, string format)
    {
        string valueText;
        if (multiply)
        {
            valueText = "x" + value.ToString(format);
        }
        else if (percent)
        {
            valueText = (value * 100f).ToString(format) + "%";
        }
        else
        {
            valueText = value.ToString(format);
        }
        return AddLine(string.Format("{0}: {1}", name, valueText), icon);
    }

    /// <summary>
    /// Puts a separator right after the given line, or after the first line when none is given.
    /// </summary>
    public void AddSeparator(UiTooltipLine afterLine)
    {
        GameObject separator;
        if (usedSeparators < separators.Count)
        {
            separator = separators[usedSeparators];
        }
        else
        {
            separator = Instantiate(separatorPrefab);
            separator.transform.SetParent(linesRoot);
            separator.transform.localScale = Vector3.one;
            separators.Add(separator);
        }
        usedSeparators++;

        separator.SetActive(true);
        Transform after = afterLine != null ? afterLine.transform : firstLine.transform;
        if (after.parent == linesRoot)
        {
            separator.transform.SetSiblingIndex(after.GetSiblingIndex() + 1);
        }
        else
        {
            separator.transform.SetAsFirstSibling();
        }
    }
}
