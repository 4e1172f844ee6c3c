/*
 * Shows the player's score rank, opens the ranking window on click, and builds a tooltip whose
 * first localized line is filled with the score-slots modifier.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiScoreRankView : UiBasicView
{
  public static UiScoreRankView Instance { get; private set; }

  [SerializeField] private Text scoreLabel;

  private string[] tooldtipLines;
  /// <summary>
  /// Starting at -1 makes the first UpdateMe write the label, unless the rank itself is -1.
  /// </summary>
  private int previousRank = -1;
  
  private Button CurrentButton { get; set; }

  protected override void Awake()
  {
    base.Awake();
    if (Instance == null)
      Instance = this;

    CurrentButton = GetComponent<Button>();
  }

  private void Start()
  {
    tooldtipLines = SplitLines(TooltipBasicText);
  }

  public override void UpdateMe()
  {
    var currentScoreRank = CurrentPlayer.CurrentScoreRank;

    if (currentScoreRank != previousRank)
    {
      scoreLabel.text = currentScoreRank.ToString();
      previousRank = currentScoreRank;
    }
  }

  public void SetActive(bool isActive)
  {
    CurrentButton.interactable = isActive;
  }

  public void OnScoreRankClick()
  {
    if (GlobalManager.Instance != null && GlobalManager.Instance.RankingManager != null)
    {
      // The projects window is closed first, and the ranking window opens only when it is not
      // already visible.
      if (UnityUiRoot.Instance.ProjectsWindow.IsWindowVisible)
        UnityUiRoot.Instance.ProjectsWindow.HideWindow();

      if (!UnityUiRoot.Instance.RankingWindow.IsWindowVisible)
       GlobalManager.Instance.RankingManager.ShowWindow(false);
    }
  }

  protected override bool SetupTooltip()
  {
    CurrTooltip.Clear();
    CurrTooltip.SetLine(string.Empty);

    var currentModifier = CurrentPlayer.Programs.ScoreSlotsModifier;
    CurrTooltip.AddLine(string.Format(tooldtipLines[0], currentModifier.StringValue), currentModifier.IconSprite);

    for (int i = 1; i < tooldtipLines.Length; i++)
    {
      CurrTooltip.AddLine(tooldtipLines[i]);
    }

    return true;
  }  
}
