/*
 * Lists the distinct civilization names of the current country's cultures, one per line, in
 * first-seen order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UiCivilization : UiBasicView
{
    private StringBuilder stringBuilder = new StringBuilder();
    private List<string> civilizations = new List<string>();

    public override void UpdateMe()
    {
        List<Culture> cultures = CurrentPlayer.Country.CurrentCultures;
        // Both buffers are reused, so they are cleared on each update.
        civilizations.Clear();
        stringBuilder.Remove(0, stringBuilder.Length);
        for (int idx = 0; idx < cultures.Count; idx++)
        {
            // Null cultures are skipped, and a civilization shared by several cultures is added
            // once.
            if (cultures[idx] != null && !(civilizations.Contains(cultures[idx].CurrentCivilization.interialName)))
            {
                civilizations.Add(cultures[idx].CurrentCivilization.interialName);
            }
        }
        for (int idx = 0; idx < civilizations.Count; idx++)
        {
            if (stringBuilder.Length > 0)
            {
                stringBuilder.AppendLine();
            }
            stringBuilder.Append(civilizations[idx]);
        }
        Label.text = stringBuilder.ToString();
    }
}
