/*
 * Lists the names of the checked player's cultures, one per line, skipping null entries and
 * entries with an empty name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UICulture : UiBasicView
{
    private StringBuilder stringBuilder = new StringBuilder();

    public override void UpdateMe()
    {
        List<Culture> cultures = PlayerInfo.GetCountryCultureList(checkForHumanPlayer);
        // The builder is reused across updates, so it is emptied first; a line break is added only
        // before the second and later names, so there is no trailing break.
        stringBuilder.Remove(0, stringBuilder.Length);
        for (int idx = 0; idx < cultures.Count; idx++)
        {
            if (cultures[idx] != null && !string.IsNullOrEmpty(cultures[idx].interialName))
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.AppendLine();
                }
                stringBuilder.Append(cultures[idx].interialName);
            }
        }
        Label.text = stringBuilder.ToString();
    }
}
