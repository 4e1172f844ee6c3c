using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window showing the lobbying support each member has for a proposition after a lobbying.
/// </summary>
public class UiLobbingResultWindow : UiBaseWindow
{
    [SerializeField]
    private Text resolutionNameLabel;
    [SerializeField]
    private Text resultsLabel;
    [SerializeField]
    private string resultsKey = "UN_LOBBY_RESULT";

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.LobbingResultWindow = this;
    }

    /// <summary>
    /// One line per member the proposition's rating holds lobby points for: name and points.
    /// </summary>
    public void ShowResults(ResolutionProposition proposition)
    {
        resolutionNameLabel.text = proposition.ResolutionName;
        List<string> lines = new List<string>();
        lines.Add(LanguageManager.Instance.GetValue(resultsKey));
        foreach (KeyValuePair<GlobalPlayer, ResolutionRating.LobbySupport> lobby in proposition.Rating.LobbyPoints)
        {
            lines.Add(string.Format("{0}: +{1}", lobby.Key.Country.interialName, lobby.Value.TotalValue.ToString("F0")));
        }
        resultsLabel.text = string.Join("\n", lines.ToArray());
        Show();
    }
}
