/*
 * Shows the human player's current score rank in a label formatted with textFormat. The text is
 * rewritten only when the rank changes.
 */
using UnityEngine;

public class ScoreRankView : MonoBehaviour 
{
	[SerializeField]
	private UILabel rankLabel;

	[SerializeField]
	private string textFormat = "#{0}";

	/// <summary>
	/// Starts at -1 so the first rank read differs from it and the label gets written.
	/// </summary>
	private int previousRank = -1;

	#region Human Player

	private GlobalPlayer HumanPlayer { get; set; }

	private void OnEnable()
	{
		HumanPlayer = GlobalManager.Instance.Player;
	}

	#endregion

	private void FixedUpdate()
	{
		var rank = HumanPlayer.CurrentScoreRank;
		if (rank != previousRank)
		{
			previousRank = rank;
			// With the default format "#{0}", rank 3 is shown as "#3".
			rankLabel.text = string.Format(textFormat, rank.ToString());
		}
	}
}
